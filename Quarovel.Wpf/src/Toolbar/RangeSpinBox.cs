using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Quarovel.Wpf.Controls;

namespace Quarovel.Wpf.Toolbar;

/// <summary>A Range enabled SpinBox</summary>
[TemplatePart(Name = "PART_IncrementButtonUpper", Type = typeof(RepeatButton))]
[TemplatePart(Name = "PART_DecrementButtonUpper", Type = typeof(RepeatButton))]
[TemplatePart(Name = "PART_IncrementButtonLower", Type = typeof(RepeatButton))]
[TemplatePart(Name = "PART_DecrementButtonLower", Type = typeof(RepeatButton))]
public partial class RangeSpinBox : Control
{
    /// <summary>The checked changed event</summary>
    public event RoutedEventHandler? IsCheckedChanged;

    /// <summary>The range enabled changed event</summary>
    public event RoutedEventHandler? IsRangeEnabledChanged;

    /// <summary>The limits changed event</summary>
    public event RoutedEventHandler? LimitsChanged;

    /// <summary>The style of the repeatButton</summary>
    public static readonly DependencyProperty RepeatButtonStyleProperty = DependencyProperty.Register(
        nameof(RepeatButtonStyle),
        typeof(Style),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(null));

    /// <summary>The style of the repeatButton</summary>
    public Style RepeatButtonStyle
    {
        get => (Style)GetValue(RepeatButtonStyleProperty);
        set => SetValue(RepeatButtonStyleProperty, value);
    }

    /// <summary>The style of the button</summary>
    public static readonly DependencyProperty ButtonStyleProperty = DependencyProperty.Register(
        nameof(ButtonStyle),
        typeof(Style),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(null));

    /// <summary>The style of the button</summary>
    public Style ButtonStyle
    {
        get => (Style)GetValue(ButtonStyleProperty);
        set => SetValue(ButtonStyleProperty, value);
    }

    /// <summary>The footer style of the RangeSpinBox</summary>
    public static readonly DependencyProperty FooterStyleProperty = DependencyProperty.Register(
        nameof(FooterStyle),
        typeof(Style),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(null));

    /// <summary>The footer style of the RangeSpinBox</summary>
    public Style FooterStyle
    {
        get => (Style)GetValue(FooterStyleProperty);
        set => SetValue(FooterStyleProperty, value);
    }

    /// <summary>The header style of the RangeSpinBox</summary>
    public static readonly DependencyProperty HeaderStyleProperty = DependencyProperty.Register(
        nameof(HeaderStyle),
        typeof(Style),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(null));

    /// <summary>The header style of the RangeSpinBox</summary>
    public Style HeaderStyle
    {
        get => (Style)GetValue(HeaderStyleProperty);
        set => SetValue(HeaderStyleProperty, value);
    }

