/*
 * Declares the abstract base for the window-automation controller: shared timing, screen-size and
 * state fields, plus abstract operations that find the target window and process, capture a screen
 * region, search for an image, click a rectangle and restart. Subclasses supply all of that
 * behaviour. The base constructor only sets four flags from the integer resource table and creates
 * the Pending holder, so these are in place before any subclass constructor body runs. The nested
 * DispatcherCallbacks wraps each ProgressTracker call in a try/catch that logs the failure under a
 * fixed culture and swallows it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;

namespace App.Ui
{
    public abstract class AutomationBase
    {
        public bool IsEnabled;
        protected bool IsActive;
        /// <summary>
        /// Stay zero here; BotController's constructor fills both from the resource table.
        /// </summary>
        protected int ScreenWidth;
        protected int ScreenHeight;
        private int windowLeft;
        private int windowTop;
        private int windowWidth;
        private int windowHeight;
        protected int Timeout;
        protected static int DefaultDelay;
        private static int retryCount;
        private static int retryDelay;
        private static int captureDelay;
        private static int clickDelay;
        private bool autoRestart;
        private bool initialized;
        protected static int MinDelay;
        protected static int MaxDelay;
        public bool ShowOverlay;
        private static int frameCount;
        public bool IsRecording;
        public bool IsPaused;
        public bool EnableLogging;
        /// <summary>
        /// Created once in the constructor, so it is non-null for every instance after base
        /// construction, and each instance has its own lock and list.
        /// </summary>
        public PendingOperations Pending;
        public bool IsBusy;
        protected bool ShouldStop;
        protected static bool IsDebug;
        public abstract int GetStatus();
        public abstract bool EnsureForeground(bool force = false);
        public abstract IntPtr GetWindowHandle(bool refresh = false);
        public abstract IntPtr GetProcessHandle(bool refresh = false);
        public abstract bool IsWindowVisible();
        public abstract bool IsGameLoaded();
        public abstract bool IsReady();
        public abstract void SetLogging(bool enabled = true);
        public abstract bool HasFocus();
        public abstract bool WaitForIdle(bool force = false);
        /// <summary>
        /// Win32 import that returns one device capability, chosen by index, for the device context
        /// hdc; SetLastError lets a caller read Marshal.GetLastWin32Error right after the call.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int GetDeviceCaps(IntPtr hdc, int index);
        /// <summary>
        /// By default it captures an 860 by 732 region starting at 0,0; callers pass their own
        /// rectangle to capture a smaller part.
        /// </summary>
        public abstract Bitmap CaptureScreen(int x = 0, int y = 0, int width = 860, int height = 732);
        /// <summary>
        /// C# takes optional-parameter defaults from the static type named at the call site, so a
        /// caller holding an AutomationBase gets these defaults even if an override declares
        /// different ones.
        /// </summary>
        public abstract bool FindImage(
          int x,
          int y,
          int count = 1,
          int tolerance = 20,
          int delay = 2,
          bool exact = false,
          int retries = 5);
        /// <summary>
        /// The rectangle is given by its four edges rather than by width and height, the same
        /// layout as the Rect struct.
        /// </summary>
        public abstract bool ClickRegion(int left, int top, int right, int bottom, int delay = 500);
        public abstract bool Restart(bool wait = true);
        public abstract bool IsCalibrated();
        protected abstract void ProcessImage(Image image);
        private enum ScanResult
        {
            Idle = 10,
            Running = 117,
            Paused = 88,
            Stopped = 90,
        }
        /// <summary>
        /// Bundles a private lock object, a list of DispatcherOperation objects and a sequence
        /// counter with a public Priority and Handle; the lock is readonly, so the same object
        /// guards the list for the holder's whole life.
        /// </summary>
        public sealed class PendingOperations
        {
            private readonly object syncRoot = new object();
            private List<DispatcherOperation> operations = new List<DispatcherOperation>();
            private long sequence;
            public int Priority;
            public IntPtr Handle;

            [Serializable]
            internal sealed class DispatcherCallbacks
            {
                /// <summary>
                /// One shared instance whose methods take the shapes of the static delegate fields
                /// beside it: Action for the four environment methods and
                /// Func&lt;DispatcherOperation, bool&gt; for IsOperationCompleted.
                /// </summary>
                public static readonly DispatcherCallbacks Instance = new DispatcherCallbacks();
                public static Action OnStart;
                public static Action OnStop;
                public static Func<DispatcherOperation, bool> IsFinished;
                public static Action OnPause;
                public static Action OnResume;

                /// <summary>
                /// Starts ProgressTracker with two flags read from the resource table; any
                /// exception is logged under message 46552 and not rethrown, so the caller cannot
                /// tell whether the start succeeded.
                /// </summary>
                internal void InitializeEnvironment()
                {
                    try
                    {
                        ProgressTracker.Start(ResourceTable2.ReadInt(23820) != 0, ResourceTable2.ReadInt(23824) != 0);
                    }
                    catch (Exception ex)
                    {
                        LogFailure(46552, ex);
                    }
                }

                /// <summary>
                /// Same pattern as InitializeEnvironment: a failure in Release is logged under its
                /// own message id and swallowed.
                /// </summary>
                internal void ReleaseResources()
                {
                    try
                    {
                        ProgressTracker.Release();
                    }
                    catch (Exception ex)
                    {
                        LogFailure(46623, ex);
                    }
                }

                /// <summary>
                /// Casts Status to int and compares it with resource-table values; when it differs
                /// from the first value, the result is whether the 1-or-0 outcome of matching a
                /// second value equals a third; when it matches the first, the fourth value decides
                /// alone and no other comparison runs.
                /// </summary>
                internal bool IsOperationCompleted(DispatcherOperation operation)
                {
                    if ((int) operation.Status != ResourceTable2.ReadInt(23828))
                        return ((int) operation.Status == ResourceTable2.ReadInt(23832) ? 1 : 0) == ResourceTable2.ReadInt(23836);
                    return ResourceTable2.ReadInt(23840) != 0;
                }

                /// <summary>
                /// Logs and swallows any exception from Cleanup, as the other environment methods
                /// do.
                /// </summary>
                internal void CleanupEnvironment()
                {
                    try
                    {
                        ProgressTracker.Cleanup();
                    }
                    catch (Exception ex)
                    {
                        LogFailure(46714, ex);
                    }
                }

                /// <summary>
                /// Logs and swallows any exception from Reset, as the other environment methods do.
                /// </summary>
                internal void ResetEnvironment()
                {
                    try
                    {
                        ProgressTracker.Reset();
                    }
                    catch (Exception ex)
                    {
                        LogFailure(46787, ex);
                    }
                }

                /// <summary>
                /// Both cultures are per-thread, so it saves them, switches to the culture named by
                /// the string table entry so the message and exception text are formatted the same
                /// way every time, and then restores them for later code on this thread.
                /// </summary>
                private static void LogFailure(int messageId, Exception ex)
                {
                    CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                    CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(StringTable2.ReadString(32));
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(StringTable2.ReadString(32));
                    Logger.GetInstance().LogError(StringTable2.ReadString(messageId), ex.ToString());
                    Thread.CurrentThread.CurrentCulture = culture;
                    Thread.CurrentThread.CurrentUICulture = uiCulture;
                }
            }
        }

        [Serializable]
        private sealed class ShutdownHooks
        {
            public static readonly ShutdownHooks Instance = new ShutdownHooks();
            public static Action OnExit;

            internal void OnShutdown()
            {
            }
        }

        /// <summary>
        /// Sets autoRestart, ShowOverlay, EnableLogging and ShouldStop from four resource-table
        /// entries and creates Pending.
        /// </summary>
        protected AutomationBase()
        {
            autoRestart = ResourceTable2.ReadInt(23648) != 0;
            ShowOverlay = ResourceTable2.ReadInt(23652) != 0;
            EnableLogging = ResourceTable2.ReadInt(23656) != 0;
            Pending = new PendingOperations();
            ShouldStop = ResourceTable2.ReadInt(23660) != 0;
        }
    }
}
