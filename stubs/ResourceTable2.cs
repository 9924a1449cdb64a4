/*
 * Stand-in for the program's integer resource table, whose data is not part of this source. Each
 * key is an offset that the code reads; each value was chosen for this stand-in to fit what its
 * caller's code and comments need, and is not the original. An offset that is not listed throws
 * KeyNotFoundException.
 */
using System.Collections.Generic;

namespace App.Ui
{
    public static class ResourceTable2
    {
        private static readonly Dictionary<int, int> values = new Dictionary<int, int>
        {
            // Logger: the level table's size, its nine set cells (row, column, level) and the size
            // of the tag image table, which the bulk read fills with the tag row numbers.
            { 17107, 16 }, { 17111, 6 },
            { 17115, 1 }, { 17119, 0 }, { 17123, 2 },
            { 17127, 2 }, { 17131, 0 }, { 17135, 2 },
            { 17139, 3 }, { 17143, 0 }, { 17147, 3 },
            { 17151, 4 }, { 17155, 0 }, { 17159, 4 },
            { 17163, 5 }, { 17167, 0 }, { 17171, 2 },
            { 17175, 6 }, { 17179, 0 }, { 17183, 1 },
            { 17187, 7 }, { 17191, 0 }, { 17195, 2 },
            { 17199, 8 }, { 17203, 0 }, { 17207, 2 },
            { 17211, 9 }, { 17215, 0 }, { 17219, 2 },
            { 17223, 16 }, { 17227, 1 },
            { 17231, 0 }, { 17235, 1 }, { 17239, 2 }, { 17243, 3 }, { 17247, 4 }, { 17251, 5 },
            { 17255, 6 }, { 17259, 7 }, { 17263, 8 }, { 17267, 9 }, { 17271, 10 }, { 17275, 11 },
            { 17279, 12 }, { 17283, 13 }, { 17287, 14 }, { 17291, 15 },
            // LogItem: the General row for an unknown tag, the open and close marker lengths and
            // the most marker pairs (the ten image slots).
            { 17380, 0 }, { 17432, 2 }, { 17436, 2 }, { 17508, 2 }, { 17520, 10 },
            // ReportHelper: no server errors yet, and at most three.
            { 17672, 0 }, { 17676, 3 },
            // AutomationBase: autoRestart off, ShowOverlay off, EnableLogging on, ShouldStop off.
            { 23648, 0 }, { 23652, 0 }, { 23656, 1 }, { 23660, 0 },
            // DispatcherCallbacks: ProgressTracker.Start(visible, not indeterminate); an operation
            // counts as completed when its status is Completed (2) or Aborted (1).
            { 23820, 1 }, { 23824, 0 }, { 23828, 2 }, { 23832, 1 }, { 23836, 1 }, { 23840, 1 },
            // BotController: the calibrated screen size, no restarts yet, initialized.
            { 27020, 860 }, { 27024, 732 }, { 27028, 0 }, { 27032, 1 },
            // WindowMatchers: a title without the prefix does not match.
            { 27036, 0 }, { 27040, 0 }, { 27044, 0 }, { 27048, 0 }, { 27052, 0 }, { 27056, 0 },
            { 27060, 0 }, { 27064, 0 }, { 27068, 0 },
            // HighlightAdorner: one visual child, and mouse input passes through the highlight.
            { 27080, 1 }, { 27084, 0 },
            // POINT: the hash factor, false on every "no match" branch, != true when not equal,
            // IsPointEqual true when equal, and Origin at (0, 0).
            { 27088, 397 }, { 27092, 0 }, { 27096, 0 }, { 27100, 0 }, { 27104, 0 }, { 27108, 0 },
            { 27112, 0 }, { 27116, 0 }, { 27120, 1 }, { 27124, 0 }, { 27128, 0 },
            // CultureResources.ChangeCulture: (level, tag, to file, to list, result) for a change
            // and for a refusal, then the result after an exception.
            { 27132, 2 }, { 27136, 3 }, { 27140, 1 }, { 27144, 1 }, { 27148, 1 },
            { 27152, 1 }, { 27156, 3 }, { 27160, 1 }, { 27164, 1 }, { 27168, 0 },
            { 27172, 0 },
            // CultureResources' scan: its first log call, the first name and the step, the length
            // of the "Cultures.Resources." prefix, the culture name's start, the log call for a
            // culture found, and the found flag after and before the scan.
            { 27176, 3 }, { 27180, 3 }, { 27184, 1 }, { 27188, 1 },
            { 27192, 0 }, { 27196, 19 }, { 27200, 0 },
            { 27204, 3 }, { 27208, 3 }, { 27212, 1 }, { 27216, 1 },
            { 27220, 1 }, { 27224, 1 }, { 27228, 0 },
        };

        public static int ReadInt(int offset)
        {
            return values[offset];
        }

        /// <summary>
        /// Fills the whole array in row order from consecutive four-byte entries starting at
        /// offset.
        /// </summary>
        public static void ReadInt(int[,] array, int offset)
        {
            int columns = array.GetLength(1);
            for (int row = 0; row < array.GetLength(0); row++)
                for (int column = 0; column < columns; column++)
                    array[row, column] = ReadInt(offset + 4 * (row * columns + column));
        }
    }
}
