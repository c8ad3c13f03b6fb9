namespace SelsaVik.Common
{
    /// <summary>
    /// Marks the assembly that holds the embedded images that GlobalImageSource reads.
    /// </summary>
    public class ImageResourceExtension
    {
    }
}
