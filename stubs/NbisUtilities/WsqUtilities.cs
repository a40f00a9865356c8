// Stand-in for the NBIS utilities' WSQ encoder (Com.Quarobex.NbisUtilities.WsqUtilities). It is NOT a WSQ
// encoder: Compress returns a plain container of the bitmap's grey pixels, which the server stand-in reads:
// ASCII "WSQSTUB1", int32 LE width, int32 LE height, float32 LE bitrate, then width*height bytes of 8-bit
// grey, row-major, grey = (r*299 + g*587 + b*114) / 1000.
using System.IO;
using System.Text;
using Android.Graphics;

namespace Com.Quarobex.NbisUtilities
{
    public static class WsqUtilities
    {
        public static byte[] Compress(Bitmap bitmap, float bitrate)
        {
            int w = bitmap.Width, h = bitmap.Height;
            int[] iPixels = new int[w * h];
            bitmap.GetPixels(iPixels, 0, w, 0, 0, w, h);
            MemoryStream oStream = new MemoryStream();
            BinaryWriter oWriter = new BinaryWriter(oStream);
            oWriter.Write(Encoding.ASCII.GetBytes("WSQSTUB1"));
            oWriter.Write(w);
            oWriter.Write(h);
            oWriter.Write(bitrate);
            foreach (int p in iPixels)
                oWriter.Write((byte)((((p >> 16) & 0xff) * 299 + ((p >> 8) & 0xff) * 587 + (p & 0xff) * 114) / 1000));
            oWriter.Flush();
            return oStream.ToArray();
        }
    }
}
