// Stands in for Android's android.graphics.Bitmap and BitmapFactory, over a SkiaSharp SKBitmap.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public sealed partial class Bitmap : Java.Lang.Object
    {
        public sealed partial class CompressFormat : Java.Lang.Object
        {
            internal readonly SKEncodedImageFormat m_eFormat;
            CompressFormat(SKEncodedImageFormat e) { m_eFormat = e; }
            public static readonly CompressFormat Png = new CompressFormat(SKEncodedImageFormat.Png);
        }

        internal readonly SKBitmap Sk;

        internal Bitmap(SKBitmap sk) { Sk = sk; }

        public int Width { get { return Sk.Width; } }
        public int Height { get { return Sk.Height; } }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            return new Bitmap(src.Sk.Resize(new SKImageInfo(dstWidth, dstHeight, SKColorType.Bgra8888, SKAlphaType.Premul), filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None) : SKSamplingOptions.Default));
        }

        // Bgra8888 in memory is Android's ARGB int; pixels not fully opaque go through SkiaSharp to be unpremultiplied.
        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            System.ReadOnlySpan<uint> oSpan = System.Runtime.InteropServices.MemoryMarshal.Cast<byte, uint>(Sk.GetPixelSpan());
            // There are no range checks here: Android throws IllegalArgumentException when x +
            // width or y + height passes the bitmap's edge, while here such a request reads into
            // the next row or fails on the index.
            for (int r = 0; r < height; r++)
                for (int c = 0; c < width; c++)
                {
                    uint u = oSpan[(y + r) * Sk.RowBytes / 4 + x + c];
                    pixels[offset + r * stride + c] = (int)(u >> 24 == 255 ? u : (uint)Sk.GetPixel(x + c, y + r));
                }
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (SKImage oImage = SKImage.FromBitmap(Sk))
            using (SKData oData = oImage.Encode(format.m_eFormat, quality))
            {
                if (oData == null) return false;
                oData.SaveTo(stream);
            }
            return true;
        }
    }

    public partial class BitmapFactory : Java.Lang.Object
    {
        public partial class Options : Java.Lang.Object { }

        // Like Android, a file that cannot be read or decoded gives null.
        public static Bitmap DecodeFile(string pathName)
        {
            byte[] oBytes;
            try { oBytes = System.IO.File.ReadAllBytes(pathName); }
            catch (System.Exception e) { Android.Util.Log.Debug("BitmapFactory", "Unable to decode stream: " + e.Message); return null; }
            return DecodeByteArray(oBytes, 0, oBytes.Length);
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) { return DecodeByteArray(data, offset, length, null); }

        // Every bitmap is kept as Bgra8888, premultiplied.
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            // opts is ignored here, while Android applies its decode settings.
            using (SKData oData = SKData.CreateCopy(new System.ReadOnlySpan<byte>(data, offset, length)))
            using (SKCodec oCodec = SKCodec.Create(oData))
            {
                if (oCodec == null) return null;
                SKBitmap oSK = SKBitmap.Decode(oCodec, new SKImageInfo(oCodec.Info.Width, oCodec.Info.Height, SKColorType.Bgra8888, SKAlphaType.Premul));
                return oSK == null ? null : new Bitmap(oSK);
            }
        }
    }
}
