/*
 * The icons that log rows show inline. The art is not part of this source, so each icon is a
 * blank placeholder. Every read returns a new Bitmap, because LogItem disposes the one it gets.
 */
using System.Drawing;

namespace App.Ui
{
    public static class ImageResources
    {
        private const int IconSize = 16;

        public static Bitmap Gold { get { return new Bitmap(IconSize, IconSize); } }
        public static Bitmap Elixir { get { return new Bitmap(IconSize, IconSize); } }
        public static Bitmap DE { get { return new Bitmap(IconSize, IconSize); } }
        public static Bitmap Gem { get { return new Bitmap(IconSize, IconSize); } }
        public static Bitmap Trophy { get { return new Bitmap(IconSize, IconSize); } }
        public static Bitmap red { get { return new Bitmap(IconSize, IconSize); } }
        public static Bitmap green { get { return new Bitmap(IconSize, IconSize); } }
        public static Bitmap blue { get { return new Bitmap(IconSize, IconSize); } }
        public static Bitmap hue { get { return new Bitmap(IconSize, IconSize); } }
        public static Bitmap sat { get { return new Bitmap(IconSize, IconSize); } }
        public static Bitmap lum { get { return new Bitmap(IconSize, IconSize); } }
        public static Bitmap Builder { get { return new Bitmap(IconSize, IconSize); } }
    }

    public static class BitmapHolder
    {
        /// <summary>
        /// The icon for a key that names none: null, so the row leaves that image slot empty.
        /// </summary>
        public static Bitmap Bitmap { get { return null; } }
    }
}
