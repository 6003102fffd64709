/*
 * Runs a console walkthrough of four update-check phases, then offers a Y/N prompt and a simulated
 * install. ScanWindowsUpdates is the only method that queries the system, through the Windows
 * Update COM API. The hardware, software and mod phases print fixed text after timed delays. The
 * five listed updates and the install steps are hard-coded strings, not derived from any scan
 * result. Main awaits every step in turn, so each phase's output finishes before the next begins.
 */
using System;
using System.Threading.Tasks;

namespace TreiberLutscher
{
    class Program
    {
        static async Task Main(string[] args)
        {
            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.WriteLine("==================================================");
            Console.WriteLine("       FENTEREX TREIBERLUTSCHER (WIN) v2.0        ");
            Console.WriteLine("==================================================\n");
            Console.ResetColor();

            Console.WriteLine("[*] Initializing Autonomous Deep-System Scan...");
            
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("\n[>] PHASE 1: Hardware Drivers");
            Console.ResetColor();
            // wmiClass is only placed in the message text; no WMI query runs, and every category
            // reports zero missing drivers.
            await ScanHardwareCategory("Win32_BaseBoard", "Motherboard / BIOS");
            await ScanHardwareCategory("Win32_VideoController", "GPU / Display");
            await ScanHardwareCategory("Win32_NetworkAdapter", "Network / Wi-Fi");

            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("\n[>] PHASE 2: Installed Software & Apps");
            Console.ResetColor();
            // Each MockScan call waits 800 ms in total, 500 before the sync line and 300 after it.
            await MockScan("Scanning Registry for installed Apps...");
            await MockScan("Checking Winget/Chocolatey endpoints...");
            
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("\n[>] PHASE 3: Windows OS & Security Patches");
            Console.ResetColor();
            await ScanWindowsUpdates();

            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("\n[>] PHASE 4: Custom Mods & Side-Updates");
            Console.ResetColor();
            // Phase 4 consists only of this delay; it prints nothing beyond its heading.
            await Task.Delay(500);

            Console.WriteLine("\n[*] Generating Global Update Fingerprint...");
            await Task.Delay(1500);

            Console.ForegroundColor = ConsoleColor.Red;
            // This count and the list below are fixed strings and do not change with the phase 3
            // result.
            Console.WriteLine("\n[!] 5 Critical Updates Detected across all vectors!");
            Console.ResetColor();
            Console.WriteLine(" 1. [HARDWARE] NVIDIA RTX 4090 - v531.18 -> v545.92");
            Console.WriteLine(" 2. [HARDWARE] Intel BIOS Firmware - v1.02 -> v1.05");
            Console.WriteLine(" 3. [SOFTWARE] MakeMusicStudio - v6.2.1 -> v6.3.0");
            Console.WriteLine(" 4. [SECURITY] Win11 Cumul. Update KB5031455");
            Console.WriteLine(" 5. [MOD-SYNC] Fenterex Dark Matter Theme - Rev 4.2\n");

            Console.Write("Proceed with 100% autonomous silent installation? (Y/N): ");
            // ReadKey echoes the pressed key, so the WriteLine after it moves output past that
            // character. ConsoleKey.Y matches both y and Y, and any other key takes the cancel
            // branch.
            var key = Console.ReadKey();
            Console.WriteLine("\n");

            if (key.Key == ConsoleKey.Y)
            {
                Console.ForegroundColor = ConsoleColor.Magenta;
                Console.WriteLine("[*] Engaging Autonomous Extraction & Installation Protocol...");
                Console.ResetColor();
                // Each duration is in milliseconds, and DownloadAndInstallMock waits two thirds of
                // it. For example, 3000 gives two waits of 1000 ms, so 2000 ms in all.
                await DownloadAndInstallMock("NVIDIA Display Driver", 3000);
                await DownloadAndInstallMock("Intel BIOS Firmware Update", 4000);
                await DownloadAndInstallMock("MakeMusicStudio App Update", 2000);
                await DownloadAndInstallMock("Windows Security KB5031455", 5000);
                await DownloadAndInstallMock("Fenterex Mod-Sync", 1000);
                
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine("\n[+] System is now at 100% Efficiency. All vectors patched.");
                Console.ResetColor();
            }
            else
            {
                Console.WriteLine("Operation Cancelled.");
            }

            Console.WriteLine("\nPress any key to exit...");
            // This second ReadKey holds the console open until a key is pressed.
            Console.ReadKey();
        }

