/*
 * Ends any running BrokenBot processes, removes two settings folders under the local application
 * data directory, then starts the program named by the first argument, if one is given. Processes
 * are ended before the recursive deletes run. The exit code is 0 after a successful start and -1
 * if the start throws.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.IO;

namespace DeleteBrokenBotSettings
{
    class Program
    {
        static void Main(string[] args)
        {
            Process[] ps = Process.GetProcessesByName("BrokenBot");

            foreach (Process p in ps)
            {
                if (!p.HasExited)
                {
                    // Each process gets up to one second to exit by itself before it is killed.
                    p.WaitForExit(1000);
                }

                if (!p.HasExited)
                {
                    p.Kill();
                }
            }

            if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\BrokenBot.org"))
            {
                // The message prints before the delete, so it still appears if Directory.Delete
                // throws.
                Console.WriteLine("Settings deleted.");
                Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\BrokenBot.org", true);
            }

            if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\WelneRa_Inc._-_BrokenBot.o"))
            {
                Console.WriteLine("Settings deleted.");
                Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\WelneRa_Inc._-_BrokenBot.o", true);
            }

            // With no arguments the program returns after cleanup and starts nothing.
            if (!args.Any())
            {
                return;
            }

            try
            {
                // Only args[0] is used, and any further arguments are ignored.
                ProcessStartInfo info = new ProcessStartInfo
                {
                    FileName = args[0],
                };
                Process.Start(info);
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                Environment.Exit(-1);
            }
        }
    }
}
