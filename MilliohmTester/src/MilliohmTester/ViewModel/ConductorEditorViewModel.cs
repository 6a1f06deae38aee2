using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace MilliohmTester.ViewModel
{
	/// <summary>
	/// State of the conductor editor: the conductors to choose from, the chosen one, the keypad popup and the values
	/// of a custom conductor to add.
	/// </summary>
	[ObservableObject]
	public partial class ConductorEditorViewModel
	{
		[ObservableProperty]
		private bool popupVisible;

		[ObservableProperty]
		private Conductor selectedConductor;

		[ObservableProperty]
		[NotifyCanExecuteChangedFor(nameof(AddConductorCommand))]
		private string name = string.Empty;

		[ObservableProperty]
		private double coefficient;

		[ObservableProperty]
		private double referenceTemperature;

		/// <summary>
		/// The built-in and the custom conductors.
		/// </summary>
		public ReadOnlyObservableCollection<Conductor> Conductors => ConductorManager.Current.Conductors;

		/// <summary>
		/// Removes the selected conductor if it is a custom one; built-in conductors stay.
		/// </summary>
		public bool RemoveConductor() => ConductorManager.Current.RemoveCustomConductor(SelectedConductor);

		partial void OnSelectedConductorChanged(Conductor value)
		{
			// A new conductor starts from the values of the chosen one.
			if (value is null) return;
			Coefficient = value.Coefficient;
			ReferenceTemperature = value.ReferenceTemperature;
		}

		/// <summary>
		/// Adds a custom conductor with the entered name and values, saved through ConductorManager, and selects it.
		/// </summary>
		[RelayCommand(CanExecute = nameof(CanAddConductor))]
		private void AddConductor()
		{
			SelectedConductor = ConductorManager.Current.AddCustomConductor(Name, Coefficient, ReferenceTemperature);
		}

		private bool CanAddConductor() => !string.IsNullOrWhiteSpace(Name);
	}
}
