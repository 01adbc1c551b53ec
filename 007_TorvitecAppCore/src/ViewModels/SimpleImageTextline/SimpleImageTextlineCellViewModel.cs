/*
 * Bindable row for a list: a text line, an image URI and image bytes, each raising a change
 * notification under its property name.
 */
using System.Collections.ObjectModel;

namespace Torvitec.App.Core.ViewModels.SimpleImageTextline;

public class SimpleImageTextlineCellViewModel : BaseItemViewModel
{
    private string? _textLine;
    public string? Textline
    {
        get => _textLine;
        set => SetProperty(ref _textLine, value, nameof(Textline));
    }

    private Uri? _imageUri;
    public Uri? ImageUri
    {
        get => _imageUri;
        set => SetProperty(ref _imageUri, value, nameof(ImageUri));

    }

    /// <summary>
    /// Null until assigned, even though the type is not marked nullable.
    /// </summary>
    private ReadOnlyCollection<byte> _image;
    public ReadOnlyCollection<byte> Image
    {
        get => _image;
        set => SetProperty(ref _image, value, nameof(Image));
    }
}
