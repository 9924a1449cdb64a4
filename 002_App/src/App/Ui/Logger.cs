/*
 * Builds the in-memory model for the log display and sets up the log file on disk. A single Logger
 * is created eagerly through a static field and handed out by GetInstance. Its private constructor
 * fills the level names and two lookup tables from ResourceTable2, then resolves a data folder,
 * makes sure it has a Logs subfolder, names a timestamped log file and opens it. LogEntry is the
 * raw record, and LogItem turns one into a display row: an icon chosen by tag and level, a short
 * time, and text pieces interleaved with inline icons cut out at marker pairs. Failures in either
 * constructor are caught and shown in a message box rather than thrown.
 */
namespace App.Ui {
    using System;
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using BrokenBot.Cultures;
    using BrokenBot.Properties;
    
    public sealed partial class Logger
    {
        
        #region Logging data structs
        
        /// <summary>
        /// Ordered from most to least severe. The numeric value is also the column index into
        /// logtagImages and loglevelnames, so adding or reordering members changes which icon and
        /// name a level gets.
        /// </summary>
        public enum LogLevel : uint
        {
            Error = 0,
            Warning = 1,
            Info = 2,
            Verbose = 3,
            Debug = 4,
            Other = 5
        }

        /// <summary>
        /// The member count is the bound LogItem uses to decide whether a tag string was found in
        /// logtagstrings. The order must match that array, because the index found there becomes
        /// the row into logtagImages.
        /// </summary>
        public enum Logtags : uint
        {
            General = 0,
            Bot = 1,
            BlueStacks = 2,
            Localization = 3,
            Bitmap = 4,
            Village = 5,
            BrokenBotDll = 6,
            Search = 7,
            Attack = 8,
            Resources = 9,
            Settings = 10,
            Clan = 11,
            Chat = 12,
            Army = 13,
            Spells = 14,
            Upgrade = 15
        }

        /// <summary>
        /// Plain mutable record of one log call. It carries the tag as a display string rather than
        /// a Logtags value, and LogItem's constructor reads all four properties.
        /// </summary>
        public sealed class LogEntry
        {
            private LogLevel loglevel;
            private string logtag;
            private string logmessage;
            private DateTime logtime;

            public LogEntry()
            {
            }

            public LogLevel Loglevel { get { return loglevel; } set { loglevel = value; } }
            public string Logtag { get { return logtag; } set { logtag = value; } }
            public string Logmessage { get { return logmessage; } set { logmessage = value; } }
            public DateTime Logtime { get { return logtime; } set { logtime = value; } }
        }

        /// <summary>
        /// Display row with fixed slots instead of lists. Message1..Message11 hold text pieces and
        /// Image1..Image10 hold icons, and image N follows message N, so a row reads as text, icon,
        /// text, icon and so on.
        /// </summary>
        public sealed class LogItem
        {
            private LogLevel loglevel;
            private BitmapSource logimg;
            private string logtime;
            private string message1;
            private string message2;
            private string message3;
            private string message4;
            private string message5;
            private string message6;
            private string message7;
            private string message8;
            private string message9;
            private string message10;
            private string message11;
            private BitmapSource image1;
            private BitmapSource image2;
            private BitmapSource image3;
            private BitmapSource image4;
            private BitmapSource image5;
            private BitmapSource image6;
            private BitmapSource image7;
            private BitmapSource image8;
            private BitmapSource image9;
            private BitmapSource image10;

            /// <summary>
            /// Shallow copy: the new row shares the strings and BitmapSource references with other
            /// and does not clone them.
            /// </summary>
            public LogItem(LogItem other)
            {
                Loglevel = other.Loglevel;
                Logtime = other.Logtime;
                Logimg = other.Logimg;
                Message1 = other.Message1;
                Message2 = other.Message2;
                Message3 = other.Message3;
                Message4 = other.Message4;
                Message5 = other.Message5;
                Message6 = other.Message6;
                Message7 = other.Message7;
                Message8 = other.Message8;
                Message9 = other.Message9;
                Message10 = other.Message10;
                Message11 = other.Message11;
                Image1 = other.Image1;
                Image2 = other.Image2;
                Image3 = other.Image3;
                Image4 = other.Image4;
                Image5 = other.Image5;
                Image6 = other.Image6;
                Image7 = other.Image7;
                Image8 = other.Image8;
                Image9 = other.Image9;
                Image10 = other.Image10;
            }

