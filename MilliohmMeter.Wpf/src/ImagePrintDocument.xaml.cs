/*
 * Stores an image source handed in at construction and exposes it read-only as PrintImage,
 * assigning the field before InitializeComponent runs so the value is already set while the
 * component is built.
 */
namespace MilliohmMeter.Wpf;

/// <summary>
/// Interaction logic for ImagePrintDocument.xaml
/// </summary>
public partial class ImagePrintDocument
{
    private readonly System.Windows.Media.ImageSource _printImage;

    public ImagePrintDocument(System.Windows.Media.ImageSource image)
    {
        _printImage = image;
        InitializeComponent();
    }

    public System.Windows.Media.ImageSource PrintImage => _printImage;
}
