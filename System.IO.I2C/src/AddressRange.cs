/// <summary>
/// Holds an inclusive byte range; Contains tests Low &lt;= value &lt;= High and IsOutside negates
/// it.
/// </summary>
internal struct AddressRange
{
	public byte Low;
	public byte High;

	public AddressRange(byte low,byte high)
	{
		Low=low;
		High=high;
	}

	public bool Contains(byte value)
	{
		return Low<=value && value<=High;
	}

	public bool IsOutside(byte value)
	{
		return !Contains(value);
	}
}