            /// <summary>
            /// Parses entry into this row. Any exception, including one from a null entry, tag or
            /// message, is caught and reported by the block below, and the row stays partly filled.
            /// </summary>
            public LogItem(LogEntry entry)
            {
                try
                {
                    Loglevel = entry.Loglevel;
                    Logtime = entry.Logtime.ToShortTimeString();
                    // TakeWhile counts the tags that come before the first match. The result is
                    // the position of entry.Logtag in logtagstrings, or 16, the array length, when
                    // nothing matches. For example, a tag equal to the third string gives 2; if
                    // two strings are equal, the first one wins.
                    int tagIndex = logtagstrings.TakeWhile(tag => tag != entry.Logtag).Count();
                    // An unmatched tag falls back to a row index read from ResourceTable2, so it
                    // still gets an icon for its level.
                    if (tagIndex < Enum.GetNames(typeof(Logtags)).Length)
                        Logimg = logtagImages[tagIndex, (int)Loglevel];
                    else
                        Logimg = logtagImages[ResourceTable2.ReadInt(17380), (int)Loglevel];

                    // These markers wrap an icon key inside the message: text, open marker, key,
                    // close marker, more text.
                    string openMarker = StringTable2.ReadString(41635);
                    string closeMarker = StringTable2.ReadString(41646);
                    string message = entry.Logmessage;
                    int part = 0;
                    // Each pass consumes one marker pair from the front of message. The loop also
                    // stops at a count read from ResourceTable2, and whatever text is left becomes
                    // the final piece.
                    while (message.IndexOf(openMarker) >= 0 && part < ResourceTable2.ReadInt(17520))
                    {
                        int start = message.IndexOf(openMarker);
                        // Text before a marker is stored only when it is non-empty and only for
                        // the first ten pieces. A marker at position 0 leaves that message slot
                        // null but still advances part, so its icon goes into the same-numbered
                        // image slot.
                        if (start > 0 && part < 10)
                            SetMessage(part, message.Substring(0, start));

                        // The key is the text between the first open marker and the first close
                        // marker. The offset and length adjustments come from ResourceTable2 and
                        // must match the marker lengths; if they don't, the key gains or loses
                        // characters and no branch below matches.
                        string key = message.Substring(start + ResourceTable2.ReadInt(17432),
                            message.IndexOf(closeMarker) - start - ResourceTable2.ReadInt(17436));
                        // Starts from BitmapHolder.Bitmap as the default when no key matches. The
                        // chain compares key exactly and case-sensitively, the first match wins,
                        // and two different keys both map to Gold.
                        Bitmap icon = BitmapHolder.Bitmap;
                        if (key == StringTable2.ReadString(41659))
                            icon = ImageResources.Gold;
                        else if (key == StringTable2.ReadString(41668))
                            icon = ImageResources.Elixir;
                        else if (key == StringTable2.ReadString(41677))
                            icon = ImageResources.DE;
                        else if (key == StringTable2.ReadString(41682))
                            icon = ImageResources.Gem;
                        else if (key == StringTable2.ReadString(41689))
                            icon = ImageResources.Trophy;
                        else if (key == StringTable2.ReadString(41702))
                            icon = ImageResources.Gold;
                        else if (key == StringTable2.ReadString(23454))
                            icon = ImageResources.red;
                        else if (key == StringTable2.ReadString(23364))
                            icon = ImageResources.green;
                        else if (key == StringTable2.ReadString(23135))
                            icon = ImageResources.blue;
                        else if (key == StringTable2.ReadString(23375))
                            icon = ImageResources.hue;
                        else if (key == StringTable2.ReadString(23487))
                            icon = ImageResources.sat;
                        else if (key == StringTable2.ReadString(23399))
                            icon = ImageResources.lum;
                        else if (key == StringTable2.ReadString(41709))
                            icon = ImageResources.Builder;

                        // A null icon leaves the image slot empty. LoadImage runs before Dispose,
                        // so the converted BitmapSource has to be complete by the time LoadImage
                        // returns.
                        if (icon != null)
                        {
                            SetImage(part, ReportHelper.LoadImage(icon));
                            icon.Dispose();
                        }
                        // Drops everything up to and past the first close marker, skipping a width
                        // read from ResourceTable2, so the next pass starts on the text that
                        // follows.
                        message = message.Substring(message.IndexOf(closeMarker) + ResourceTable2.ReadInt(17508));
                        part += 1;
                    }
                    // If nothing is left after the last marker, no trailing text slot is written.
                    if (message.Length <= 0)
                        return;
                    // part is one past the last marker handled here. SetMessage ignores values
                    // above 10, so in that case this text is dropped.
                    SetMessage(part, message);
                }
                catch (Exception ex)
                {
                    // Formats the error text under en-US and then restores both thread cultures,
                    // so the caller's culture is unchanged after the catch.
                    var culture = Thread.CurrentThread.CurrentCulture;
                    var uiCulture = Thread.CurrentThread.CurrentUICulture;
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                    string msg = string.Format(
                        @"Critical network error occurred while attempting to update bot. Error Detail:{0}",
                        ex.ToString());
                    Thread.CurrentThread.CurrentCulture = culture;
                    Thread.CurrentThread.CurrentUICulture = uiCulture;
                    if (!String.IsNullOrEmpty(msg))
                        MessageBox.Show(msg, "Bot Error");
                }
            }

