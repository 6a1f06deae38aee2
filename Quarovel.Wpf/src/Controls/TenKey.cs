using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Quarovel.Wpf.Controls;

/// <summary>
/// A numeric keypad that edits <see cref="Value"/>: each key press sets the value typed so far, limited to
/// <see cref="Left"/> digits before and <see cref="Right"/> digits after the decimal point. The enter key closes the
/// popup that holds the keypad.
/// </summary>
public class TenKey : Border
{
    /// <summary>
    /// Backing field for the Value property.
    /// </summary>
    public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double), typeof(TenKey), new FrameworkPropertyMetadata(0.0, OnDisplayChanged));

    /// <summary>
    /// Backing field for the Format property.
    /// </summary>
    public static readonly DependencyProperty FormatProperty =
            DependencyProperty.Register(nameof(Format), typeof(string), typeof(TenKey), new FrameworkPropertyMetadata(null, OnDisplayChanged));

    /// <summary>
    /// Backing field for the Right property.
    /// </summary>
    public static readonly DependencyProperty RightProperty =
            DependencyProperty.Register(nameof(Right), typeof(int), typeof(TenKey), new FrameworkPropertyMetadata(3));

    /// <summary>
    /// Backing field for the Left property.
    /// </summary>
    public static readonly DependencyProperty LeftProperty =
            DependencyProperty.Register(nameof(Left), typeof(int), typeof(TenKey), new FrameworkPropertyMetadata(6));

    private readonly TextBlock _display = new() { TextAlignment = TextAlignment.Right, Margin = new Thickness(4), FontSize = 16 };

    /// <summary>
    /// The digits typed so far, with '.' as decimal point; empty until the first key.
    /// </summary>
    private string _entry = string.Empty;

    public TenKey()
    {
        var keys = new UniformGrid { Columns = 3 };

        foreach (var key in new[] { "7", "8", "9", "4", "5", "6", "1", "2", "3", "0", ".", "\u2190", "C", "\u21B5" })
        {
            var button = new Button { Content = key, MinWidth = 40, MinHeight = 40, Focusable = false };
            button.Click += (sender, e) => Press(key);
            keys.Children.Add(button);
        }

        Background = SystemColors.ControlBrush;
        BorderBrush = SystemColors.ActiveBorderBrush;
        BorderThickness = new Thickness(1);
        Child = new StackPanel { Children = { _display, keys } };
        UpdateDisplay();
    }

    /// <summary>
    /// Gets or sets the edited value.
    /// </summary>
    public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

    /// <summary>
    /// Gets or sets the numeric format the value is shown with before editing starts.
    /// </summary>
    public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }

    /// <summary>
    /// Gets or sets the number of digits that may be typed right of the decimal point.
    /// </summary>
    public int Right { get => (int)GetValue(RightProperty); set => SetValue(RightProperty, value); }

    /// <summary>
    /// Gets or sets the number of digits that may be typed left of the decimal point.
    /// </summary>
    public int Left { get => (int)GetValue(LeftProperty); set => SetValue(LeftProperty, value); }

    private static void OnDisplayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((TenKey)d).UpdateDisplay();

    private void Press(string key)
    {
        var point = _entry.IndexOf('.');

        switch (key)
        {
            case "\u21B5":
                if (Parent is Popup popup)
                {
                    popup.IsOpen = false;
                }

                return;
            case "C":
                _entry = string.Empty;
                break;
            case "\u2190":
                _entry = _entry.Length > 0 ? _entry[..^1] : _entry;
                break;
            case ".":
                if (point < 0 && Right > 0)
                {
                    _entry = (_entry.Length == 0 ? "0" : _entry) + ".";
                }

                break;
            default:
                if (point < 0 ? _entry.TrimStart('0').Length < Left : _entry.Length - point - 1 < Right)
                {
                    _entry += key;
                }

                break;
        }

        // SetCurrentValue keeps a two-way binding, so the bound value follows each key.
        SetCurrentValue(ValueProperty, _entry.Length == 0 ? 0.0 : double.Parse(_entry, CultureInfo.InvariantCulture));
        UpdateDisplay();
    }

    private void UpdateDisplay()
    {
        _display.Text = _entry.Length > 0
            ? _entry.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
            : Value.ToString(Format, CultureInfo.CurrentCulture);
    }
}
