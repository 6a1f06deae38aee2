using CommunityToolkit.Mvvm.ComponentModel;

namespace MilliohmTester.ViewModel
{
	[ObservableObject]
	public partial class MeasurementItemViewModel
	{
		private readonly double maxSpec;
		[ObservableProperty]
		private double value;

		[ObservableProperty]
		private double secondaryValue;

		[ObservableProperty]
		private bool outOfLimits;

		[ObservableProperty]
		private LimitError outOfLimitsError;

		[ObservableProperty]
		private bool isEmpty;

		[ObservableProperty]
		private bool isSecondaryVisible;


		/// <summary>
		/// Parameterless constructor leaves maxSpec at zero.
		/// </summary>
		public MeasurementItemViewModel()
		{
			IsEmpty = true;
			IsSecondaryVisible = true;
			Phase = MotorPhase.None;
		}

		public MeasurementItemViewModel(MotorPhase phase, double maxSpec)
		{
			IsEmpty = true;
			IsSecondaryVisible = true;
			this.maxSpec = maxSpec;
			Phase = phase;
		}

		public static string LocalizedEmptyString
        {
			get => "--";
        }
		public MotorPhase Phase { get; }

		partial void OnValueChanged(double value)
		{
			// Any assigned value, NaN included, marks the reading filled.
			IsEmpty = false;
			// NaN marks a missing reading: phase None reports it as BeyondResolution, other phases as
			// NoConductor.
			if (Phase == MotorPhase.None && double.IsNaN(value))
            {
				OutOfLimitsError = LimitError.BeyondResolution;
			}
			else
			if (Phase != MotorPhase.None && double.IsNaN(value))
            {
				OutOfLimitsError = LimitError.NoConductor;
			}
			else
			{
				// Phase None readings are never checked against maxSpec, so only other phases can
				// report Limits. A value equal to maxSpec still counts as within limits.
				OutOfLimitsError = Phase != MotorPhase.None && value > maxSpec ? LimitError.Limits : LimitError.None;
			}
			OutOfLimits = OutOfLimitsError != LimitError.None;
		}
	}
}