            /// <summary>
            /// Maps a zero-based piece index to Message1..Message11. Any index outside 0..10
            /// matches no case and is ignored without error.
            /// </summary>
            private void SetMessage(int part, string text)
            {
                switch (part)
                {
                    case 0: Message1 = text; break;
                    case 1: Message2 = text; break;
                    case 2: Message3 = text; break;
                    case 3: Message4 = text; break;
                    case 4: Message5 = text; break;
                    case 5: Message6 = text; break;
                    case 6: Message7 = text; break;
                    case 7: Message8 = text; break;
                    case 8: Message9 = text; break;
                    case 9: Message10 = text; break;
                    case 10: Message11 = text; break;
                }
            }

            /// <summary>
            /// Same mapping for icons, but it covers only 0..9, so an eleventh icon is discarded.
            /// </summary>
            private void SetImage(int part, BitmapSource image)
            {
                switch (part)
                {
                    case 0: Image1 = image; break;
                    case 1: Image2 = image; break;
                    case 2: Image3 = image; break;
                    case 3: Image4 = image; break;
                    case 4: Image5 = image; break;
                    case 5: Image6 = image; break;
                    case 6: Image7 = image; break;
                    case 7: Image8 = image; break;
                    case 8: Image9 = image; break;
                    case 9: Image10 = image; break;
                }
            }

            public LogLevel Loglevel { get { return loglevel; } set { loglevel = value; } }
            public BitmapSource Logimg { get { return logimg; } set { logimg = value; } }
            public string Logtime { get { return logtime; } set { logtime = value; } }
            public string Message1 { get { return message1; } set { message1 = value; } }
            public string Message2 { get { return message2; } set { message2 = value; } }
            public string Message3 { get { return message3; } set { message3 = value; } }
            public string Message4 { get { return message4; } set { message4 = value; } }
            public string Message5 { get { return message5; } set { message5 = value; } }
            public string Message6 { get { return message6; } set { message6 = value; } }
            public string Message7 { get { return message7; } set { message7 = value; } }
            public string Message8 { get { return message8; } set { message8 = value; } }
            public string Message9 { get { return message9; } set { message9 = value; } }
            public string Message10 { get { return message10; } set { message10 = value; } }
            public string Message11 { get { return message11; } set { message11 = value; } }
            public BitmapSource Image1 { get { return image1; } set { image1 = value; } }
            public BitmapSource Image2 { get { return image2; } set { image2 = value; } }
            public BitmapSource Image3 { get { return image3; } set { image3 = value; } }
            public BitmapSource Image4 { get { return image4; } set { image4 = value; } }
            public BitmapSource Image5 { get { return image5; } set { image5 = value; } }
            public BitmapSource Image6 { get { return image6; } set { image6 = value; } }
            public BitmapSource Image7 { get { return image7; } set { image7 = value; } }
            public BitmapSource Image8 { get { return image8; } set { image8 = value; } }
            public BitmapSource Image9 { get { return image9; } set { image9 = value; } }
            public BitmapSource Image10 { get { return image10; } set { image10 = value; } }
        }