        static async Task ScanHardwareCategory(string wmiClass, string categoryName)
        {
            Console.WriteLine($"    Scanning {categoryName}...");
            await Task.Delay(300);
            Console.ForegroundColor = ConsoleColor.DarkGray;
            Console.WriteLine($"    -> Found 0 missing drivers for {wmiClass}. Latest version installed.");
            Console.ResetColor();
        }

        static async Task ScanWindowsUpdates()
        {
            Console.WriteLine("    Querying Windows Update Agent API (WUA)...");
            // The delay comes before any COM work, so the query line shows even when loading the
            // API fails right after.
            await Task.Delay(500);

            try
            {
                // Connect to Windows Update Session via COM interop
                Type sessionType = Type.GetTypeFromProgID("Microsoft.Update.Session");
                // GetTypeFromProgID returns null instead of throwing when the ProgID is not
                // registered, so that case is reported here, not in the catch block.
                if (sessionType == null)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("    [!] Could not load Windows Update COM API.");
                    Console.ResetColor();
                    return;
                }

                // dynamic defers member binding to run time. A missing member or a COM failure
                // therefore throws at the call and lands in the catch below.
                dynamic uSession = Activator.CreateInstance(sessionType);
                dynamic uSearcher = uSession.CreateUpdateSearcher();
                
                Console.ForegroundColor = ConsoleColor.DarkGray;
                Console.WriteLine("    -> Searching for missing updates (IsInstalled=0)...");
                Console.ResetColor();

                // Run search on a background thread
                dynamic searchResult = await Task.Run(() => uSearcher.Search("IsInstalled=0"));
                // The search call above blocks, so it runs on a thread pool thread through
                // Task.Run while the console thread awaits it. Updates.Count is then read from the
                // returned result.
                int updateCount = searchResult.Updates.Count;

                if (updateCount == 0)
                {
                    Console.ForegroundColor = ConsoleColor.Green;
                    Console.WriteLine("    -> No missing Windows updates found. System secure.");
                    Console.ResetColor();
                    return;
                }

                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.WriteLine($"    -> Found {updateCount} missing update(s):");
                Console.ResetColor();

                // At most five titles are printed. For example, with 8 updates, indices 0 to 4
                // print and the line below adds "... and 3 more."
                for (int i = 0; i < Math.Min(updateCount, 5); i++)
                {
                    // Item takes a zero-based index, matching the loop bounds.
                    dynamic update = searchResult.Updates.Item(i);
                    Console.WriteLine($"       - {update.Title}");
                }

                if (updateCount > 5)
                {
                    Console.WriteLine($"       - ... and {updateCount - 5} more.");
                }
            }
            catch (Exception ex)
            {
                // Catches every exception type, including COM and runtime binding errors, and
                // prints only its message. Main then continues with phase 4.
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("    [!] COM Interop Error: " + ex.Message);
                Console.ResetColor();
            }
        }

        static async Task DownloadAndInstallMock(string target, int timeMs)
        {
            Console.WriteLine($"[*] Fetching binary: {target}...");
            // Integer division drops the remainder: 1000 gives two waits of 333 ms, 666 ms in
            // total. The last third of timeMs is never waited.
            await Task.Delay(timeMs / 3);
            Console.WriteLine($"[*] Executing silent payload: {target}...");
            await Task.Delay(timeMs / 3);
            Console.WriteLine($"[+] {target} - OK.");
        }

        static async Task MockScan(string msg)
        {
            Console.WriteLine("    " + msg);
            await Task.Delay(500);
            Console.ForegroundColor = ConsoleColor.DarkGray;
            Console.WriteLine("    -> Syncing with external repositories...");
            Console.ResetColor();
            await Task.Delay(300);
        }
    }
}
