/*
 * Stand-in for the program's string table, whose data is not part of this source. Each key is an
 * offset that the code reads; each value was written for this stand-in to fit what its caller's
 * code and comments need, and is not the original. An offset that is not listed throws
 * KeyNotFoundException.
 */
using System.Collections.Generic;

namespace App.Ui
{
    public static class StringTable2
    {
        private static readonly Dictionary<int, string> values = new Dictionary<int, string>
        {
            // The fixed culture that AutomationBase formats its failure messages under.
            { 32, "en-US" },
            // Logger: the log directory and the Bot tag, two more tags, and the separator between
            // the date and the time in the log file name.
            { 123, "Bot" }, { 41587, "BlueStacks" }, { 41608, "BrokenBotDll" }, { 5443, "_" },
            // LogItem: the markers around an icon key, and the keys.
            { 41635, "{{" }, { 41646, "}}" },
            { 41659, "gold" }, { 41668, "elixir" }, { 41677, "de" }, { 41682, "gem" },
            { 41689, "trophy" }, { 41702, "loot" }, { 23454, "red" }, { 23364, "green" },
            { 23135, "blue" }, { 23375, "hue" }, { 23487, "sat" }, { 23399, "lum" },
            { 41709, "builder" },
            // BotController's WindowMatchers: the title prefixes, and what the entry name's
            // underscores become.
            { 52040, "BlueStacks" }, { 10194, "BlueStacks" }, { 37045, "_" }, { 30033, " " },
            // POINT.ToString.
            { 52051, "{{X={0}, Y={1}}}" },
            // CultureResources: the provider's key, its log messages and the two markers of a
            // culture resource name.
            { 52072, "Resources" },
            { 52091, "Interface language changed to {0}." },
            { 52136, "Looking for installed interface languages." },
            { 52195, "Cultures.Resources." }, { 52216, ".resources" },
            { 52239, "Found interface language {0} ({1})." },
            // DispatcherCallbacks' failure messages.
            { 46552, "Could not start the progress tracker." },
            { 46623, "Could not release the progress tracker." },
            { 46714, "Could not clean up the progress tracker." },
            { 46787, "Could not reset the progress tracker." },
        };

        public static string ReadString(int offset)
        {
            return values[offset];
        }
    }
}
