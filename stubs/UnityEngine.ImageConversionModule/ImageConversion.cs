// Stand-in for the Unity engine's image conversion module (assembly UnityEngine.ImageConversionModule):
// LoadImage reads a PNG's header, sizes the texture from it, and refuses bytes that are not a PNG.
// Pixels are not decoded. Not Unity.
using System.Linq;

namespace UnityEngine
{
    public static class ImageConversion
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static bool LoadImage(Texture2D tex, byte[] data, bool markNonReadable)
        {
            // The signature, then the IHDR chunk: length, "IHDR", width and height as big-endian integers.
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(Signature) ||
                System.Text.Encoding.ASCII.GetString(data, 12, 4) != "IHDR") return false;
            int width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            int height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return width > 0 && height > 0 && tex.Reinitialize(width, height);
        }
    }
}