        /// <summary>
        /// Pairs a text with a numeric timestamp.
        /// </summary>
        private struct TimedText { public string Text; public long Timestamp; }
        
        #endregion

        #region Singleton instance
        /// <summary>
        /// Created by the static initializer, so the constructor, including the folder and file
        /// setup, has run by the time GetInstance returns. GetInstance always returns this one
        /// object.
        /// </summary>
        private static readonly Logger instance = new Logger();
        public static Logger GetInstance()
        {
            return Logger.instance;
        }
        #endregion

        #region Private member variables
        private static object oc_logger = new object();
        private readonly string[] loglevelnames;

        public string LogDirectory;

        private static int last_debug_image, entries_displayed;

        /// <summary>
        /// Two-dimensional table of levels, sized and filled cell by cell in the constructor. Any
        /// cell that isn't set keeps LogLevel.Error, the enum's zero value.
        /// </summary>
        private readonly LogLevel[,] _logtagColor;

        /// <summary>
        /// Integer table sized in the constructor and filled by one bulk read from ResourceTable2.
        /// </summary>
        private readonly int[,] _logtagColorImage;

        /// <summary>
        /// Display names for each tag, in Logtags order. LogItem matches entry.Logtag against these
        /// by exact string comparison. Static initializers run in textual order, so the singleton
        /// above is constructed before this array is assigned, and the constructor must not use it.
        /// </summary>
        private static readonly string[] logtagstrings = new[]
                                                             {
                                                                 Resources.Logger_General,
                                                                 StringTable2.ReadString(123),
                                                                 StringTable2.ReadString(41587),
                                                                 Resources.Logger_Localization,
                                                                 Resources.Logger_Bitmap,
                                                                 Resources.Logger_Village,
                                                                 StringTable2.ReadString(41608),
                                                                 Resources.Logger_Search,
                                                                 Resources.Logger_Attack,
                                                                 Resources.Logger_Resources,
                                                                 Resources.Logger_Settings,
                                                                 Resources.Logger_Clan,
                                                                 Resources.Logger_Chat,
                                                                 Resources.Logger_Army,
                                                                 Resources.Logger_Spells,
                                                                 Resources.Logger_Upgrade
                                                             };
        /// <summary>
        /// Icon grid that LogItem indexes as [tag row, (int)LogLevel].
        /// </summary>
        private static BitmapSource[,] logtagImages = CreateBlankIcons();

        private bool firstRun;
        public bool IsActive;

        /// <summary>
        /// Three separate collections. Only logList is handed out, through GetLogItems.
        /// </summary>
        private ObservableCollection<LogEntry> logListFiltered = new ObservableCollection<LogEntry>();
        private ObservableCollection<LogItem> logListFull = new ObservableCollection<LogItem>();
        private ObservableCollection<LogItem> logList = new ObservableCollection<LogItem>();
        private StreamWriter logWriter;
        private string logFileName;
        private bool logWriterOpen;
        private Queue queueMemoryLog;
        private Thread threadWorker;
        private int Logger_Verbosity;
        private bool Logger_ShellOut;
        private int displayed;
        #endregion

        /// <summary>
        /// Returns the live collection itself, not a copy, so a caller sees later changes to it.
        /// </summary>
        public ObservableCollection<LogItem> GetLogItems()
        {
            return this.logList;
        }

