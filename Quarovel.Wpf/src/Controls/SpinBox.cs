#pragma warning disable 618

namespace Quarovel.Wpf.Controls
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    /// <summary>
    /// Represents a Spin box. A spin box is a text box that allows the user to select from a range of values by clicking the up or down spinner buttons to pick a value.
    /// </summary>
    [TemplatePart(Name = "PART_IncrementButton", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "PART_DecrementButton", Type = typeof(RepeatButton))]
    public partial class SpinBox : RangeBase
    {
        // Event handlers
        private RoutedEventHandler spinHandler;

        // Dependency properties
        public static readonly DependencyProperty CommandProperty;
        public static readonly DependencyProperty UseLargeChangeProperty;
        public static readonly DependencyProperty DisplayUnitsProperty;
        public static readonly DependencyProperty RepeatButtonStyleProperty;
        public static readonly DependencyProperty ButtonStyleProperty;
        public static readonly DependencyProperty StringFormatProviderProperty;
        public static readonly DependencyProperty FormatProperty;
        public static readonly DependencyProperty RightProperty;
        public static readonly DependencyProperty LeftProperty;

        /// <summary>
        /// Registers the dependency properties and the default style of the spin box.
        /// </summary>
        static SpinBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SpinBox), new FrameworkPropertyMetadata(typeof(SpinBox)));
            CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(SpinBox), new PropertyMetadata(null, OnCommandChanged));
            UseLargeChangeProperty = DependencyProperty.Register(nameof(UseLargeChange), typeof(bool), typeof(SpinBox), new PropertyMetadata(false));
            DisplayUnitsProperty = DependencyProperty.Register(nameof(DisplayUnits), typeof(string), typeof(SpinBox), new PropertyMetadata(null));
            RepeatButtonStyleProperty = DependencyProperty.Register(nameof(RepeatButtonStyle), typeof(Style), typeof(SpinBox), new PropertyMetadata(null));
            ButtonStyleProperty = DependencyProperty.Register(nameof(ButtonStyle), typeof(Style), typeof(SpinBox), new PropertyMetadata(null));
            StringFormatProviderProperty = DependencyProperty.Register(nameof(StringFormatProvider), typeof(Func<double, string>), typeof(SpinBox), new PropertyMetadata(new Func<double, string>(GetValueString), (d, e) => UpdateValueDisplay((SpinBox)d)));
            FormatProperty = DependencyProperty.Register(nameof(Format), typeof(string), typeof(SpinBox), new PropertyMetadata("G4", OnFormatChanged));
            RightProperty = DependencyProperty.Register(nameof(Right), typeof(int), typeof(SpinBox), new PropertyMetadata(3));
            LeftProperty = DependencyProperty.Register(nameof(Left), typeof(int), typeof(SpinBox), new PropertyMetadata(6));
        }

        /// <summary>
        /// Gets or sets the instance of a System.Windows.Input.ICommand to invoke when this button is pressed.
        /// </summary>
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Gets or sets a boolean indicating whether to use the LargeChange or the SmallChange.
        /// </summary>
        public bool UseLargeChange
        {
            get => (bool)GetValue(UseLargeChangeProperty);
            set => SetValue(UseLargeChangeProperty, value);
        }

        /// <summary>
        /// Gets or sets a string containing units to be displayed in the spin box.
        /// </summary>
        public string DisplayUnits
        {
            get => (string)GetValue(DisplayUnitsProperty);
            set => SetValue(DisplayUnitsProperty, value);
        }

        /// <summary>
        /// Gets or sets the style of the repeat buttons.
        /// </summary>
        public Style RepeatButtonStyle
        {
            get => (Style)GetValue(RepeatButtonStyleProperty);
            set => SetValue(RepeatButtonStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets the style of the buttons.
        /// </summary>
        public Style ButtonStyle
        {
            get => (Style)GetValue(ButtonStyleProperty);
            set => SetValue(ButtonStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets a delegate that formats the value for display.
        /// </summary>
        public Func<double, string> StringFormatProvider
        {
            get => (Func<double, string>)GetValue(StringFormatProviderProperty);
            set => SetValue(StringFormatProviderProperty, value);
        }

        /// <summary>
        /// Gets or sets the numeric format of the displayed value; setting it makes the spin box display with it.
        /// </summary>
        public string Format
        {
            get => (string)GetValue(FormatProperty);
            set => SetValue(FormatProperty, value);
        }

        /// <summary>
        /// Gets or sets the number of digits that may be entered right of the decimal point.
        /// </summary>
        public int Right
        {
            get => (int)GetValue(RightProperty);
            set => SetValue(RightProperty, value);
        }

        /// <summary>
        /// Gets or sets the number of digits that may be entered left of the decimal point.
        /// </summary>
        public int Left
        {
            get => (int)GetValue(LeftProperty);
            set => SetValue(LeftProperty, value);
        }

        /// <summary>
        /// This override is called at the entrance of the overridden System.Windows.FrameworkElement.OnApplyTemplate method, which is called when the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var incrementButtonInstance = this.GetTemplateChild("PART_IncrementButton") as RepeatButton;

            // Template parts are optional. A missing or differently typed part is skipped rather
            // than throwing.
            if (incrementButtonInstance != null)
            {
                // Handlers are added each time the template is applied. Nothing here removes them
                // from parts of an earlier template.
                incrementButtonInstance.Click += this.SpinUpHandler;
            }

            var decrementButtonInstance = this.GetTemplateChild("PART_DecrementButton") as RepeatButton;

            if (decrementButtonInstance != null)
            {
                decrementButtonInstance.Click += this.SpinDownHandler;
            }

            var buttonInstance = this.GetTemplateChild("PART_Button") as Button;

            if (buttonInstance != null)
            {
                // The separate PART_Button routes through OnCommandActivate. It is optional, like
                // the repeat buttons.
                buttonInstance.Click += this.OnCommandActivate;
            }

            // Template children do not exist until the template is applied, so the display and
            // buttons are refreshed here as well as on each value change.
            UpdateValueDisplay(this);
            UpdateButtonStatus(this);
        }

        /// <summary>
        /// This override is called at the entrance of the overridden RangeBase.OnValueChanged method, which is called when the value has been changed.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            // Clamp to Maximum before Minimum, so when Minimum exceeds Maximum the value ends at
            // Minimum. Each SetCurrentValue that changes Value re-enters this override, so the
            // display and button updates can run more than once for one change.
            this.SetCurrentValue(ValueProperty, (Value <= Maximum) ? Value : Maximum);
            this.SetCurrentValue(ValueProperty, (Value >= Minimum) ? Value : Minimum);
            // Refreshes the displayed text after clamping, so it shows the clamped value rather
            // than newValue.
            UpdateValueDisplay(this);
            UpdateButtonStatus(this);
        }

        /// <summary>
        /// This override is called at the entrance of the overridden RangeBase.OnMinimumChanged method, which is called when the minimum has been changed.
        /// </summary>
        /// <param name="oldMinimum">The old minimum.</param>
        /// <param name="newMinimum">The new minimum.</param>
        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);
            // Narrowing the range can leave Value outside it. Clamping here keeps Value within
            // [Minimum, Maximum]. For example, with Maximum lowered to 5 and Value 8, Value
            // becomes 5.
            this.SetCurrentValue(ValueProperty, (Value <= Maximum) ? Value : Maximum);
            this.SetCurrentValue(ValueProperty, (Value >= Minimum) ? Value : Minimum);
            UpdateButtonStatus(this);
        }

        /// <summary>
        /// This override is called at the entrance of the overridden RangeBase.OnMaximumChanged method, which is called when the maximum has been changed.
        /// </summary>
        /// <param name="oldMaximum">The old maximum.</param>
        /// <param name="newMaximum">The new maximum.</param>
        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            // Same clamp as for Minimum. For example, with Maximum lowered from 10 to 5 and Value
            // 8, Value becomes 5 and the increment button is disabled.
            this.SetCurrentValue(ValueProperty, (Value <= Maximum) ? Value : Maximum);
            this.SetCurrentValue(ValueProperty, (Value >= Minimum) ? Value : Minimum);
            UpdateButtonStatus(this);
        }

        /// <summary>
        /// Occurs when the command changed.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnCommandChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            var spinBoxInstance = d as SpinBox;

            if (spinBoxInstance != null)
            {
                // Refreshes the enabled state of the repeat buttons when Command changes.
                UpdateButtonStatus(spinBoxInstance);
            }
        }

        /// <summary>
        /// Occurs when the format changed: the value is displayed with the new format.
        /// </summary>
        /// <param name="d">The spin box.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var format = (string)e.NewValue;
            d.SetCurrentValue(StringFormatProviderProperty, new Func<double, string>(value => value.ToString(format, CultureInfo.CurrentCulture)));
        }

        /// <summary>
        /// Updates the value of TextBox according to the new value.
        /// </summary>
        /// <param name="spinBox">The spin box.</param>
        private static void UpdateValueDisplay(SpinBox spinBox)
        {
            // Without a PART_ValueDisplay TextBlock in the template, nothing is displayed and the
            // formatter is not called.
            if (spinBox.GetTemplateChild("PART_ValueDisplay") is TextBlock valueDisplayInstance)
            {
                // StringFormatProvider defaults to GetValueString. It is invoked without a null
                // check, so it must not be set to null.
                valueDisplayInstance.Text = spinBox.StringFormatProvider(spinBox.Value);
            }
        }

        /// <summary>
        /// Updates status of buttons.
        /// </summary>
        /// <param name="spinBox">The spin box.</param>
        private static void UpdateButtonStatus(SpinBox spinBox)
        {
            var incrementButtonInstance = spinBox.GetTemplateChild("PART_IncrementButton") as RepeatButton;

            if (incrementButtonInstance != null)
            {
                var decrementButtonInstance = spinBox.GetTemplateChild("PART_DecrementButton") as RepeatButton;

                // Buttons are updated only when both template parts exist. A template with just
                // one of them leaves that button's IsEnabled untouched.
                if (decrementButtonInstance != null)
                {
                    // Exact equality decides the limit, so a button stays enabled when Value
                    // differs from a bound by any fraction. Clamping sets Value to the bound
                    // itself, so a clamped value always matches.
                    incrementButtonInstance.IsEnabled = spinBox.Value != spinBox.Maximum;
                    decrementButtonInstance.IsEnabled = spinBox.Value != spinBox.Minimum;
                }
            }
        }

        /// <summary>
        /// Detects the decimal digits of a number. The digits detection is terminated when there are no longer decimals to analyse.
        /// </summary>
        /// <param name="value">The number to analyse.</param>
        /// <returns>An integer resulting from the digits counting.</returns>
        private static int Digits(double value)
        {
            var digits = 0;

            // The loop ends only when value scaled by 10^digits is a whole number. For example,
            // 2.5 gives 1 and 0.125 gives 3. Binary doubles such as 0.1 may need more steps than
            // their decimal form suggests. NaN never compares equal, so it never leaves the loop.
            while (value * Math.Pow(10, digits) != Math.Truncate(value * Math.Pow(10, digits)))
            {
                digits += 1;
            }

            return digits;
        }

        /// <summary>
        /// Gets the value string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The value for display.</returns>
        private static string GetValueString(double value)
        {
            // "G4" keeps at most four significant digits in the current culture. For example,
            // 1234.5 shows as "1235" and 0.000012345 in exponent form.
            return value.ToString("G4", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Raises the value by one step.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void SpinUpHandler(object sender, RoutedEventArgs e)
        {
            // SetCurrentValue keeps a binding on Value; OnValueChanged clamps the result.
            this.SetCurrentValue(ValueProperty, this.Value + (this.UseLargeChange ? this.LargeChange : this.SmallChange));
        }

        /// <summary>
        /// Lowers the value by one step.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void SpinDownHandler(object sender, RoutedEventArgs e)
        {
            this.SetCurrentValue(ValueProperty, this.Value - (this.UseLargeChange ? this.LargeChange : this.SmallChange));
        }

        /// <summary>
        /// Handles the Click event of the SpinButton control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The instance containing the event data.
        /// </param>
        private void OnCommandActivate(object sender, RoutedEventArgs e)
        {
            // The field is copied to a local before the null check, so a concurrent change cannot
            // null it between the check and the call.
            var handler = this.spinHandler;

            // When no handler is assigned, the PART_Button click is ignored.
            if (handler == null)
            {
                return;
            }

            handler(this, e);
        }
    }
}
#pragma warning restore 618
