// Stands in for Xamarin.Android's Android.Graphics.Color struct (ARGB) and the PaintFlags enum.
using System;
using System.Globalization;

namespace Android.Graphics
{
    public partial struct Color
    {
        readonly int m_iArgb;

        public Color(int argb) { m_iArgb = argb; }

        public int ToArgb() { return m_iArgb; }

        // "#RRGGBB" or "#AARRGGBB", as android.graphics.Color.parseColor takes them (colour names are not taken here).
        public static Color ParseColor(string colorString)
        {
            if (colorString == null || !colorString.StartsWith("#") || (colorString.Length != 7 && colorString.Length != 9))
                throw new ArgumentException("Unknown color");
            uint u = uint.Parse(colorString.Substring(1), NumberStyles.HexNumber);
            return new Color((int)(colorString.Length == 7 ? u | 0xFF000000 : u));
        }

        public static Color White { get { return new Color(unchecked((int)0xFFFFFFFF)); } }
        public static Color LightGray { get { return new Color(unchecked((int)0xFFD3D3D3)); } }
    }

    [Flags]
    public enum PaintFlags { UnderlineText = 8 }
}
