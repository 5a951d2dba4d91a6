// Stand-in for the card SDK's image helper (RPL.SmartCard.Utils), which is not served here. It
// needs WPF at run time, so on these machines it is read, not run.
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RPL.SmartCard.Utils
{
    public static class ImageUtils
    {
        /// <summary>
        /// Decodes image bytes into a WPF bitmap; no bytes give no image.
        /// </summary>
        public static ImageSource ByteToImage(byte[] imageData)
        {
            if (imageData == null || imageData.Length == 0)
                return null;

            var image = new BitmapImage();
            using (var stream = new MemoryStream(imageData))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }
    }
}
