/*
 * Runs the built console program end to end in a terminal and checks its printed text for two key
 * sequences. Both tests go through Run, which types the keys, closes input and returns everything
 * the program printed.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace TreiberLutscher.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Starts the built program in a terminal made by script, as a user would, and types the
        /// keys. Main reads them with Console.ReadKey, which needs a terminal.
        /// </summary>
        static string Run(string keys)
        {
            string dll = Path.Combine(AppContext.BaseDirectory, "TreiberLutscher.dll");
            // script runs the dotnet command quietly (-q), passes on its exit code (-e) and writes
            // its typescript to /dev/null, so no log file is kept.
            var start = new ProcessStartInfo("script", new[] { "-qec", $"dotnet \"{dll}\"", "/dev/null" })
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using var process = Process.Start(start);
            process.StandardInput.Write(keys);
            // Closing input marks the end of the typed keys.
            process.StandardInput.Close();
            // Output is read fully before waiting, so a filled output pipe cannot stall the child
            // while the test waits for it to exit.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        [Fact]
        public void YesScansThenInstallsAllFiveUpdates()
        {
            // The y answers the prompt, and the x answers the closing "Press any key to exit".
            string output = Run("yx");

            Assert.Contains("[>] PHASE 1: Hardware Drivers", output);
            Assert.Contains("[>] PHASE 2: Installed Software & Apps", output);
            Assert.Contains("[>] PHASE 3: Windows OS & Security Patches", output);
            Assert.Contains("[>] PHASE 4: Custom Mods & Side-Updates", output);
            // The COM load is expected to fail, yet the run still goes on to install every update.
            Assert.Contains("[!] Could not load Windows Update COM API.", output);
            Assert.Contains("[+] NVIDIA Display Driver - OK.", output);
            Assert.Contains("[+] Intel BIOS Firmware Update - OK.", output);
            Assert.Contains("[+] MakeMusicStudio App Update - OK.", output);
            Assert.Contains("[+] Windows Security KB5031455 - OK.", output);
            Assert.Contains("[+] Fenterex Mod-Sync - OK.", output);
            Assert.Contains("System is now at 100% Efficiency", output);
            Assert.Contains("Press any key to exit...", output);
        }

        [Fact]
        public void AnyKeyButYCancels()
        {
            // Any key other than y cancels; the trailing x only serves a later key read, if there
            // is one.
            string output = Run("nx");

            Assert.Contains("Operation Cancelled.", output);
            Assert.DoesNotContain("Fetching binary", output);
        }
    }
}