        public void SetLogItems(ObservableCollection<LogItem> items)
        {
            this.logList = items;
        }

        /// <summary>
        /// Fills every cell of the icon grid with one blank placeholder, as the icon art is not
        /// part of this source.
        /// </summary>
        private static BitmapSource[,] CreateBlankIcons()
        {
            BitmapSource blank;
            using (Bitmap bitmap = new Bitmap(16, 16))
                blank = ReportHelper.LoadImage(bitmap);
            BitmapSource[,] icons = new BitmapSource[Enum.GetNames(typeof(Logtags)).Length, Enum.GetNames(typeof(LogLevel)).Length];
            for (int tag = 0; tag < icons.GetLength(0); tag++)
                for (int level = 0; level < icons.GetLength(1); level++)
                    icons[tag, level] = blank;
            return icons;
        }

        #region Logging
        /// <summary>
        /// Only names the file; OpenLogFile opens it. Neither takes oc_logger, because the
        /// constructor calls both before that static field is set.
        /// </summary>
        public void SetLogFile(string fileName)
        {
            this.logFileName = fileName;
        }

        /// <summary>
        /// Opens the named file for appending, closing one opened before.
        /// </summary>
        public void OpenLogFile()
        {
            if (this.logWriterOpen)
                this.logWriter.Close();
            this.logWriter = new StreamWriter(this.logFileName, true) { AutoFlush = true };
            this.logWriterOpen = true;
        }

        /// <summary>
        /// With writeToFile, writes a timestamped line with the level name and the tag's text to
        /// the open log file; with showInList, adds a row for the message to the collection that
        /// GetLogItems returns, on the application's thread when there is one.
        /// </summary>
        public void Log(string message, LogLevel level, Logtags tag, bool writeToFile, bool showInList)
        {
            LogEntry entry = new LogEntry { Loglevel = level, Logtag = logtagstrings[(int)tag], Logmessage = message, Logtime = DateTime.Now };
            lock (oc_logger)
            {
                if (writeToFile && this.logWriterOpen)
                    this.logWriter.WriteLine("{0:yyyy-MM-dd HH:mm:ss} [{1}] [{2}] {3}", entry.Logtime, this.loglevelnames[(int)level], entry.Logtag, message);
            }
            if (!showInList)
                return;
            LogItem item = new LogItem(entry);
            if (Application.Current == null || Application.Current.Dispatcher.CheckAccess())
                this.logList.Add(item);
            else
                Application.Current.Dispatcher.BeginInvoke(new Action(() => this.logList.Add(item)));
        }

        /// <summary>
        /// For detail messages; they are logged as Log logs them.
        /// </summary>
        public void LogVerbose(string message, LogLevel level, Logtags tag, bool writeToFile, bool showInList)
        {
            this.Log(message, level, tag, writeToFile, showInList);
        }

        /// <summary>
        /// Logs a failure and its details as a General error, to the file and the list.
        /// </summary>
        public void LogError(string message, string details)
        {
            this.Log(message + Environment.NewLine + details, LogLevel.Error, Logtags.General, true, true);
        }
        #endregion

        public int Displayed
        {
            get { return this.displayed; }
            set { this.displayed = value; }
        }

