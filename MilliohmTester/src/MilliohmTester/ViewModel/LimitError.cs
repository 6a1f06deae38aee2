namespace MilliohmTester.ViewModel
{
	/// <summary>
	/// Why a measurement is flagged: None when it is valid.
	/// </summary>
	public enum LimitError
	{
		None,
		Limits,
		NoConductor,
		BeyondResolution
	}
}
