/*
 * Shows the selected item of a Selector in a text part of the template and steps SelectedIndex up
 * or down with two repeat buttons from the same template. Clicks always wrap from the last item to
 * the first and back; the Wrap property only decides whether the buttons are disabled at the ends
 * of the list. One static helper recomputes the button state after the template is applied, on
 * each selection, item or Wrap change, and when IsChecked changes; IsChecked disables both
 * buttons. A missing template part makes the code that needs it do nothing.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Quarovel.Wpf.Controls;

namespace Quarovel.Wpf.Toolbar;

[TemplatePart(Name = "PART_IncrementButton", Type = typeof(RepeatButton))]
[TemplatePart(Name = "PART_DecrementButton", Type = typeof(RepeatButton))]
[TemplatePart(Name = "PART_ItemDisplay", Type = typeof(TextBlock))]
public class SelectorSpinBox : Selector
{
    public static readonly DependencyProperty HeaderProperty =
        DependencyProperty.Register(
            nameof(Header),
            typeof(string),
            typeof(SelectorSpinBox),
            new PropertyMetadata(default(string)));
    public static readonly DependencyProperty FooterProperty =
        DependencyProperty.Register(
            nameof(Footer),
            typeof(string),
            typeof(SelectorSpinBox),
            new PropertyMetadata(default(string)));
    public static readonly DependencyProperty WrapProperty =
        DependencyProperty.Register(
            nameof(Wrap),
            typeof(bool),
            typeof(SelectorSpinBox),
            new PropertyMetadata(
                default(bool),
                new PropertyChangedCallback(OnWrapChanged)));
    /// <summary>
    /// No default value is given, so IsChecked starts as false, the default of bool; the callback
    /// both updates the buttons and raises IsCheckedChanged.
    /// </summary>
    public static readonly DependencyProperty IsCheckedProperty =
        DependencyProperty.Register(
            nameof(IsChecked),
            typeof(bool),
            typeof(SelectorSpinBox),
            new PropertyMetadata(
                new PropertyChangedCallback(OnIsCheckedChanged)));
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(
            nameof(Command),
            typeof(ICommand),
            typeof(SelectorSpinBox),
            new PropertyMetadata(default(ICommand)));
    public static readonly DependencyProperty RepeatButtonStyleProperty =
        DependencyProperty.Register(
            nameof(RepeatButtonStyle),
            typeof(Style),
            typeof(SelectorSpinBox),
            new FrameworkPropertyMetadata(default(Style)));
    public static readonly DependencyProperty ButtonStyleProperty =
        DependencyProperty.Register(
            nameof(ButtonStyle),
            typeof(Style),
            typeof(SelectorSpinBox),
            new FrameworkPropertyMetadata(default(Style)));
    public static readonly DependencyProperty FooterStyleProperty =
        DependencyProperty.Register(
            nameof(FooterStyle),
            typeof(Style),
            typeof(SelectorSpinBox),
            new FrameworkPropertyMetadata(default(Style)));
    public static readonly DependencyProperty HeaderStyleProperty =
        DependencyProperty.Register(
            nameof(HeaderStyle),
            typeof(Style),
            typeof(SelectorSpinBox),
            new FrameworkPropertyMetadata(default(Style)));
    /// <summary>
    /// AddOwner shares the property registered by RangeSpinBox, so the identifier and its default
    /// metadata come from that registration.
    /// </summary>
    public static readonly DependencyProperty IconProperty =
        RangeSpinBox.IconProperty.AddOwner(typeof(SelectorSpinBox));
    public static readonly DependencyProperty IsActiveProperty =
        RangeSpinBox.IsActiveProperty.AddOwner(typeof(SelectorSpinBox));
    public static readonly DependencyProperty AnimationsEnabledProperty =
        SlidingContentControl.AnimationsEnabledProperty.AddOwner(typeof(SelectorSpinBox));

    static SelectorSpinBox()
    {
        // This makes the control use the theme style keyed by SelectorSpinBox, which supplies the
        // named template parts, instead of the base class's style.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(SelectorSpinBox), new FrameworkPropertyMetadata(typeof(SelectorSpinBox)));
    }

    /// <summary>
    /// Occurs when <see cref="IsChecked"/> changes.
    /// </summary>
    public event RoutedEventHandler? IsCheckedChanged
    {
        // Handlers are kept in a private delegate field rather than in a routed event, so they
        // don't route through the tree and they receive RoutedEventArgs with no RoutedEvent set.
        add => _onIsCheckedChanged += value;
        remove => _onIsCheckedChanged -= value;
    }

    public ImageSource Icon
    {
        get => (ImageSource)GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    /// <summary>
    /// An inactive selector is dimmed.
    /// </summary>
    public bool IsActive
    {
        get => (bool)GetValue(IsActiveProperty);
        set => SetValue(IsActiveProperty, value);
    }

    /// <summary>
    /// The same property as SlidingContentControl's; the plain template has no animation.
    /// </summary>
    public bool AnimationsEnabled
    {
        get => (bool)GetValue(AnimationsEnabledProperty);
        set => SetValue(AnimationsEnabledProperty, value);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // GetTemplateChild yields null when the template lacks the part, and the type pattern then
        // skips the wiring.
        if (GetTemplateChild("PART_IncrementButton") is RepeatButton increment)
        {
            increment.Click += IncrementButton_Click;
        }

        if (GetTemplateChild("PART_DecrementButton") is RepeatButton decrement)
        {
            decrement.Click += DecrementButton_Click;
        }

        // Selection and item changes made before the template existed found no parts, so the
        // display and the buttons are synced here.
        UpdateItemDisplay();
        CheckButtonsEnabled(this);
    }

    protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
    {
        base.OnItemsChanged(e);
        // Forwards to the private overload with this control as sender, so adding or removing an
        // item re-evaluates the buttons.
        OnItemsChanged(this, e);
    }

    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
        base.OnSelectionChanged(e);
        // The display and the buttons follow each selection change, including the changes the
        // click handlers below make.
        UpdateItemDisplay();
        CheckButtonsEnabled(this);
    }

    /// <summary>
    /// Shows the selected item, through DisplayMemberPath when it is set.
    /// </summary>
    private void UpdateItemDisplay()
    {
        if (GetTemplateChild("PART_ItemDisplay") is TextBlock display)
        {
            // Each call replaces the old binding with a new one whose source is the selected item.
            // The path "." shows the item itself, while a DisplayMemberPath such as Name shows
            // that member.
            display.SetBinding(TextBlock.TextProperty, new Binding(string.IsNullOrEmpty(DisplayMemberPath) ? "." : DisplayMemberPath) { Source = SelectedItem });
        }
    }

    public string Header
    {
        get => (string)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public string Footer
    {
        get => (string)GetValue(FooterProperty);
        set => SetValue(FooterProperty, value);
    }

    public bool Wrap
    {
        get => (bool)GetValue(WrapProperty);
        set => SetValue(WrapProperty, value);
    }

    public bool IsChecked
    {
        get => (bool)GetValue(IsCheckedProperty);
        set => SetValue(IsCheckedProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public Style RepeatButtonStyle
    {
        get => (Style)GetValue(RepeatButtonStyleProperty);
        set => SetValue(RepeatButtonStyleProperty, value);
    }

    public Style ButtonStyle
    {
        get => (Style)GetValue(ButtonStyleProperty);
        set => SetValue(ButtonStyleProperty, value);
    }

    public Style FooterStyle
    {
        get => (Style)GetValue(FooterStyleProperty);
        set => SetValue(FooterStyleProperty, value);
    }

    public Style HeaderStyle
    {
        get => (Style)GetValue(HeaderStyleProperty);
        set => SetValue(HeaderStyleProperty, value);
    }

    private static void CheckButtonsEnabled(SelectorSpinBox spinBox)
    {
        RepeatButton? increment = spinBox.GetTemplateChild("PART_IncrementButton") as RepeatButton;
        RepeatButton? decrement = spinBox.GetTemplateChild("PART_DecrementButton") as RepeatButton;

        // An empty list, or a template without both buttons, leaves the buttons' IsEnabled as it
        // was.
        if (spinBox.Items.Count == 0 || increment == null || decrement == null)
        {
            return;
        }
        else if(!spinBox.Wrap)
        {
            // Example with 3 items: at index 2 increment is off and decrement is on. With no
            // selection (index -1), increment is on and decrement is off. IsChecked set to true
            // turns both off.
            increment.IsEnabled = spinBox.IsChecked ? false : spinBox.SelectedIndex < spinBox.Items.Count-1;
            decrement.IsEnabled = spinBox.IsChecked ? false : spinBox.SelectedIndex > 0;
        }
        else
        {
            // With Wrap set, the ends of the list don't matter because the click handlers wrap
            // around, so only IsChecked decides.
            increment.IsEnabled = decrement.IsEnabled = !spinBox.IsChecked;
        }
    }

    private static void OnWrapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is SelectorSpinBox spinBox)
        {
            CheckButtonsEnabled(spinBox);
        }
    }

    private RoutedEventHandler? _onIsCheckedChanged;

    private static void OnIsCheckedChanged(object d, DependencyPropertyChangedEventArgs e)
    {
        if (d is SelectorSpinBox spinBox)
        {
            // IsChecked locks both buttons, so their state is re-evaluated first.
            CheckButtonsEnabled(spinBox);
            // new() here creates a RoutedEventArgs with no routed event and no source set.
            spinBox._onIsCheckedChanged?.Invoke(spinBox, new());
        }
    }

    private void OnItemsChanged(object? sender, EventArgs e)
    {
        // The only caller is the override above, and it passes this control as sender.
        if(sender is SelectorSpinBox spinBox)
        {
            CheckButtonsEnabled(spinBox);
        }
    }

    private void IncrementButton_Click(object sender, RoutedEventArgs e)
    {
        // From the last index the next one is 0, so with 3 items index 2 goes to 0. With no
        // selection (-1), the next index is also 0.
        this.SelectedIndex = this.SelectedIndex >= this.Items.Count - 1 ? 0 : this.SelectedIndex + 1;
    }

    private void DecrementButton_Click(object sender, RoutedEventArgs e)
    {
        // Index 0, or no selection (-1), goes to the last item, so with 3 items index 0 becomes 2.
        this.SelectedIndex = this.SelectedIndex <= 0 ? this.Items.Count - 1 : this.SelectedIndex - 1;
    }
}
