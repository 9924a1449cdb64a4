/*
 * Implements the concrete automation controller as one process-wide instance, built in the static
 * constructor and returned by GetInstance. It holds the target window and process handles, paths
 * and names for the program it drives, a child Process with buffered output and a log writer, and
 * a WPF window, grid and text box for showing that output. The instance constructor fills
 * ScreenWidth and ScreenHeight after the base constructor has set its flags. The nested
 * WindowMatchers holds predicates that decide whether a Process's main window title belongs to the
 * entry currently selected in BotStore.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace App.Ui
{
    public sealed class BotController : AutomationBase
    {
        private static int restartCount;
        private readonly object syncRoot = new object();
        private static bool isInitialized;
        private static DateTime startTime;
        /// <summary>
        /// Assigned once in the static constructor, which the runtime finishes before any static
        /// member is used, so GetInstance returns the same object for the whole AppDomain.
        /// </summary>
        private static readonly BotController instance;
        /// <summary>
        /// Start as IntPtr.Zero until a handle is stored; HasWindowHandle and HasProcessHandle
        /// compare against that zero.
        /// </summary>
        private IntPtr windowHandle = IntPtr.Zero;
        private IntPtr processHandle = IntPtr.Zero;
        private string installPath;
        private string executableName;
        private string windowTitle;
        private string windowClass;
        private string programPath;
        private string programArguments;
        private string dataPath;
        private string configPath;
        private bool isStarted;
        private bool isAttached;
        private string lastError;
        private Process process;
        private StringBuilder output = new StringBuilder();
        private StreamWriter logWriter;
        private ProcessOutputReader.OutputReader outputReader;
        private bool isReading;
        private string lastOutput = "";
        private int exitCode;
        private Window outputWindow;
        private Grid outputGrid;
        private TextBox outputBox;
        private bool isOutputShown;
        private static bool isShuttingDown;
        /// <summary>
        /// The image that FindImage looks for, kept by ProcessImage.
        /// </summary>
        private System.Drawing.Bitmap searchImage;

        /// <summary>
        /// Runs after AutomationBase's constructor, so the flags and Pending already exist when the
        /// screen size is read.
        /// </summary>
        public BotController()
        {
            ScreenWidth = ResourceTable2.ReadInt(27020);
            ScreenHeight = ResourceTable2.ReadInt(27024);
        }

        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int GetDeviceCaps(IntPtr hdc, int index);

        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "IsWindowVisible", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        /// <summary>
        /// Turns a point in the window's client area into screen coordinates, in place.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ClientToScreen", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool ClientToScreen(IntPtr hWnd, ref BrokenBot.define.POINT point);

        [DllImport("user32.dll", EntryPoint = "GetClientRect", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool GetClientRect(IntPtr hWnd, out BrokenBot.define.Rect rect);

        [DllImport("user32.dll", EntryPoint = "PostMessageW", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool PostMessage(IntPtr hWnd, int message, IntPtr wParam, IntPtr lParam);

        public static BotController GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// True once a handle is stored.
        /// </summary>
        private bool HasWindowHandle
        {
            get { return windowHandle != IntPtr.Zero; }
        }

        private bool HasProcessHandle
        {
            get { return processHandle != IntPtr.Zero; }
        }

        /// <summary>
        /// Returns the first running process whose main window title a matcher accepts, trying
        /// the matchers in order; a process that exits meanwhile is passed over.
        /// </summary>
        private static Process FindProcess(params Func<Process, bool>[] matchers)
        {
            Process[] processes = Process.GetProcesses();
            foreach (Func<Process, bool> matcher in matchers)
                foreach (Process candidate in processes)
                {
                    try
                    {
                        if (matcher(candidate))
                            return candidate;
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
            return null;
        }

        /// <summary>
        /// Looks the target window up again when refresh is set or no handle is stored, and keeps
        /// its process.
        /// </summary>
        public override IntPtr GetWindowHandle(bool refresh = false)
        {
            if (refresh || !HasWindowHandle)
            {
                process = FindProcess(WindowMatchers.Instance.MatchWindowTitle, WindowMatchers.Instance.MatchTrimmedTitle,
                    WindowMatchers.Instance.MatchTrimmedReplacedTitle);
                windowHandle = process == null ? IntPtr.Zero : process.MainWindowHandle;
                isAttached = HasWindowHandle;
            }
            return windowHandle;
        }

        public override IntPtr GetProcessHandle(bool refresh = false)
        {
            if (refresh || !HasProcessHandle)
            {
                GetWindowHandle(refresh);
                processHandle = process == null ? IntPtr.Zero : process.Handle;
            }
            return processHandle;
        }

        /// <summary>
        /// Stopping once asked to stop, Running while attached to the target window, Starting
        /// after a restart until then, and Idle before any of these.
        /// </summary>
        public override int GetStatus()
        {
            if (ShouldStop)
                return (int) RunState.Stopping;
            if (isAttached)
                return (int) RunState.Running;
            return (int) (isStarted ? RunState.Starting : RunState.Idle);
        }

        /// <summary>
        /// Brings the target window to the front; unless force is set, a window that already has
        /// the focus is left as it is.
        /// </summary>
        public override bool EnsureForeground(bool force = false)
        {
            if (!force && HasFocus())
                return true;
            IntPtr handle = GetWindowHandle();
            return handle != IntPtr.Zero && SetForegroundWindow(handle);
        }

        public override bool HasFocus()
        {
            return HasWindowHandle && GetForegroundWindow() == windowHandle;
        }

        public override bool IsWindowVisible()
        {
            IntPtr handle = GetWindowHandle();
            return handle != IntPtr.Zero && IsWindowVisible(handle);
        }

        /// <summary>
        /// True while the target window exists and its program responds.
        /// </summary>
        public override bool IsGameLoaded()
        {
            return GetWindowHandle() != IntPtr.Zero && !process.HasExited && process.Responding;
        }

        public override bool IsReady()
        {
            return !IsBusy && IsGameLoaded() && IsCalibrated();
        }

        public override void SetLogging(bool enabled = true)
        {
            EnableLogging = enabled;
        }

        /// <summary>
        /// Waits up to Timeout milliseconds for the target program to be idle; force looks its
        /// window up again first.
        /// </summary>
        public override bool WaitForIdle(bool force = false)
        {
            GetWindowHandle(force);
            return process != null && !process.HasExited && process.WaitForInputIdle(Timeout);
        }

        /// <summary>
        /// Copies a region of the target window's client area from the screen; null when there is
        /// no target window.
        /// </summary>
        public override System.Drawing.Bitmap CaptureScreen(int x = 0, int y = 0, int width = 860, int height = 732)
        {
            IntPtr handle = GetWindowHandle();
            if (handle == IntPtr.Zero)
                return null;
            BrokenBot.define.POINT origin = new BrokenBot.define.POINT(x, y);
            ClientToScreen(handle, ref origin);
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height);
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                graphics.CopyFromScreen(origin.X, origin.Y, 0, 0, bitmap.Size);
            return bitmap;
        }

        /// <summary>
        /// Keeps a copy of the image that FindImage looks for.
        /// </summary>
        protected override void ProcessImage(System.Drawing.Image image)
        {
            if (searchImage != null)
                searchImage.Dispose();
            searchImage = image == null ? null : new System.Drawing.Bitmap(image);
        }

        /// <summary>
        /// Captures the window at (x, y) in the kept image's size up to retries times, delay
        /// milliseconds apart, and is true once count captures match it: each colour channel of
        /// each pixel within tolerance, or equal when exact.
        /// </summary>
        public override bool FindImage(int x, int y, int count = 1, int tolerance = 20, int delay = 2, bool exact = false, int retries = 5)
        {
            if (searchImage == null)
                return false;
            int matches = 0;
            for (int attempt = 0; attempt < retries && matches < count; attempt++)
            {
                if (attempt > 0)
                    Thread.Sleep(delay);
                using (System.Drawing.Bitmap capture = CaptureScreen(x, y, searchImage.Width, searchImage.Height))
                {
                    if (capture != null && MatchesSearchImage(capture, exact ? 0 : tolerance))
                        matches++;
                }
            }
            return matches >= count;
        }

        private bool MatchesSearchImage(System.Drawing.Bitmap capture, int tolerance)
        {
            for (int y = 0; y < searchImage.Height; y++)
                for (int x = 0; x < searchImage.Width; x++)
                {
                    System.Drawing.Color wanted = searchImage.GetPixel(x, y);
                    System.Drawing.Color seen = capture.GetPixel(x, y);
                    if (Math.Abs(wanted.R - seen.R) > tolerance || Math.Abs(wanted.G - seen.G) > tolerance
                        || Math.Abs(wanted.B - seen.B) > tolerance)
                        return false;
                }
            return true;
        }

        /// <summary>
        /// Posts a left click at the centre of the rectangle, in client coordinates, to the target
        /// window, then waits delay milliseconds.
        /// </summary>
        public override bool ClickRegion(int left, int top, int right, int bottom, int delay = 500)
        {
            const int WM_LBUTTONDOWN = 0x0201;
            const int WM_LBUTTONUP = 0x0202;
            const int MK_LBUTTON = 0x0001;
            IntPtr handle = GetWindowHandle();
            if (handle == IntPtr.Zero)
                return false;
            IntPtr centre = (IntPtr) ((((top + bottom) / 2) << 16) | (((left + right) / 2) & 0xFFFF));
            bool clicked = PostMessage(handle, WM_LBUTTONDOWN, (IntPtr) MK_LBUTTON, centre)
                && PostMessage(handle, WM_LBUTTONUP, IntPtr.Zero, centre);
            Thread.Sleep(delay);
            return clicked;
        }

        /// <summary>
        /// Ends the target program and starts it again from the same file; with wait, it waits
        /// until the new one is idle and looks its window up. A failure is kept in lastError.
        /// </summary>
        public override bool Restart(bool wait = true)
        {
            GetWindowHandle(true);
            if (process == null)
                return false;
            try
            {
                programPath = process.MainModule.FileName;
                process.Kill();
                process.WaitForExit();
                process = Process.Start(programPath);
                restartCount++;
                isStarted = true;
                windowHandle = processHandle = IntPtr.Zero;
                isAttached = false;
                if (wait)
                {
                    process.WaitForInputIdle();
                    GetWindowHandle(true);
                }
                return true;
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// True when the target window's client area has the screen size the controller works
        /// with.
        /// </summary>
        public override bool IsCalibrated()
        {
            BrokenBot.define.Rect client;
            IntPtr handle = GetWindowHandle();
            return handle != IntPtr.Zero && GetClientRect(handle, out client)
                && client.Right - client.Left == ScreenWidth && client.Bottom - client.Top == ScreenHeight;
        }

        /// <summary>
        /// Each predicate reads BotStore.CurrentEntry.name only when the title prefix matches, so a
        /// current entry must be set before a matching title is tested or the name lookup fails.
        /// </summary>
        [Serializable]
        private sealed class WindowMatchers
        {
            public static readonly WindowMatchers Instance = new WindowMatchers();
            public static Func<Process, bool> MatchStartsWith;
            public static Func<Process, bool> MatchTrimmedStartsWith;
            public static Func<Process, bool> MatchReplacedTitle;
            public static Func<Process, bool> MatchTrimmedExact;
            public static Func<Process, bool> MatchTrimmedReplaced;
            public static Func<Process, bool> MatchNormalized;
            public static Func<Process, bool> MatchFallback;
            public static Func<Process, bool> MatchAlternate;
            public static Func<Process, bool> MatchFinal;


            /// <summary>
            /// Tests the raw title: it must start with the prefix string and end with the current
            /// entry's name. A title without the prefix gets the resource-table fallback, so
            /// changing that value changes how unrelated windows are treated.
            /// </summary>
            internal bool MatchWindowTitle(Process process)
            {
                if (process.MainWindowTitle.StartsWith(StringTable2.ReadString(52040)))
                    return process.MainWindowTitle.EndsWith(BotStore.CurrentEntry.name);
                return ResourceTable2.ReadInt(27036) != 0;
            }

            /// <summary>
            /// The same test on the trimmed title with a different prefix, so leading or trailing
            /// spaces in a window title do not stop a match.
            /// </summary>
            internal bool MatchTrimmedTitle(Process process)
            {
                if (process.MainWindowTitle.Trim().StartsWith(StringTable2.ReadString(10194)))
                    return process.MainWindowTitle.Trim().EndsWith(BotStore.CurrentEntry.name);
                return ResourceTable2.ReadInt(27040) != 0;
            }

            /// <summary>
            /// Before the suffix check, every occurrence of one string in the entry name is
            /// replaced with another, so a title showing the name in that replaced form still
            /// matches.
            /// </summary>
            internal bool MatchTrimmedReplacedTitle(Process process)
            {
                if (process.MainWindowTitle.Trim().StartsWith(StringTable2.ReadString(10194)))
                    return process.MainWindowTitle.Trim()
                        .EndsWith(BotStore.CurrentEntry.name.Replace(StringTable2.ReadString(37045), StringTable2.ReadString(30033)));
                return ResourceTable2.ReadInt(27044) != 0;
            }

            /// <summary>
            /// The same check as MatchTrimmedTitle; only the resource-table fallback entry differs.
            /// </summary>
            internal bool MatchTrimmedEndingTitle(Process process)
            {
                if (process.MainWindowTitle.Trim().StartsWith(StringTable2.ReadString(10194)))
                    return process.MainWindowTitle.Trim().EndsWith(BotStore.CurrentEntry.name);
                return ResourceTable2.ReadInt(27048) != 0;
            }

            /// <summary>
            /// The same check as MatchTrimmedReplacedTitle, with its own fallback entry.
            /// </summary>
            internal bool MatchTrimmedEndingReplaced(Process process)
            {
                if (process.MainWindowTitle.Trim().StartsWith(StringTable2.ReadString(10194)))
                    return process.MainWindowTitle.Trim()
                        .EndsWith(BotStore.CurrentEntry.name.Replace(StringTable2.ReadString(37045), StringTable2.ReadString(30033)));
                return ResourceTable2.ReadInt(27052) != 0;
            }

            /// <summary>
            /// The same check as MatchTrimmedTitle, with its own fallback entry.
            /// </summary>
            internal bool MatchTrimmedEndingExact(Process process)
            {
                if (process.MainWindowTitle.Trim().StartsWith(StringTable2.ReadString(10194)))
                    return process.MainWindowTitle.Trim().EndsWith(BotStore.CurrentEntry.name);
                return ResourceTable2.ReadInt(27056) != 0;
            }

            /// <summary>
            /// The same check as MatchTrimmedReplacedTitle, with its own fallback entry.
            /// </summary>
            internal bool MatchTrimmedEndingNormalized(Process process)
            {
                if (process.MainWindowTitle.Trim().StartsWith(StringTable2.ReadString(10194)))
                    return process.MainWindowTitle.Trim()
                        .EndsWith(BotStore.CurrentEntry.name.Replace(StringTable2.ReadString(37045), StringTable2.ReadString(30033)));
                return ResourceTable2.ReadInt(27060) != 0;
            }

            /// <summary>
            /// The same check as MatchTrimmedTitle, with its own fallback entry.
            /// </summary>
            internal bool MatchTrimmedEndingPlain(Process process)
            {
                if (process.MainWindowTitle.Trim().StartsWith(StringTable2.ReadString(10194)))
                    return process.MainWindowTitle.Trim().EndsWith(BotStore.CurrentEntry.name);
                return ResourceTable2.ReadInt(27064) != 0;
            }

            /// <summary>
            /// The same check as MatchTrimmedReplacedTitle, with its own fallback entry.
            /// </summary>
            internal bool MatchTrimmedEndingFallback(Process process)
            {
                if (process.MainWindowTitle.Trim().StartsWith(StringTable2.ReadString(10194)))
                    return process.MainWindowTitle.Trim()
                        .EndsWith(BotStore.CurrentEntry.name.Replace(StringTable2.ReadString(37045), StringTable2.ReadString(30033)));
                return ResourceTable2.ReadInt(27068) != 0;
            }
        }

        private enum RunState
        {
            Idle = 10,
            Starting = 117,
            Running = 88,
            Stopping = 90,
        }

        /// <summary>
        /// The order matters: restartCount, isInitialized and startTime are set before the instance
        /// is built, so its constructor chain can read them. startTime records when this type is
        /// first used, not when the process started.
        /// </summary>
        static BotController()
        {
            restartCount = ResourceTable2.ReadInt(27028);
            isInitialized = ResourceTable2.ReadInt(27032) != 0;
            startTime = DateTime.Now;
            instance = new BotController();
        }
    }
}
