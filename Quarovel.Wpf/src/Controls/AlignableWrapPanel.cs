using System.Windows;
using System.Windows.Controls;

namespace Quarovel.Wpf.Controls;

/// <summary>
/// Arranges child elements into rows and columns then aligns and distributes each row.
/// </summary>
public class AlignableWrapPanel : Panel
{
    /// <summary>
    /// The max number of items to have per line
    /// </summary>
    public static readonly DependencyProperty MaxItemsPerLineProperty =
            DependencyProperty.Register(
                    nameof(MaxItemsPerLine),
                    typeof(int),
                    typeof(AlignableWrapPanel),
                    new FrameworkPropertyMetadata(
                            default(int),
                            FrameworkPropertyMetadataOptions.AffectsArrange));

    /// <summary>
    /// The <see cref="HorizontalAlignment" /> value describing how each line should be aligned.
    /// </summary>
    public static readonly DependencyProperty HorizontalContentAlignmentProperty =
            DependencyProperty.Register(
                    nameof(HorizontalContentAlignment),
                    typeof(HorizontalAlignment),
                    typeof(AlignableWrapPanel),
                    new FrameworkPropertyMetadata(
                            default(HorizontalAlignment),
                            FrameworkPropertyMetadataOptions.AffectsArrange));

    /// <summary>
    /// Whether each row independently aligns its content.
    /// </summary>
    public static readonly DependencyProperty IndependentAlignmentProperty =
            DependencyProperty.Register(
                    nameof(IndependentAlignment),
                    typeof(bool),
                    typeof(AlignableWrapPanel),
                    new FrameworkPropertyMetadata(
                            default(bool),
                            FrameworkPropertyMetadataOptions.AffectsArrange));


    /// <summary>
    /// The first arranged row's offset and spacing are cached here; later rows reuse them unless
    /// IndependentAlignment is set.
    /// </summary>
    private Point? _firstRowStart = null;
    private double firstRowIncrement;

    #region Public Properties

    /// <summary>
    /// Gets or sets a <see cref="HorizontalAlignment"/> value describing how the content in this panel should be horizontally aligned.
    /// </summary>
    public HorizontalAlignment HorizontalContentAlignment
    {
        get => (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty);
        set => SetValue(HorizontalContentAlignmentProperty, value);
    }

    /// <summary>
    /// Gets or sets the maximum number of items to have per line. The panel will spread the items.
    /// </summary>
    public int MaxItemsPerLine
    {
        get => (int)GetValue(MaxItemsPerLineProperty);
        set => SetValue(MaxItemsPerLineProperty, value);
    }

    /// <summary>
    /// Gets or sets whether each row independently aligns its content.
    /// </summary>
    public bool IndependentAlignment
    {
        get => (bool)GetValue(IndependentAlignmentProperty);
        set => SetValue(IndependentAlignmentProperty, value);
    }

    #endregion

    /// <summary>
    /// Arranges the wrapped row.
    /// </summary>
    /// <param name="start">Index of the first child of the row.</param>
    /// <param name="count">Number of children in the row.</param>
    /// <param name="rowExtent">The row extent.</param>
    /// <param name="boundaryAvailable">Boundary available for spreading.</param>
    /// <param name="y">The vertical position of the row.</param>
    private void ArrangeWrappedRow(
            int start,
            int count,
            Size rowExtent,
            Size boundaryAvailable,
            double y)
    {
        double spreadX = 0.0;
        double increment = 0.0;

        // rows that are not aligned independently reuse the offset and spacing of the first row
        if (!IndependentAlignment
                && _firstRowStart.HasValue)
        {
            spreadX = _firstRowStart.Value.X;
            increment = firstRowIncrement;
        }
        else
        {
            switch (HorizontalContentAlignment)
            {
                case HorizontalAlignment.Center:
                    // Centers the row: with 300 available and a 200-wide row the row starts at 50.
                    spreadX = (boundaryAvailable.Width - rowExtent.Width) / 2.0;
                    break;
                case HorizontalAlignment.Right:
                    // A row wider than the boundary gives a negative offset and begins left of the
                    // panel.
                    spreadX = boundaryAvailable.Width - rowExtent.Width;
                    break;
                case HorizontalAlignment.Stretch:
                    // Spreads the free space evenly: 300 available, a 200-wide row and 4 children
                    // give 25 between items and 12.5 at each end. A count of zero would divide by
                    // zero.
                    increment = (boundaryAvailable.Width - rowExtent.Width) / count;
                    spreadX = increment / 2.0;
                    break;
                default: //HorizontalAlignment.Left
                    spreadX = 0.0;
                    break;
            }
        }

        //prevents updating _firstRowStart each time component is rearranged
        if (!_firstRowStart.HasValue)
        {
            _firstRowStart = new Point(spreadX, y);
            firstRowIncrement = increment;
        }

        //equally spreads each sibling element within the panel, mimicking the appearance of CSS "space-around"
        UIElementCollection children = InternalChildren;
        for (int k = 0; k < count; k++)
        {
            UIElement child = children[start + k];
            // Each child gets the full row height but only its own desired width.
            child.Arrange(new Rect(spreadX, y, child.DesiredSize.Width, rowExtent.Height));
            spreadX += child.DesiredSize.Width;
            // increment stays 0 except for Stretch, so other alignments pack children together.
            spreadX += increment;
        }
    }
}
