using System.Collections.Generic;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace OBDAVIA.Wpf.ViewModel;

#pragma warning disable CA1506

/// <summary>
/// ViewModel of the view which allows user to choose the language
/// </summary>
[ObservableObject]
public partial class LanguageSettingsViewModel
{
	private readonly IUserApplicationSettings _appSettings;

	/// <summary>
	/// Ctor
	/// </summary>
	public LanguageSettingsViewModel(IUserApplicationSettings appSettings, IEnumerable<CultureInfo> availableCultures)
    {
		// The sequence is kept as given, not copied.
		AvailableCultures = availableCultures;
		_appSettings = appSettings;
		// Assigning the backing field skips OnSelectedCultureChanged, so opening the tab shows the
		// saved culture without writing it back.
		_selectedCulture = _appSettings.ApplicationCulture;
    }

	/// <summary>
	/// Culture currently used
	/// </summary>
    [ObservableProperty]
    private CultureInfo _selectedCulture;

	/// <summary>
	/// All Cultures that can be chosen
	/// </summary>
	public IEnumerable<CultureInfo> AvailableCultures { get; init; }

	/// <summary>
	/// Save selected settings upon change
	/// </summary>
	partial void OnSelectedCultureChanged(CultureInfo value)
	{
		// Runs only when the value actually differs, so reselecting the current culture does not
		// save again.
		_appSettings.ApplicationCulture = value;
	}
}
