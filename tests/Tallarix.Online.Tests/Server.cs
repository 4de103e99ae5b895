/*
 * Prepares online mode for the tests: rebuilds the local version service's data folder with known
 * firmware, installers, a lowest supported version and client and card type tables, then writes
 * the unit file and server.txt so the program uses that service. When the port comes from the
 * environment the service is already running; otherwise it is started here and killed when the
 * test process exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Tallarix;

namespace Tallarix.Tests
{
    /// <summary>
    /// Online mode: the version-service stand-in with a data folder of the tests' own, and the
    /// program pointed at it through server.txt. .ci/run starts the stand-in and names its port and
    /// folder (TALLARIX_SERVER_PORT, TALLARIX_SERVER_DATA); elsewhere it is started here through
    /// stubs/server/start.sh.
    /// </summary>
    public sealed partial class App
    {
        /// <summary>
        /// The unit's serial: it is keyed in cardtypes.txt, written to the unit file and searched
        /// for in the service log.
        /// </summary>
        public const string Serial = "TLX000000012345";
        public string Data;
        public int Port;

        /// <summary>
        /// Unlike OnlineJobTests' Unit lines, this one has no product line but carries the
        /// statistics counters.
        /// </summary>
        public static readonly string[] StatisticsUnit = { "side=TX", "serial=" + Serial, "amn=2.1.3", "statistics=0,0,1,0" };

        /// <summary>The client version the program reports is the entry assembly's, here the test host's.</summary>
        public static readonly string NewerClient = (Assembly.GetEntryAssembly().GetName().Version.Major + 1) + ".0.0";

        public string Installer => Path.Combine(Data, "clients", "TallarixSetup_" + NewerClient + ".pkg");
        public string Firmware => Path.Combine(Data, "firmware", "fw_2.2.0_UAV200_a.amn");

        private void StartServer()
        {
            // 5543 and a temp folder are used when no port and folder are given.
            Port = int.Parse(Environment.GetEnvironmentVariable("TALLARIX_SERVER_PORT") ?? "5543");
            Data = Environment.GetEnvironmentVariable("TALLARIX_SERVER_DATA") ?? Path.Combine(Path.GetTempPath(), "tallarix-tests-server");
            // Deleting the whole folder clears logs and files left by an earlier run.
            if (Directory.Exists(Data)) Directory.Delete(Data, true);
            Directory.CreateDirectory(Path.Combine(Data, "firmware"));
            Directory.CreateDirectory(Path.Combine(Data, "clients"));
            File.WriteAllBytes(Firmware, new byte[12000]);
            // The 2.1.0 file is older, so the 12000-byte 2.2.0 file remains the newest UAV200
            // firmware.
            File.WriteAllBytes(Path.Combine(Data, "firmware", "fw_2.1.0_UAV200_a.amn"), new byte[100]);
            File.WriteAllBytes(Installer, new byte[] { 1, 2, 3, 4 });
            File.WriteAllBytes(Path.Combine(Data, "clients", "TallarixSetup_1.0.0.pkg"), new byte[] { 9 });
            // With 1.0.0 as the lowest version, the host's version counts as supported but not
            // newest.
            File.WriteAllText(Path.Combine(Data, "clients", "lowest.txt"), "1.0.0");

            var uidPath = new DesktopSpecific().GetTallarixUidPath();
            // The uid is created if missing so that clienttypes.txt can map the same value the
            // program reads to Beta.
            if (!File.Exists(uidPath)) File.WriteAllText(uidPath, Guid.NewGuid().ToString());
            File.WriteAllText(Path.Combine(Data, "clienttypes.txt"), File.ReadAllText(uidPath) + "=Beta\n");
            File.WriteAllText(Path.Combine(Data, "cardtypes.txt"), Serial + "=Test\n");
            // Leftover statistics files would keep the log test's wait for their deletion from
            // ever ending.
            foreach (var old in Directory.GetFiles(Path.GetTempPath(), "tallarix_statistics_*")) File.Delete(old);
            File.WriteAllLines(UnitFile, StatisticsUnit);
            // server.txt in the base directory points the program at the local service.
            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "server.txt", "https://localhost:" + Port);

            if (Environment.GetEnvironmentVariable("TALLARIX_SERVER_PORT") != null) return;
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs", "server", "start.sh"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            var start = Process.Start(new ProcessStartInfo("bash", $"stubs/server/start.sh {Port} {Data}")
            {
                WorkingDirectory = root,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // The output, the process id, is read to the end before WaitForExit so a full pipe
            // cannot stall the script.
            var pid = start.StandardOutput.ReadToEnd().Trim();
            start.WaitForExit();
            if (start.ExitCode != 0) throw new Exception("the version-service stand-in did not start");
            // The service started here is killed when the test process exits.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Process.Start("kill", pid).WaitForExit();
        }
    }
}
