/*
 * Small helpers that the automation controller leans on: the entry whose window the controller
 * looks for, the type of its output reader, and the progress state that the dispatcher callbacks
 * start, release, clean up and reset.
 */
namespace App.Ui
{
    public static class BotStore
    {
        /// <summary>
        /// The entry the controller works on; the default one has an empty name, so any window
        /// title with the prefix matches it.
        /// </summary>
        public static BotEntry CurrentEntry = new BotEntry();

        public sealed class BotEntry
        {
            public string name = "";
        }
    }

    public static class ProcessOutputReader
    {
        /// <summary>
        /// Reads a child process's output; BotController keeps one in a field.
        /// </summary>
        public sealed class OutputReader
        {
        }
    }

    /// <summary>
    /// Plain record of the progress state: whether it runs, is shown and is indeterminate.
    /// </summary>
    public static class ProgressTracker
    {
        public static bool IsRunning;
        public static bool IsVisible;
        public static bool IsIndeterminate;

        public static void Start(bool visible, bool indeterminate)
        {
            IsRunning = true;
            IsVisible = visible;
            IsIndeterminate = indeterminate;
        }

        /// <summary>
        /// Stops the progress but leaves it shown.
        /// </summary>
        public static void Release()
        {
            IsRunning = false;
        }

        /// <summary>
        /// Hides what a released progress still shows.
        /// </summary>
        public static void Cleanup()
        {
            IsVisible = false;
            IsIndeterminate = false;
        }

        public static void Reset()
        {
            IsRunning = false;
            Cleanup();
        }
    }
}
