using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Quarovel.Wpf.Controls;
using MilliohmTester.ViewModel;

namespace MilliohmTester.Wpf.Controls;

/// <summary>
/// 導体編集UIの機能提供をします。
/// </summary>
public partial class ConductorEditor
{
    /// <summary>
    /// 導体を選択した際に発生するイベントを表します。
    /// </summary>
    public static readonly RoutedEvent SelectedConductorEvent =
        EventManager.RegisterRoutedEvent("SelectedConductorChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(ConductorEditor));

    /// <summary>
    /// X1やXtrと言った等級番号と、導体のよく使われる名称をコンボボックスに表示する導体選択UIの関数提供をします。
    /// </summary>
    public ConductorEditor()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// 導体を選択した際に発生するイベントを表します。
    /// </summary>
    public event RoutedEventHandler SelectedConductorChanged
    {
        add => AddHandler(SelectedConductorEvent, value);
        remove => RemoveHandler(SelectedConductorEvent, value);
    }

    /// <summary>
    /// 10キーキーボードが表示されていたらtrue、隠されていたらfalseを返し、
    /// trueを格納すると10キーキーボードを表示し、
    /// falseを格納すると10キーキーボードを非表示にします。
    /// </summary>
    /// <returns>10キーキーボードが表示されていたらtrue、隠されていたらfalse</returns>
    public bool PopupVisible
    {
        // The cast assumes DataContext is a ConductorEditorViewModel. Any other DataContext throws
        // InvalidCastException, and a null one throws NullReferenceException, in both the getter
        // and the setter.
        get => ((ConductorEditorViewModel)this.DataContext).PopupVisible;
        set => ((ConductorEditorViewModel)this.DataContext).PopupVisible = value;
    }

    /// <summary>
    /// 選択した導体です。
    /// </summary>
    public Conductor SelectedConductor => ((ConductorEditorViewModel)this.DataContext).SelectedConductor;

    /// <summary>
    /// 識別番号で導体を選択します。
    /// </summary>
    /// <param name="id">識別番号</param>
    /// <returns>
    /// 見つかればtrue、見つからなければfalseが返されます。選択に成功した場合は、導体変更イベントの通知も行われます。
    /// </returns>
    public bool SelectConductor(Guid id)
    {
        try
        {
            // ConductorManager.Current.Get returns null for an unknown id, and selecting null
            // returns false. Any exception but InvalidOperationException propagates to the caller.
            var conductor = ConductorManager.Current.Get(id);
            return this.SelectConductor(conductor);
        }
        catch (InvalidOperationException)
        {
            return false;
        }
    }

    /// <summary>
    /// 導体を選択します。
    /// </summary>
    /// <param name="conductor">導体</param>
    /// <returns>
    /// 見つかればtrue、見つからなければfalseが返されます。選択に成功した場合は、導体変更イベントの通知も行われます。
    /// </returns>
    public bool SelectConductor([NotNullWhen(true)] Conductor conductor)
    {
        var viewModel = ((ConductorEditorViewModel)this.DataContext);
        // A null conductor, or one that is not in ConductorManager.Current.Conductors, leaves the
        // current selection unchanged and returns false.
        if (conductor is null || !ConductorManager.Current.Conductors.Contains(conductor)) return false;
        viewModel.SelectedConductor = conductor;
        return true;
    }

    /// <summary>
    /// 導体の選択が変わったことを導体変更イベントで通知します。解除された場合、SelectedConductorはnullです。
    /// </summary>
    private void ConductorSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The combo box's SelectedItem binding has already updated the view model's SelectedConductor.
        this.RaiseEvent(new RoutedEventArgs(ConductorEditor.SelectedConductorEvent, this));
    }

    private void SpinBoxOnMouseDoubleClick(object sender, RoutedEventArgs e)
    {
        var spinBox = sender as SpinBox;
        if (spinBox is null) return;

        // Anchoring the popup to the clicked spin box makes the keypad open next to whichever of
        // the two spin boxes was double-clicked.
        this.TenKeyPopup.PlacementTarget = spinBox;
        // The keypad starts with the spin box's value, format and Right/Left settings, so it shows
        // the number the same way the spin box does.
        this.TenKeyPopup.Child = new TenKey
        {
            Value = spinBox.Value,
            Format = spinBox.Format,
            Right = spinBox.Right,
            Left = spinBox.Left,
        };

        //表示される10キーの値をスピンボックスと結び付ける
        var tenKeyPopupChild = (TenKey)this.TenKeyPopup.Child;
        // A two-way binding that updates on every change writes each keypad edit straight back
        // into the spin box. FallbackValue keeps the starting value if the path cannot be
        // resolved.
        var valueBinding = new Binding
        {
            Path = new PropertyPath("Value"),
            Mode = BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            Source = spinBox,
            FallbackValue = spinBox.Value,
        };
        tenKeyPopupChild.SetBinding(TenKey.ValueProperty, valueBinding);

        this.TenKeyPopup.IsOpen = true;
        // This forces a layout pass after opening, so the new keypad has been measured inside the
        // popup.
        this.TenKeyPopup.Child.UpdateLayout();
    }

    private void TenKeyPopupOnClosed(object sender, EventArgs e)
    {
        if (this.TenKeyPopup.Child is IDisposable tenKeyBoard)
        {
            tenKeyBoard.Dispose();
        }

        // Each double-click builds a new keypad, so the one just closed is disposed and detached
        // here.
        this.TenKeyPopup.Child = null;
    }

    /// <summary>
    /// 選択中の導体が導体一覧に無ければ選択を解除します。
    /// </summary>
    /// <param name="sender">
    /// この引数は使用しません。
    /// </param>
    /// <param name="e">
    /// ルーテッドイベントと元の報告元とターゲット。
    /// </param>
    private void DeleteConductor(object sender, RoutedEventArgs e)
    {
        // Only a custom conductor is removed (and saved); a built-in one stays in the list.
        ((ConductorEditorViewModel)this.DataContext).RemoveConductor();
        var isListedConductor = ConductorManager.Current.Conductors
                                            .Any(conductor => conductor == this.ConductorSelector.SelectedItem);
        if (!isListedConductor)
        {
            // An index of -1 clears the combo box when its selected item is no longer in
            // ConductorManager.Current.Conductors.
            this.ConductorSelector.SelectedIndex = -1;
            this.ConductorSelector.UpdateLayout();
        }
    }
}
