/*
 * Contract for an image element; GetImageData hands out the bytes and the extension through out
 * parameters and returns a bool for success.
 */
namespace Zentevik.Pronto.Editor.CFInterfaces
{
    public interface ICfImageElement : ICfElement
    {
        string FileName { get; set; }
        string ImageExtension { get; }
        bool GetImageData(out byte[] imageData, out string extension);
    }
}
