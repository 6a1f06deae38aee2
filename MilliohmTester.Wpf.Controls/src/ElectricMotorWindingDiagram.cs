/*
 * Holds the look and winding arrangement of a three-phase U, V, W diagram as dependency
 * properties, so that XAML, styles and bindings can set them. Each phase has its own stroke brush,
 * background brush, dash array, dash cap, dash offset and opacity. One stroke thickness and one
 * WindingConnection value apply to all three phases. Only the six brush properties are registered
 * with FrameworkPropertyMetadataOptions.AffectsRender, so a change to them invalidates rendering;
 * the dash, opacity, thickness and connection properties use plain PropertyMetadata. Each CLR
 * property only wraps GetValue and SetValue on its registered field.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MilliohmTester.Wpf.Controls;

/// <summary>
///     巻線式３相モータの結線内容を表したダイアグラムを管理するコントロール
/// </summary>
public class ElectricMotorWindingDiagram : Control
{
    /// <summary>
    ///     U相の線の色
    /// </summary>
    public static readonly DependencyProperty UStrokeProperty = DependencyProperty.Register(
        nameof(UStroke), typeof(Brush), typeof(ElectricMotorWindingDiagram),
        new FrameworkPropertyMetadata((Brush)new BrushConverter().ConvertFrom("#007ACC")!,
            FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    ///     U相の領域の色
    /// </summary>
    public static readonly DependencyProperty UBackgroundProperty = DependencyProperty.Register(
        nameof(UBackground), typeof(Brush), typeof(ElectricMotorWindingDiagram),
        new FrameworkPropertyMetadata((Brush)new BrushConverter().ConvertFrom("#352FDB")!,
            FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    ///     V相の線の色
    /// </summary>
    public static readonly DependencyProperty VStrokeProperty = DependencyProperty.Register(
        nameof(VStroke), typeof(Brush), typeof(ElectricMotorWindingDiagram),
        new FrameworkPropertyMetadata((Brush)new BrushConverter().ConvertFrom("#007ACC")!,
            FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    ///     V相の領域の色
    /// </summary>
    public static readonly DependencyProperty VBackgroundProperty = DependencyProperty.Register(
        nameof(VBackground), typeof(Brush), typeof(ElectricMotorWindingDiagram),
        new FrameworkPropertyMetadata((Brush)new BrushConverter().ConvertFrom("#DB2F8C")!,
            FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    ///     W相の線の色
    /// </summary>
    public static readonly DependencyProperty WStrokeProperty = DependencyProperty.Register(
        nameof(WStroke), typeof(Brush), typeof(ElectricMotorWindingDiagram),
        new FrameworkPropertyMetadata((Brush)new BrushConverter().ConvertFrom("#007ACC")!,
            FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    ///     W相の領域の色
    /// </summary>
    public static readonly DependencyProperty WBackgroundProperty = DependencyProperty.Register(
        nameof(WBackground), typeof(Brush), typeof(ElectricMotorWindingDiagram),
        new FrameworkPropertyMetadata((Brush)new BrushConverter().ConvertFrom("#61DB2F")!,
            FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    ///     U相の線の点線
    /// </summary>
    public static readonly DependencyProperty UDashArrayProperty = DependencyProperty.Register(
        "UDashArray", typeof(DoubleCollection), typeof(ElectricMotorWindingDiagram),
        new PropertyMetadata(new DoubleCollection {}));

    /// <summary>
    ///     V相の線の点線
    /// </summary>
    public static readonly DependencyProperty VDashArrayProperty = DependencyProperty.Register(
        "VDashArray", typeof(DoubleCollection), typeof(ElectricMotorWindingDiagram),
        new PropertyMetadata(new DoubleCollection {}));

    /// <summary>
    ///     W相の線の点線
    /// </summary>
    public static readonly DependencyProperty WDashArrayProperty = DependencyProperty.Register(
        "WDashArray", typeof(DoubleCollection), typeof(ElectricMotorWindingDiagram),
        new PropertyMetadata(new DoubleCollection {}));

    /// <summary>
    ///     U相の線の点線の両端の形式
    /// </summary>
    public static readonly DependencyProperty UDashCapProperty = DependencyProperty.Register("UDashCap",
        typeof(PenLineCap), typeof(ElectricMotorWindingDiagram), new PropertyMetadata(PenLineCap.Flat));

    /// <summary>
    ///     V相の線の点線の両端の形式
    /// </summary>
    public static readonly DependencyProperty VDashCapProperty = DependencyProperty.Register("VDashCap",
        typeof(PenLineCap), typeof(ElectricMotorWindingDiagram), new PropertyMetadata(PenLineCap.Flat));

    /// <summary>
    ///     W相の線の点線の両端の形式
    /// </summary>
    public static readonly DependencyProperty WDashCapProperty = DependencyProperty.Register("WDashCap",
        typeof(PenLineCap), typeof(ElectricMotorWindingDiagram), new PropertyMetadata(PenLineCap.Flat));

    /// <summary>
    ///     U相の線の点線の間隔
    /// </summary>
    public static readonly DependencyProperty UDashOffsetProperty = DependencyProperty.Register(
        "UDashOffset", typeof(double), typeof(ElectricMotorWindingDiagram), new PropertyMetadata(0.0));

    /// <summary>
    ///     V相の線の点線の間隔
    /// </summary>
    public static readonly DependencyProperty VDashOffsetProperty = DependencyProperty.Register(
        "VDashOffset", typeof(double), typeof(ElectricMotorWindingDiagram), new PropertyMetadata(0.0));

    /// <summary>
    ///     W相の線の点線の間隔
    /// </summary>
    public static readonly DependencyProperty WDashOffsetProperty = DependencyProperty.Register(
        "WDashOffset", typeof(double), typeof(ElectricMotorWindingDiagram), new PropertyMetadata(0.0));

    /// <summary>
    ///     U相の線の濃さ(0～1)
    /// </summary>
    public static readonly DependencyProperty UOpacityProperty = DependencyProperty.Register(
        "UOpacity", typeof(double), typeof(ElectricMotorWindingDiagram), new PropertyMetadata(1.0));

    /// <summary>
    ///     V相の線の濃さ(0～1)
    /// </summary>
    public static readonly DependencyProperty VOpacityProperty = DependencyProperty.Register(
        "VOpacity", typeof(double), typeof(ElectricMotorWindingDiagram), new PropertyMetadata(1.0));

    /// <summary>
    ///     W相の線の濃さ(0～1)
    /// </summary>
    public static readonly DependencyProperty WOpacityProperty = DependencyProperty.Register(
        "WOpacity", typeof(double), typeof(ElectricMotorWindingDiagram), new PropertyMetadata(1.0));

    /// <summary>
    ///     U相、V相、W相の線の太さ
    /// </summary>
    public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
        "StrokeThickness", typeof(double), typeof(ElectricMotorWindingDiagram), new PropertyMetadata(1.0));

    /// <summary>
    ///     U相、V相、W相の巻線の結ばれ方
    /// </summary>
    public static readonly DependencyProperty ConnectionProperty = DependencyProperty.Register(
        nameof(Connection), typeof(WindingConnection), typeof(ElectricMotorWindingDiagram),
        new PropertyMetadata(WindingConnection.Yn));

    /// <summary>
    ///     U相の線の色
    /// </summary>
    public Brush UStroke
    {
        // The cast cannot fail on a wrong type, because SetValue rejects any value that is not a
        // Brush for this property; it can still return null if null was set.
        get => (Brush)this.GetValue(ElectricMotorWindingDiagram.UStrokeProperty);
        // Bindings, styles and XAML call SetValue directly and skip this wrapper, so any logic
        // added here would not run for them.
        set => this.SetValue(ElectricMotorWindingDiagram.UStrokeProperty, value);
    }

    /// <summary>
    ///     U相の領域の色
    /// </summary>
    public Brush UBackground
    {
        // The default brush is parsed once from its hex string when the type initializes, and that
        // one instance is the default for every control.
        get => (Brush)this.GetValue(ElectricMotorWindingDiagram.UBackgroundProperty);
        set => this.SetValue(ElectricMotorWindingDiagram.UBackgroundProperty, value);
    }

    /// <summary>
    ///     V相の線の色
    /// </summary>
    public Brush VStroke
    {
        // The default VStroke is parsed from the same string as UStroke and WStroke, so the three
        // phases draw the same stroke colour until one is overridden.
        get => (Brush)this.GetValue(ElectricMotorWindingDiagram.VStrokeProperty);
        // A change here invalidates rendering because VStrokeProperty carries AffectsRender.
        set => this.SetValue(ElectricMotorWindingDiagram.VStrokeProperty, value);
    }

    /// <summary>
    ///     V相の領域の色
    /// </summary>
    public Brush VBackground
    {
        // VBackground has its own default string, unlike the strokes, so by default the phases
        // differ only in their background brushes.
        get => (Brush)this.GetValue(ElectricMotorWindingDiagram.VBackgroundProperty);
        set => this.SetValue(ElectricMotorWindingDiagram.VBackgroundProperty, value);
    }

    /// <summary>
    ///     W相の線の色
    /// </summary>
    public Brush WStroke
    {
        // WStroke shares the stroke default with U and V.
        get => (Brush)this.GetValue(ElectricMotorWindingDiagram.WStrokeProperty);
        set => this.SetValue(ElectricMotorWindingDiagram.WStrokeProperty, value);
    }

    /// <summary>
    ///     W相の領域の色
    /// </summary>
    public Brush WBackground
    {
        // A null value is accepted, because Brush is a reference type and no validation callback
        // is registered.
        get => (Brush)this.GetValue(ElectricMotorWindingDiagram.WBackgroundProperty);
        set => this.SetValue(ElectricMotorWindingDiagram.WBackgroundProperty, value);
    }

    /// <summary>
    ///     U相の線の点線
    /// </summary>
    public DoubleCollection UDashArray
    {
        // The default is an empty DoubleCollection, which WPF pens draw as a solid line. The
        // registration uses the string "UDashArray" rather than nameof, so renaming this property
        // also needs that string changed.
        get => (DoubleCollection)this.GetValue(ElectricMotorWindingDiagram.UDashArrayProperty);
        set => this.SetValue(ElectricMotorWindingDiagram.UDashArrayProperty, value);
    }

    /// <summary>
    ///     V相の線の点線
    /// </summary>
    public DoubleCollection VDashArray
    {
        // As with U, the registered name is the literal "VDashArray" and must match this
        // property's name.
        get => (DoubleCollection)this.GetValue(ElectricMotorWindingDiagram.VDashArrayProperty);
        set => this.SetValue(ElectricMotorWindingDiagram.VDashArrayProperty, value);
    }

    /// <summary>
    ///     W相の線の点線
    /// </summary>
    public DoubleCollection WDashArray
    {
        // Setting WDashArray does not by itself invalidate rendering, because its metadata has no
        // AffectsRender flag.
        get => (DoubleCollection)this.GetValue(ElectricMotorWindingDiagram.WDashArrayProperty);
        set => this.SetValue(ElectricMotorWindingDiagram.WDashArrayProperty, value);
    }

    /// <summary>
    ///     U相の線の点線の両端の形式
    /// </summary>
    public PenLineCap UDashCap
    {
        // Defaults to PenLineCap.Flat, which sets the shape at each end of a dash.
        get => (PenLineCap)this.GetValue(ElectricMotorWindingDiagram.UDashCapProperty);
        set => this.SetValue(ElectricMotorWindingDiagram.UDashCapProperty, value);
    }

    /// <summary>
    ///     V相の線の点線の両端の形式
    /// </summary>
    public PenLineCap VDashCap
    {
        // VDashCap is registered under the literal "VDashCap".
        get => (PenLineCap)this.GetValue(ElectricMotorWindingDiagram.VDashCapProperty);
        set => this.SetValue(ElectricMotorWindingDiagram.VDashCapProperty, value);
    }

    /// <summary>
    ///     W相の線の点線の両端の形式
    /// </summary>
    public PenLineCap WDashCap
    {
        // Like the other dash properties, WDashCap uses plain PropertyMetadata without
        // AffectsRender.
        get => (PenLineCap)this.GetValue(ElectricMotorWindingDiagram.WDashCapProperty);
        set => this.SetValue(ElectricMotorWindingDiagram.WDashCapProperty, value);
    }

    /// <summary>
    ///     U相の線の点線の間隔
    /// </summary>
    public double UDashOffset
    {
        // The default is written as 0.0 because the registered type is double. A plain 0 would be
        // boxed as an int, and registration would throw when the type initializes.
        get => (double)this.GetValue(ElectricMotorWindingDiagram.UDashOffsetProperty);
        set => this.SetValue(ElectricMotorWindingDiagram.UDashOffsetProperty, value);
    }

    /// <summary>
    ///     V相の線の点線の間隔
    /// </summary>
    public double VDashOffset
    {
        // The offset shifts where the dash pattern starts along the line; with an empty dash array
        // it has no visible effect.
        get => (double)this.GetValue(ElectricMotorWindingDiagram.VDashOffsetProperty);
        set => this.SetValue(ElectricMotorWindingDiagram.VDashOffsetProperty, value);
    }

    /// <summary>
    ///     W相の線の点線の間隔
    /// </summary>
    public double WDashOffset
    {
        // WDashOffset is registered under the literal "WDashOffset".
        get => (double)this.GetValue(ElectricMotorWindingDiagram.WDashOffsetProperty);
        set => this.SetValue(ElectricMotorWindingDiagram.WDashOffsetProperty, value);
    }

    /// <summary>
    ///     U相の線の濃さ(0～1)
    /// </summary>
    public double UOpacity
    {
        // The 0 to 1 range in the summary is not enforced: no validation or coercion callback is
        // registered, so a value such as 1.5 is stored as given.
        get => (double)this.GetValue(ElectricMotorWindingDiagram.UOpacityProperty);
        set => this.SetValue(ElectricMotorWindingDiagram.UOpacityProperty, value);
    }

    /// <summary>
    ///     V相の線の濃さ(0～1)
    /// </summary>
    public double VOpacity
    {
        // Defaults to 1.0, which is fully opaque.
        get => (double)this.GetValue(ElectricMotorWindingDiagram.VOpacityProperty);
        set => this.SetValue(ElectricMotorWindingDiagram.VOpacityProperty, value);
    }

    /// <summary>
    ///     W相の線の濃さ(0～1)
    /// </summary>
    public double WOpacity
    {
        // WOpacity follows the same unchecked range as U and V.
        get => (double)this.GetValue(ElectricMotorWindingDiagram.WOpacityProperty);
        set => this.SetValue(ElectricMotorWindingDiagram.WOpacityProperty, value);
    }

    /// <summary>
    ///     U相、V相、W相の線の太さ
    /// </summary>
    public double StrokeThickness
    {
        // One thickness, defaulting to 1.0, is shared by all three phases; there is no per-phase
        // thickness property.
        get => (double)this.GetValue(ElectricMotorWindingDiagram.StrokeThicknessProperty);
        set => this.SetValue(ElectricMotorWindingDiagram.StrokeThicknessProperty, value);
    }

    /// <summary>
    ///     U相、V相、W相の巻線の結ばれ方
    /// </summary>
    public WindingConnection Connection
    {
        // Defaults to WindingConnection.Yn. This registration uses nameof, so a rename of the
        // property stays in step with its registered name.
        get => (WindingConnection)this.GetValue(ElectricMotorWindingDiagram.ConnectionProperty);
        // Other members of WindingConnection can be stored here; which ones exist is defined by
        // that enum.
        set => this.SetValue(ElectricMotorWindingDiagram.ConnectionProperty, value);
    }
}
