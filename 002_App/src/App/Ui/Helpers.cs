/*
 * Holds crash-report data and a few report-related static fields in ReportHelper, and adds a
 * visual-tree search helper for WPF. GetChildOfType walks descendants depth-first and returns the
 * first one of the requested type.
 */
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using BrokenBot.Cultures;
using BrokenBot.Properties;

namespace App.Ui
{
    public static class ReportHelper
    {
        /// <summary>
        /// Three mutable string properties, all null until they are set.
        /// </summary>
        public sealed class CrashReport
        {
            private string _username;
            private string _bot_version;
            private string _error_dump;

            public string username { get { return _username; } set { _username = value; } }
            public string bot_version { get { return _bot_version; } set { _bot_version = value; } }
            public string error_dump { get { return _error_dump; } set { _error_dump = value; } }
        }

        public static string LastReport;
        /// <summary>
        /// The error counter and its limit both start from ResourceTable2 values read when
        /// ReportHelper's statics are initialized.
        /// </summary>
        private static int server_errors = ResourceTable2.ReadInt(17672);
        private static int MAX_SERVER_ERRORS = ResourceTable2.ReadInt(17676);
        private static object oc_server_lock_escape = new object();

        /// <summary>
        /// Copies the bitmap's pixels into a frozen BitmapSource, so the caller may dispose the
        /// bitmap as soon as this returns and the image can be used from any thread.
        /// </summary>
        public static BitmapSource LoadImage(System.Drawing.Bitmap bitmap)
        {
            System.Drawing.Imaging.BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                BitmapSource source = BitmapSource.Create(bitmap.Width, bitmap.Height, bitmap.HorizontalResolution, bitmap.VerticalResolution,
                    PixelFormats.Bgra32, null, data.Scan0, data.Stride * bitmap.Height, data.Stride);
                source.Freeze();
                return source;
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }
    }

    internal sealed class EmptyMarker
    {
    }

    public static class VisualTreeExtensions
    {
        /// <summary>
        /// Searches depth-first: for each child in index order it checks the child itself, then
        /// that child's whole subtree, before moving to the next sibling. It returns null for a
        /// null root or when nothing matches, and it never returns depObj itself, even when depObj
        /// is a T.
        /// </summary>
        public static T GetChildOfType<T>(this DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null) return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                // Each level of recursion goes one level deeper in the tree, so the stack depth
                // equals the depth of the visual tree.
                var result = (child as T) ?? GetChildOfType<T>(child);
                if (result != null) return result;
            }
            return null;
        }

    }   
}