        #region Private constructor
        private Logger()
        {
            // LogDirectory comes from a string-table entry and is separate from the data folder
            // chosen below, which is where the log file is actually created.
            this.LogDirectory = StringTable2.ReadString(123);
            // Indexed by (int)LogLevel, so these six names must stay in enum order, with the last
            // one for Other.
            this.loglevelnames = new[]
                                                             {
                                                                 Resources.Logger_ERROR,
                                                                 Resources.Logger_WARNING,
                                                                 Resources.Logger_INFO,
                                                                 Resources.Logger_VERBOSE,
                                                                 Resources.Logger_DEBUG,
                                                                 "📋 "
                                                             };

            // The table dimensions, each cell's coordinates and each cell's level all come from
            // ResourceTable2. The cast to LogLevel does not check that the value is a defined
            // member.
            this._logtagColor = new LogLevel[ResourceTable2.ReadInt(17107), ResourceTable2.ReadInt(17111)];
            this._logtagColor[ResourceTable2.ReadInt(17115), ResourceTable2.ReadInt(17119)] = (LogLevel)ResourceTable2.ReadInt(17123);
            this._logtagColor[ResourceTable2.ReadInt(17127), ResourceTable2.ReadInt(17131)] = (LogLevel)ResourceTable2.ReadInt(17135);
            this._logtagColor[ResourceTable2.ReadInt(17139), ResourceTable2.ReadInt(17143)] = (LogLevel)ResourceTable2.ReadInt(17147);
            this._logtagColor[ResourceTable2.ReadInt(17151), ResourceTable2.ReadInt(17155)] = (LogLevel)ResourceTable2.ReadInt(17159);
            this._logtagColor[ResourceTable2.ReadInt(17163), ResourceTable2.ReadInt(17167)] = (LogLevel)ResourceTable2.ReadInt(17171);
            this._logtagColor[ResourceTable2.ReadInt(17175), ResourceTable2.ReadInt(17179)] = (LogLevel)ResourceTable2.ReadInt(17183);
            this._logtagColor[ResourceTable2.ReadInt(17187), ResourceTable2.ReadInt(17191)] = (LogLevel)ResourceTable2.ReadInt(17195);
            this._logtagColor[ResourceTable2.ReadInt(17199), ResourceTable2.ReadInt(17203)] = (LogLevel)ResourceTable2.ReadInt(17207);
            this._logtagColor[ResourceTable2.ReadInt(17211), ResourceTable2.ReadInt(17215)] = (LogLevel)ResourceTable2.ReadInt(17219);

            this._logtagColorImage = new int[ResourceTable2.ReadInt(17223), ResourceTable2.ReadInt(17227)];
            // Fills the whole array in one call, starting at that table offset.
            ResourceTable2.ReadInt(this._logtagColorImage, 17231);
            try
            {
                string dataFolder;
                // Reading the setting may throw. Both a throw and an empty value fall back to a
                // fixed subfolder under the roaming application-data folder.
                try
                {
                    dataFolder = Settings.Default.DataFolder;
                }
                catch (Exception)
                {
                    dataFolder = string.Format(@"{0}\BrokenBot", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                }
                if (string.IsNullOrEmpty(dataFolder))
                    dataFolder = string.Format(@"{0}\BrokenBot", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                // Exists checks "Logs" while the file path below uses "logs". Windows paths are
                // case-insensitive, so both name the same folder.
                if (!Directory.Exists(string.Format(@"{0}\Logs", dataFolder)))
                    Directory.CreateDirectory(Path.Combine(dataFolder, "Logs"));
                // Starts from the sortable "s" form (yyyy-MM-ddTHH:mm:ss), removes every colon,
                // since .NET Framework refuses a file name that holds one, then every occurrence of
                // a string-table separator and every dash, and replaces T with that same
                // separator. The order matters: the separator is stripped before T is turned into
                // it, so only the date/time boundary keeps it.
                this.SetLogFile(string.Format(@"{0}\logs\bot_log {1}.txt", dataFolder,
                                                DateTime.Now.ToString("s").Replace(":", "").Replace(StringTable2.ReadString(5443), "").Replace("-", "").Replace("T", StringTable2.ReadString(5443))));
                // Opens the file named by SetLogFile, so these two calls must stay in this order.
                this.OpenLogFile();
            }
            catch (Exception e)
            {
                // Any failure in folder or file setup is reported the same way as LogItem's errors
                // and the constructor still completes. The singleton therefore exists even when no
                // log file could be opened.
                var culture = Thread.CurrentThread.CurrentCulture;
                var uiCulture = Thread.CurrentThread.CurrentUICulture;
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                string msg = string.Format(
                    @"Critical network error occurred while attempting to update bot. Error Detail:{0}",
                    e.ToString());
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
                if (!String.IsNullOrEmpty(msg))
                    MessageBox.Show(msg, "Bot Error");
            }
        }
        #endregion
    }

}
