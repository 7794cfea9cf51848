/*
 * Turns hex strings and color names into WPF colors, picks black or white text for a background,
 * wraps colors in solid brushes, and offers fixed palettes in nested classes. Every palette
 * property calls the private hex parser on each read, so each access parses its string again and
 * yields a fresh Color value; nothing is cached or shared.
 */
using System.Windows.Media;
using System;
using System.Windows.Controls;
using System.Windows;

namespace TORVIRIA.GUI.WPF
{
    public static class Colors
    {
        /// <summary>
        /// Expects exactly six hex digits with no leading '#', read in pairs as red, green and
        /// blue; FromRgb makes the result fully opaque, and any characters after the sixth are
        /// ignored.
        /// </summary>
        static private Color GetColorFromHex(string HexCode)
        {
            Color RetCol = new Color ();
            try
            {
                RetCol = Color.FromRgb (Byte.Parse(HexCode.Substring(0,2), System.Globalization.NumberStyles.HexNumber), 
                    Byte.Parse(HexCode.Substring(2,2), System.Globalization.NumberStyles.HexNumber),Byte.Parse(HexCode.Substring(4,2), System.Globalization.NumberStyles.HexNumber) );
            }
            catch
            {
                // A short string, a non-hex pair or null all land here and yield the all-zero
                // default Color, which is transparent black, instead of an exception.
                RetCol = new Color();
            }
            return RetCol;
        }

        static public Brush GetBrushFromColor(Color Farbe)
        {
            return new SolidColorBrush (Farbe);
        }

        /// <summary>
        /// Converts #FFFFFF or any color string known to the ColorConverter into a color object.
        /// </summary>
        /// <param name="Color">String in the format #FFFFFF or any format known to the ColorConverter.
        /// </param>
        /// <returns>A color object or the default color.</returns>
        static public Color ConvertColorHtmlString(string Color)
        {
            try
            {
                // Only a '#' followed by exactly six characters takes this path, with alpha forced
                // to 255; for example "#FF8000" gives A=255, R=255, G=128, B=0. Names and other
                // forms, such as eight-digit ARGB, fall through to ColorConverter.
                if (Color.Substring(0,1) == "#" && Color.Length == 7)
                {
                    return System.Windows.Media.Color.FromArgb(255,
                        Byte.Parse(Color.Substring(1,2), System.Globalization.NumberStyles.HexNumber),
                        Byte.Parse(Color.Substring(3,2), System.Globalization.NumberStyles.HexNumber),
                        Byte.Parse(Color.Substring(5,2), System.Globalization.NumberStyles.HexNumber)
                        );
                }
                return (Color)ColorConverter.ConvertFromString(Color);
            }
            catch
            { }
            // An empty or null string, an unknown name or bad hex all end here with the all-zero
            // default Color, because the empty catch swallows the exception.
            return new Color();
        }

        static public Color GetReadableForegroundColor(Color _Color )
        {
            // The background counts as dark when R+G+B is below half this constant, 408, while the
            // sum can reach 765. For example (200,100,100) sums to 400 and gets White, and
            // (150,150,150) sums to 450 and gets Black. Alpha is not considered.
            const double MaxHelligkeit = 816.0d;

            if (MaxHelligkeit / 2.0d > (_Color.B + _Color.G + _Color.R))
            {
                return System.Windows.Media.Colors.White;
            }
            else
            {
                return System.Windows.Media.Colors.Black;
            }
        }

        public static class Butter
        {
            static public Color Light { get { return GetColorFromHex("fce94f"); } }
            static public Color Normal{ get { return GetColorFromHex("edd400"); } }
            static public Color Dark  { get { return GetColorFromHex("c4a000"); } }
        }

        public static class Orange
        {
            static public Color Light { get { return GetColorFromHex("fcaf3e"); } }
            static public Color Normal { get { return GetColorFromHex("f57900"); } }
            static public Color Dark  { get { return GetColorFromHex("ce5c00"); } }
        }
        
        public static class Chocolate
        {
            static public Color Light { get { return GetColorFromHex("e9b96e"); } }
            static public Color Normal { get { return GetColorFromHex("c17d11"); } }
            static public Color Dark  { get { return GetColorFromHex("8f5902"); } }
        }
        
        public static class Chameleon
        {
            static public Color Light { get { return GetColorFromHex("8ae234"); } }
            static public Color Normal { get { return GetColorFromHex("73d216"); } }
            static public Color Dark  { get { return GetColorFromHex("4e9a06"); } }
        }
        
        public static class SkyBlue
        {
            static public Color Light { get { return GetColorFromHex("729fcf"); } }
            static public Color Normal { get { return GetColorFromHex("3465a4"); } }
            static public Color Dark  { get { return GetColorFromHex("204a87"); } }
        }
        
        public static class Plum
        {
            static public Color Light { get { return GetColorFromHex("ad7fa8"); } }
            static public Color Normal { get { return GetColorFromHex("75507b"); } }
            static public Color Dark  { get { return GetColorFromHex("5c3566"); } }
        }
        
        public static class ScarletRed
        {
            static public Color Light { get { return GetColorFromHex("ef2929"); } }
            static public Color Normal { get { return GetColorFromHex("cc0000"); } }
            static public Color Dark  { get { return GetColorFromHex("a40000"); } }
        }
        
        public static class Aluminum
        {
            /// <summary>
            /// Six shades in place of the Light, Normal and Dark trio used by the other palettes.
            /// </summary>
            static public Color LightLight { get { return GetColorFromHex("eeeeec"); } }
            static public Color LightDark  { get { return GetColorFromHex("d3d7cf"); } }
            static public Color MediumLight { get { return GetColorFromHex("babdb6"); } }
            static public Color MediumDark  { get { return GetColorFromHex("888a85"); } }
            static public Color DarkLight { get { return GetColorFromHex("555753"); } }
            static public Color DarkDark  { get { return GetColorFromHex("2e3436"); } }

        }
    }
}
