/*
 * Runs the built settings clean-up program under Mono as a user runs it, against a temporary
 * XDG_DATA_HOME (Mono's local application-data folder) that holds both settings folders.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each xUnit test runs on a new instance, so each test gets its own random data folder: the
    /// constructor creates it and Dispose deletes it.
    /// </summary>
    public sealed class CleanupTests : IDisposable
    {
        /// <summary>
        /// This folder is passed to the child as XDG_DATA_HOME, so the clean-up program sees only
        /// these test folders.
        /// </summary>
        private readonly string dataHome = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public CleanupTests()
        {
            foreach (string folder in new[] { "BrokenBot.org", "WelneRa_Inc._-_BrokenBot.o" })
            {
                // Each folder holds a nested user.config, so the test passes only if the whole
                // tree is removed, not just an empty folder.
                Directory.CreateDirectory(Path.Combine(dataHome, folder, "sub"));
                File.WriteAllText(Path.Combine(dataHome, folder, "sub", "user.config"), "x");
            }
        }

        public void Dispose()
        {
            Directory.Delete(dataHome, true);
        }

        /// <summary>
        /// Starts the clean-up program under Mono with MONO_IOMAP=all and returns its exit code and
        /// output.
        /// </summary>
        private int RunCleanup(string argument, out string output)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeleteBrokenBotSettings.exe");
            // The executable path and any argument are each quoted, so paths with spaces stay
            // single arguments. A null argument adds nothing, so the program runs without one.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\"" + (argument == null ? "" : " \"" + argument + "\""))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            info.EnvironmentVariables["XDG_DATA_HOME"] = dataHome;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process cleanup = Process.Start(info))
            {
                // Output is read to the end before WaitForExit, so a child that fills the pipe
                // cannot block both processes.
                output = cleanup.StandardOutput.ReadToEnd();
                cleanup.WaitForExit();
                return cleanup.ExitCode;
            }
        }

        [Fact]
        public void WithoutArgumentStopsBrokenBotAndDeletesBothSettingsFolders()
        {
            string bot = Path.Combine(dataHome, "BrokenBot");
            // A copy of sleep named BrokenBot stands in as a running instance that the program
            // should find by its name.
            File.Copy("/bin/sleep", bot);
            Process.Start("chmod", "+x \"" + bot + "\"").WaitForExit();
            using (Process running = Process.Start(new ProcessStartInfo(bot, "60") { UseShellExecute = false }))
            {
                string output;
                Assert.Equal(0, RunCleanup(null, out output));
                // Sleep was given 60 seconds, so exiting within 5 seconds shows that the clean-up
                // program stopped it.
                Assert.True(running.WaitForExit(5000));
                // Splitting on the message yields one more piece than it has occurrences, so this
                // asserts exactly two, one per settings folder.
                Assert.Equal(2, output.Split(new[] { "Settings deleted." }, StringSplitOptions.None).Length - 1);
            }
            Assert.False(Directory.Exists(Path.Combine(dataHome, "BrokenBot.org")));
            Assert.False(Directory.Exists(Path.Combine(dataHome, "WelneRa_Inc._-_BrokenBot.o")));
        }

        [Fact]
        public void WithArgumentStartsTheProgramOrReportsTheFailure()
        {
            string started = Path.Combine(dataHome, "started");
            string program = Path.Combine(dataHome, "program.sh");
            // The script only touches a marker file. The loop below polls up to 50 × 100 ms = 5 s,
            // because the started program may still run after the clean-up program exits.
            File.WriteAllText(program, "#!/bin/sh\ntouch '" + started + "'\n");
            Process.Start("chmod", "+x \"" + program + "\"").WaitForExit();
            string output;
            Assert.Equal(0, RunCleanup(program, out output));
            Assert.False(Directory.Exists(Path.Combine(dataHome, "BrokenBot.org")));
            for (int i = 0; i < 50 && !File.Exists(started); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(started));

            // Linux keeps only the low eight bits of the exit code -1.
            Assert.Equal(-1 & 0xFF, RunCleanup(Path.Combine(dataHome, "missing"), out output) & 0xFF);
            Assert.Contains("Exception", output);
        }
    }
}