    /// <summary>The title of the RangeSpinBox</summary>
    public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
        nameof(Header),
        typeof(string),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(null));

    /// <summary>The title of the RangeSpinBox</summary>
    public string Header
    {
        get => (string)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    /// <summary>The Footer of the RangeSpinBox</summary>
    public static readonly DependencyProperty FooterProperty = DependencyProperty.Register(
        nameof(Footer),
        typeof(string),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(null));

    /// <summary>The Footer of the RangeSpinBox</summary>
    public string Footer
    {
        get => (string)GetValue(FooterProperty);
        set => SetValue(FooterProperty, value);
    }

    /// <summary>The DisplayUnits of the RangeSpinBox</summary>
    public static readonly DependencyProperty DisplayUnitsProperty = DependencyProperty.Register(
        nameof(DisplayUnits),
        typeof(string),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(null));

    /// <summary>The DisplayUnits of the RangeSpinBox</summary>
    public string DisplayUnits
    {
        get => (string)GetValue(DisplayUnitsProperty);
        set => SetValue(DisplayUnitsProperty, value);
    }

    /// <summary>Controls the upper value of the range</summary>
    public static readonly DependencyProperty UpperValueProperty = DependencyProperty.Register(
        nameof(UpperValue),
        typeof(double),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(0.0, new PropertyChangedCallback(OnUpperValuePropertyChanged)));

    /// <summary>Controls the upper value of the range</summary>
    public double UpperValue
    {
        get => (double)GetValue(UpperValueProperty);
        set => SetValue(UpperValueProperty, value);
    }

    /// <summary>Controls the lower value of the range</summary>
    public static readonly DependencyProperty LowerValueProperty = DependencyProperty.Register(
        nameof(LowerValue),
        typeof(double),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(0.0, new PropertyChangedCallback(OnLowerValuePropertyChanged)));

    /// <summary>Controls the lower value of the range</summary>
    public double LowerValue
    {
        get => (double)GetValue(LowerValueProperty);
        set => SetValue(LowerValueProperty, value);
    }

    /// <summary>Gets or sets the upper limit of the range</summary>
    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
        nameof(Maximum),
        typeof(double),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(
            10.0,
            FrameworkPropertyMetadataOptions.AffectsMeasure,
            OnLimitPropertyChanged));

    /// <summary>Gets or sets the upper limit of the range</summary>
    public double Maximum
    {
        get => (double)GetValue(MaximumProperty);
        set => SetValue(MaximumProperty, value);
    }

    /// <summary>Gets or sets the lower limit of the range</summary>
    public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
        nameof(Minimum),
        typeof(double),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(
            0.0,
            FrameworkPropertyMetadataOptions.AffectsMeasure,
            OnLimitPropertyChanged));

    /// <summary>Gets or sets the lower limit of the range</summary>
    public double Minimum
    {
        get => (double)GetValue(MinimumProperty);
        set => SetValue(MinimumProperty, value);
    }

    /// <summary>Gets the lowest value the upper value may take</summary>
    public static readonly DependencyProperty EffectiveUpperMinimumProperty = DependencyProperty.Register(
        nameof(EffectiveUpperMinimum),
        typeof(double),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(0.0));

    /// <summary>Gets the lowest value the upper value may take</summary>
    public double EffectiveUpperMinimum
    {
        get => (double)GetValue(EffectiveUpperMinimumProperty);
        private set => SetValue(EffectiveUpperMinimumProperty, value);
    }

    /// <summary>Gets the highest value the lower value may take</summary>
    public static readonly DependencyProperty EffectiveLowerMaximumProperty = DependencyProperty.Register(
        nameof(EffectiveLowerMaximum),
        typeof(double),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(0.0));

    /// <summary>Gets the highest value the lower value may take</summary>
    public double EffectiveLowerMaximum
    {
        get => (double)GetValue(EffectiveLowerMaximumProperty);
        private set => SetValue(EffectiveLowerMaximumProperty, value);
    }

    /// <summary>Whether the RangeSpinBox is checked</summary>
    public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
        nameof(IsChecked),
        typeof(bool),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(false, OnIsCheckedPropertyChanged));

    /// <summary>Whether the RangeSpinBox is checked</summary>
    public bool IsChecked
    {
        get => (bool)GetValue(IsCheckedProperty);
        set => SetValue(IsCheckedProperty, value);
    }

    /// <summary>Whether the range buttons of the RangeSpinBox are enabled</summary>
    public static readonly DependencyProperty IsRangeEnabledProperty = DependencyProperty.Register(
        nameof(IsRangeEnabled),
        typeof(bool),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(false, OnIsRangeEnabledPropertyChanged));

    /// <summary>Whether the range buttons of the RangeSpinBox are enabled</summary>
    public bool IsRangeEnabled
    {
        get => (bool)GetValue(IsRangeEnabledProperty);
        set => SetValue(IsRangeEnabledProperty, value);
    }

    /// <summary>Gets or sets the small step of the buttons</summary>
    public static readonly DependencyProperty SmallChangeProperty = DependencyProperty.Register(
        nameof(SmallChange),
        typeof(double),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(0.01), null);

    /// <summary>Gets or sets the small step of the buttons</summary>
    public double SmallChange
    {
        get => (double)GetValue(SmallChangeProperty);
        set => SetValue(SmallChangeProperty, value);
    }

    /// <summary>Gets or sets the large step of the buttons</summary>
    public static readonly DependencyProperty LargeChangeProperty = DependencyProperty.Register(
        nameof(LargeChange),
        typeof(double),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(0.1), null);

    /// <summary>Gets or sets the large step of the buttons</summary>
    public double LargeChange
    {
        get => (double)GetValue(LargeChangeProperty);
        set => SetValue(LargeChangeProperty, value);
    }

    /// <summary>Gets or sets whether the buttons use the large step</summary>
    public static readonly DependencyProperty UseLargeChangeProperty = DependencyProperty.Register(
        nameof(UseLargeChange),
        typeof(bool),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(false), null);

    /// <summary>Gets or sets whether the buttons use the large step</summary>
    public bool UseLargeChange
    {
        get => (bool)GetValue(UseLargeChangeProperty);
        set => SetValue(UseLargeChangeProperty, value);
    }

    /// <summary>Gets or sets the command of the RangeSpinBox</summary>
    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
        nameof(Command),
        typeof(ICommand),
        typeof(RangeSpinBox),
        new UIPropertyMetadata());

    /// <summary>Gets or sets the command of the RangeSpinBox</summary>
    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    /// <summary>The ranges the RangeSpinBox offers</summary>
    public static readonly DependencyProperty RangeSourceProperty = DependencyProperty.Register(
        nameof(RangeSource),
        typeof(IEnumerable),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(null));

    /// <summary>The ranges the RangeSpinBox offers</summary>
    public IEnumerable RangeSource
    {
        get => (IEnumerable)GetValue(RangeSourceProperty);
        set => SetValue(RangeSourceProperty, value);
    }

    /// <summary>The selected range, shown by the RangeSpinBox</summary>
    public static readonly DependencyProperty RangeProperty = DependencyProperty.Register(
        nameof(Range),
        typeof(object),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(null));

    /// <summary>The selected range, shown by the RangeSpinBox</summary>
    public object Range
    {
        get => GetValue(RangeProperty);
        set => SetValue(RangeProperty, value);
    }

    /// <summary>Whether the values follow the data: the range buttons are then disabled</summary>
    public static readonly DependencyProperty IsAutoRangeProperty = DependencyProperty.Register(
        nameof(IsAutoRange),
        typeof(bool),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(false, (d, e) => UpdateButtons((RangeSpinBox)d)));

    /// <summary>Whether the values follow the data: the range buttons are then disabled</summary>
    public bool IsAutoRange
    {
        get => (bool)GetValue(IsAutoRangeProperty);
        set => SetValue(IsAutoRangeProperty, value);
    }

    /// <summary>The format of the displayed values (a format string such as "F1" or "{0:F1}")</summary>
    public static readonly DependencyProperty UnitsFormatProperty = DependencyProperty.Register(
        nameof(UnitsFormat),
        typeof(string),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(null));

    /// <summary>The format of the displayed values (a format string such as "F1" or "{0:F1}")</summary>
    public string UnitsFormat
    {
        get => (string)GetValue(UnitsFormatProperty);
        set => SetValue(UnitsFormatProperty, value);
    }

    /// <summary>The text shown after the values</summary>
    public static readonly DependencyProperty UnitsSuffixProperty = DependencyProperty.Register(
        nameof(UnitsSuffix),
        typeof(string),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(null));

    /// <summary>The text shown after the values</summary>
    public string UnitsSuffix
    {
        get => (string)GetValue(UnitsSuffixProperty);
        set => SetValue(UnitsSuffixProperty, value);
    }

    /// <summary>The icon of the RangeSpinBox</summary>
    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
        nameof(Icon),
        typeof(ImageSource),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(null));

    /// <summary>The icon of the RangeSpinBox</summary>
    public ImageSource Icon
    {
        get => (ImageSource)GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    /// <summary>Whether the selected range is highlighted</summary>
    public static readonly DependencyProperty HighlightsSelectedRangeProperty = DependencyProperty.Register(
        nameof(HighlightsSelectedRange),
        typeof(bool),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(true));

    /// <summary>Whether the selected range is highlighted</summary>
    public bool HighlightsSelectedRange
    {
        get => (bool)GetValue(HighlightsSelectedRangeProperty);
        set => SetValue(HighlightsSelectedRangeProperty, value);
    }

    /// <summary>Whether the RangeSpinBox is shown active (an inactive one is dimmed)</summary>
    public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
        nameof(IsActive),
        typeof(bool),
        typeof(RangeSpinBox),
        new FrameworkPropertyMetadata(true));

    /// <summary>Whether the RangeSpinBox is shown active (an inactive one is dimmed)</summary>
    public bool IsActive
    {
        get => (bool)GetValue(IsActiveProperty);
        set => SetValue(IsActiveProperty, value);
    }

    /// <summary>Whether animations are enabled (the same property as SlidingContentControl's; the plain template has none)</summary>
    public static readonly DependencyProperty AnimationsEnabledProperty =
        SlidingContentControl.AnimationsEnabledProperty.AddOwner(typeof(RangeSpinBox));

    /// <summary>Whether animations are enabled (the same property as SlidingContentControl's; the plain template has none)</summary>
    public bool AnimationsEnabled
    {
        get => (bool)GetValue(AnimationsEnabledProperty);
        set => SetValue(AnimationsEnabledProperty, value);
    }

    static RangeSpinBox()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(RangeSpinBox), new FrameworkPropertyMetadata(typeof(RangeSpinBox)));
    }

    /// <summary>Hooks events to repeat buttons</summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // A missing or wrongly typed part is skipped here. However, UpdateButtons then leaves the
        // enabled states of all buttons unchanged.
        if (GetTemplateChild("PART_IncrementButtonUpper") is RepeatButton incUpper)
        {
            incUpper.Click += UpperIncrementButton_Click;
        }

        if (GetTemplateChild("PART_DecrementButtonUpper") is RepeatButton decUpper)
        {
            decUpper.Click += UpperDecrementButton_Click;
        }

        if (GetTemplateChild("PART_IncrementButtonLower") is RepeatButton incLower)
        {
            incLower.Click += LowerIncrementButton_Click;
        }

        if (GetTemplateChild("PART_DecrementButtonLower") is RepeatButton decLower)
        {
            decLower.Click += LowerDecrementButton_Click;
        }

        // Runs after the handlers are attached, so the buttons start in the correct enabled state
        // for the current values.
        UpdateButtons(this);
    }

    private static void OnUpperValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // The property is registered on RangeSpinBox, so this guard only protects against being
        // invoked on another type.
        if (d is not RangeSpinBox spinBox)
        {
            return;
        }

        // SetCurrentValue keeps a OneWay binding on the values, which SetValue would replace.
        // Assigning UpperValue or LowerValue here calls the value callbacks again. The nesting
        // stops because WPF raises no change when the clamped value equals the current one. Only
        // Maximum limits the upper value and only Minimum limits the lower value. Neither value is
        // checked against the other here.
        spinBox.SetCurrentValue(UpperValueProperty, spinBox.UpperValue <= spinBox.Maximum ? spinBox.UpperValue : spinBox.Maximum);
        spinBox.SetCurrentValue(LowerValueProperty, spinBox.LowerValue >= spinBox.Minimum ? spinBox.LowerValue : spinBox.Minimum);
        // Keeps one small step between the two values. For example, LowerValue 2 and SmallChange
        // 0.01 give 2.01. These effective bounds always use SmallChange, even when UseLargeChange
        // is set.
        spinBox.EffectiveUpperMinimum = spinBox.LowerValue + spinBox.SmallChange;
        spinBox.EffectiveLowerMaximum = spinBox.UpperValue - spinBox.SmallChange;
        UpdateButtons(spinBox);
    }

    private static void OnLowerValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not RangeSpinBox spinBox)
        {
            return;
        }

        // Same clamping and derived bounds as OnUpperValuePropertyChanged, so changing either
        // value keeps both within the limits.
        spinBox.SetCurrentValue(UpperValueProperty, spinBox.UpperValue <= spinBox.Maximum ? spinBox.UpperValue : spinBox.Maximum);
        spinBox.SetCurrentValue(LowerValueProperty, spinBox.LowerValue >= spinBox.Minimum ? spinBox.LowerValue : spinBox.Minimum);
        spinBox.EffectiveUpperMinimum = spinBox.LowerValue + spinBox.SmallChange;
        spinBox.EffectiveLowerMaximum = spinBox.UpperValue - spinBox.SmallChange;
        UpdateButtons(spinBox);
    }

    private static void OnIsCheckedPropertyChanged(object? sender, DependencyPropertyChangedEventArgs e)
    {
        if (sender is not RangeSpinBox spinBox)
        {
            return;
        }

        spinBox.IsCheckedChanged?.Invoke(spinBox, new RoutedEventArgs());
        // The buttons are re-evaluated because UpdateButtons reads IsChecked.
        UpdateButtons(spinBox);
    }

    private static void OnIsRangeEnabledPropertyChanged(object? sender, DependencyPropertyChangedEventArgs e)
    {
        if (sender is not RangeSpinBox spinBox)
        {
            return;
        }

        spinBox.IsRangeEnabledChanged?.Invoke(spinBox, new RoutedEventArgs());
        // The buttons are re-evaluated because IsRangeEnabled decides whether any of them may be
        // enabled.
        UpdateButtons(spinBox);
    }

    private static void OnLimitPropertyChanged(object? sender, DependencyPropertyChangedEventArgs e)
    {
        if (sender is RangeSpinBox spinBox)
        {
            // Changing Minimum or Maximum clamps the current values again and refreshes the
            // buttons, then raises LimitsChanged.
            OnUpperValuePropertyChanged(spinBox, e);
            spinBox.LimitsChanged?.Invoke(spinBox, new RoutedEventArgs());
        }
    }

    private static void UpdateButtons(RangeSpinBox spinBox)
    {
        // All four buttons must be found, or nothing is updated. This also makes the method do
        // nothing if it runs before the template is applied.
        if (spinBox.GetTemplateChild("PART_IncrementButtonUpper") is not RepeatButton incButtonUpper ||
            spinBox.GetTemplateChild("PART_DecrementButtonUpper") is not RepeatButton decButtonUpper ||
            spinBox.GetTemplateChild("PART_IncrementButtonLower") is not RepeatButton incButtonLower ||
            spinBox.GetTemplateChild("PART_DecrementButtonLower") is not RepeatButton decButtonLower)
        {
            return;
        }

        // When the range is off or follows the data, all four buttons are disabled whatever the
        // values and the checked state.
        if (!spinBox.IsRangeEnabled || spinBox.IsAutoRange)
        {
            incButtonUpper.IsEnabled = decButtonUpper.IsEnabled = incButtonLower.IsEnabled = decButtonLower.IsEnabled =
                                   false;
            return;
        }

        var change = (spinBox.UseLargeChange ? spinBox.LargeChange : spinBox.SmallChange);
        // The upper decrement and lower increment buttons both close the gap between the values.
        // They share one rule: the control is checked and the gap is more than one step. For
        // example, Upper 5, Lower 4.95 and step 0.01 give 4.99 > 4.95, so both buttons are
        // enabled.
        decButtonUpper.IsEnabled = incButtonLower.IsEnabled = spinBox.IsChecked && spinBox.UpperValue - change > spinBox.LowerValue;
        // Uses exact equality, so the button stays enabled until the value equals Maximum. The
        // IsChecked state is not considered here.
        incButtonUpper.IsEnabled = spinBox.UpperValue != spinBox.Maximum;
        decButtonLower.IsEnabled = spinBox.LowerValue != spinBox.Minimum;
    }

    /// <summary>The event handler for clicking the lower decrement button</summary>
    /// <param name="sender">The sender of the event</param>
    /// <param name="e">The event arguments</param>
    private void LowerDecrementButton_Click(object sender, RoutedEventArgs e)
    {
        // Picks the step the lower decrement button moves by, using the same large/small choice as
        // the enable check in UpdateButtons.
        var change = UseLargeChange ? LargeChange : SmallChange;
        // When the lower value is off the step grid, the first press only removes the remainder so
        // it lands on a multiple of the step. For example, LowerValue 0.35 with step 0.1 gives a
        // remainder of about 0.05, so the value becomes about 0.3. The remainder is taken as
        // positive, so -0.35 also goes down to about -0.4. Later presses then move by the full
        // step. Doubles are inexact, so the remainder is counted in steps rounded to nine places:
        // a value such as 0.03 with step 0.01, off the grid only by that inexactness, counts as
        // aligned and is not left stuck by a tiny change.
        var modulo = (Math.Round(LowerValue / change, 9) % 1 + 1) % 1 * change;
        if (modulo != 0)
        {
            change = modulo;
        }

        // Clamps at Minimum instead of stepping past it. Once LowerValue equals Minimum,
        // UpdateButtons disables this button.
        SetCurrentValue(LowerValueProperty, LowerValue - change >= Minimum ? LowerValue - change : Minimum);
    }

    /// <summary>The event handler for clicking the lower increment button</summary>
    /// <param name="sender">The sender of the event</param>
    /// <param name="e">The event arguments</param>
    private void LowerIncrementButton_Click(object sender, RoutedEventArgs e)
    {
        // Mirror of the lower decrement: an off-grid value first moves up to the next multiple of
        // the step, and the lower value never passes EffectiveLowerMaximum.
        var change = UseLargeChange ? LargeChange : SmallChange;
        var modulo = (Math.Round(LowerValue / change, 9) % 1 + 1) % 1 * change;
        if (modulo != 0)
        {
            change -= modulo;
        }

        SetCurrentValue(LowerValueProperty, LowerValue + change <= EffectiveLowerMaximum ? LowerValue + change : EffectiveLowerMaximum);
    }

    /// <summary>The event handler for clicking the upper increment button</summary>
    /// <param name="sender">The sender of the event</param>
    /// <param name="e">The event arguments</param>
    private void UpperIncrementButton_Click(object sender, RoutedEventArgs e)
    {
        var change = UseLargeChange ? LargeChange : SmallChange;
        var modulo = (Math.Round(UpperValue / change, 9) % 1 + 1) % 1 * change;
        if (modulo != 0)
        {
            change -= modulo;
        }

        SetCurrentValue(UpperValueProperty, UpperValue + change <= Maximum ? UpperValue + change : Maximum);
    }

    /// <summary>The event handler for clicking the upper decrement button</summary>
    /// <param name="sender">The sender of the event</param>
    /// <param name="e">The event arguments</param>
    private void UpperDecrementButton_Click(object sender, RoutedEventArgs e)
    {
        var change = UseLargeChange ? LargeChange : SmallChange;
        var modulo = (Math.Round(UpperValue / change, 9) % 1 + 1) % 1 * change;
        if (modulo != 0)
        {
            change = modulo;
        }

        SetCurrentValue(UpperValueProperty, UpperValue - change >= EffectiveUpperMinimum ? UpperValue - change : EffectiveUpperMinimum);
    }
}
