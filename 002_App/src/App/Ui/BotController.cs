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
        /// Start as IntPtr.Zero until a handle is stored; the two State properties compare against
        /// that zero.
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

        public static BotController GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// The result comes from NativeHelper.Compare with IntPtr.Zero, so which way it reads
        /// depends on that helper.
        /// </summary>
        private bool WindowHandleState
        {
            get { return NativeHelper.Compare(windowHandle, IntPtr.Zero); }
        }

        private bool ProcessHandleState
        {
            get { return NativeHelper.Compare(processHandle, IntPtr.Zero); }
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
            Idle = 10, // 0x0000000A
            Starting = 117, // 0x00000075
            Running = 88, // 0x00000058
            Stopping = 90, // 0x0000005A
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
