/*
 * Provides the test harness around the built player. PlayerFolder copies the build output into a
 * fresh temp folder and reads and writes files in that copy through the player's own encryption,
 * and PlayerData builds the contents written there. RunningProgram starts an exe, under mono
 * unless told otherwise, and gathers its stdout and stderr lines into one list that tests poll.
 * PlayerServerHost starts the server program the same way and takes its URL from its own output,
 * so a PlayerServerHost must exist before a param file naming its ServerURL can be written.
 * RepoRoot is static and shared by every class here.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace SolvoRix.Tests
{
    /// <summary>
    /// A copy of the built player in a temporary folder (the folders it makes beside the exe), with
    /// helpers to write and read its files in the player's own formats.
    /// </summary>
    public sealed class PlayerFolder : IDisposable
    {
        /// <summary>
        /// FindRepoRoot returns null when no SolvoRix.sln is found above the test assembly, and
        /// then Path.Combine throws while this type is being initialized.
        /// </summary>
        public static readonly string RepoRoot = FindRepoRoot();
        public static readonly string BuildOutput = Path.Combine(RepoRoot, "src", "bin", "Debug", "net48");
        public static readonly string NativeFolder = Path.Combine(RepoRoot, "build", "native");

        public readonly string Root;

        public PlayerFolder()
        {
            // Eight hex characters of a new Guid give a name such as solvorix-3f2a9c1b, so each
            // instance gets its own folder.
            Root = Path.Combine(Path.GetTempPath(), "solvorix-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(Root);
            // GetFiles does not recurse, so only the top-level files of the build output are
            // copied, not its subfolders.
            foreach (string file in Directory.GetFiles(BuildOutput))
                File.Copy(file, Path.Combine(Root, Path.GetFileName(file)));
        }

        /// <summary>A path in the copy; its folder is made when missing.</summary>
        public string PathOf(string relativePath)
        {
            // Backslashes become '/', so a caller may write either "logs\\x" or "logs/x".
            string path = Path.Combine(Root, relativePath.Replace('\\', '/'));
            // The parent folder is created even when the caller only reads, so ReadEncrypted and
            // ReadLog also create it.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }

        /// <summary>Points Global's folders at this copy, as SetApplicationFolderPaths does for the exe.</summary>
        public void UseInProcess()
        {
            Global.DefaultPath = Root + @"\default\";
            Global.DownloadPath = Root + @"\download\";
            Global.LogPath = Root + @"\logs\";
            Global.Mp3Path = Root + @"\Mp3s\";
            Global.M3uPath = Root + @"\Playlists\";
            Global.TempPath = Root + @"\temp\";
            foreach (string folder in new[] { "default", "download", "logs", "Mp3s", "Playlists", "temp" })
                Directory.CreateDirectory(Path.Combine(Root, folder));
        }

        /// <summary>Writes a file in the player's encrypted file format (param, evt, dnld, m3u, s3u, dat, mp3).</summary>
        public void WriteEncrypted(string relativePath, string content)
        {
            AppCryptography.EncryptFileData(content, PathOf(relativePath));
        }

        public string ReadEncrypted(string relativePath)
        {
            return AppCryptography.DecryptFileData(PathOf(relativePath));
        }

        /// <summary>The lines of an encrypted log (each line encrypted on its own), decrypted.</summary>
        public string[] ReadLog(string name)
        {
            string path = PathOf("logs/" + name);
            // A log that does not exist yet yields no lines instead of an exception.
            if (!File.Exists(path)) return new string[0];
            // Blank lines are dropped before decrypting, and each remaining line is decrypted on
            // its own with SystemLogs.UniqueKeyForLogFiles.
            return File.ReadAllLines(path).Where(l => l.Trim() != "")
                .Select(l => AppCryptography.DecryptInString(SystemLogs.UniqueKeyForLogFiles, l)).ToArray();
        }

        public void Dispose()
        {
            // Errors are ignored, for example a file still held by a process that has not finished
            // exiting.
            try { Directory.Delete(Root, true); } catch { }
        }

        private static string FindRepoRoot()
        {
            string dir = Path.GetDirectoryName(typeof(PlayerFolder).Assembly.Location);
            while (dir != null && !File.Exists(Path.Combine(dir, "SolvoRix.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }

    /// <summary>Test data in the formats of the README ("File formats").</summary>
    public static class PlayerData
    {
        private static string serial;

        /// <summary>This machine's serial, as the player derives it (MAC + suffix kept in the registry).</summary>
        public static string Serial
        {
            // The value is computed on first use and then kept in the static field for the rest of
            // the test run.
            get { return serial ?? (serial = NetworkSettings.GetMACAddress("", "")); }
        }

        /// <summary>
        /// The invariant culture keeps separators and digits the same on every machine locale.
        /// </summary>
        public static string Stamp(DateTime time) { return time.ToString("MM-dd-yyyy:HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture); }
        public static string Day(DateTime time) { return time.ToString("MM-dd-yyyy", System.Globalization.CultureInfo.InvariantCulture); }
        public static string Clock(DateTime time) { return time.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture); }

        /// <summary>A param file: "stamp|Name=value" lines, then #End.</summary>
        public static string Param(params string[] nameValues)
        {
            var sb = new StringBuilder();
            // All lines share one stamp, one minute before now.
            string stamp = Stamp(DateTime.Now.AddMinutes(-1));
            // The PlayerSerialNumber line always comes first, before the caller's name=value
            // lines, and #End closes the file.
            sb.Append(stamp + "|PlayerSerialNumber=" + Serial + "\n");
            foreach (string nameValue in nameValues) sb.Append(stamp + "|" + nameValue + "\n");
            sb.Append("#End\n");
            return sb.ToString();
        }

        /// <summary>An MP3 of MPEG-1 Layer III frames (128 kbps, 44.1 kHz, 26.12 ms each) with silent payload.</summary>
        public static byte[] Mp3(double seconds)
        {
            // For 1 second: 1000 / 26.122 is 38.28, rounded up to 39 frames of 417 bytes, which is
            // 16263 bytes.
            int frames = (int)Math.Ceiling(seconds * 1000 / 26.122);
            byte[] data = new byte[frames * 417];
            for (int i = 0; i < frames; i++)
            {
                // Only the four header bytes of each frame are set; every other byte stays zero.
                data[i * 417] = 0xFF; data[i * 417 + 1] = 0xFB; data[i * 417 + 2] = 0x90; data[i * 417 + 3] = 0x00;
            }
            return data;
        }
    }

    /// <summary>A running process (the player, or a stand-in program) whose output is collected.</summary>
    public sealed class RunningProgram : IDisposable
    {
        private readonly Process process;
        private readonly List<string> lines = new List<string>();

        public RunningProgram(string exePath, string arguments, string workingFolder, IDictionary<string, string> environment = null, bool viaMono = true)
        {
            // With viaMono the program is "mono" and the quoted exe path becomes its first
            // argument; otherwise the exe itself is started.
            var info = new ProcessStartInfo(viaMono ? "mono" : exePath, viaMono ? "\"" + exePath + "\" " + arguments : arguments)
            {
                WorkingDirectory = workingFolder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
            };
            // These variables are set for every process, and the caller's environment is applied
            // after them, so it can override any of them.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["LANG"] = "en_US.UTF-8";
            info.EnvironmentVariables["LD_LIBRARY_PATH"] = PlayerFolder.NativeFolder;
            info.EnvironmentVariables["SOLVORIX_STUB_LOG"] = Path.Combine(workingFolder, "stubs.log");
            info.EnvironmentVariables["SOLVORIX_WMI_LOG"] = Path.Combine(workingFolder, "wmi.log");
            if (environment != null)
                foreach (var pair in environment) info.EnvironmentVariables[pair.Key] = pair.Value;
            process = new Process { StartInfo = info };
            // Both streams feed the same list under a lock, because the handlers run on other
            // threads; null Data marks the end of a stream.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        /// <summary>Starts the player copied in the folder, the way the README's start command does.</summary>
        public static RunningProgram Player(PlayerFolder folder, string arguments = "")
        {
            return new RunningProgram(folder.PathOf("SolvoRix.exe"), arguments, folder.Root);
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while more lines
        /// arrive.
        /// </summary>
        public string[] Lines { get { lock (lines) return lines.ToArray(); } }
        public string Output { get { return string.Join("\n", Lines); } }
        public bool HasExited { get { return process.HasExited; } }
        public int ExitCode { get { return process.ExitCode; } }

        /// <summary>Waits until an output line contains the text; false after the timeout.</summary>
        public bool WaitFor(string text, int seconds = 30)
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds)
            {
                // Polls every 100 ms. After exit, the untimed WaitForExit waits until the
                // redirected output has been read to its end, so the last lines are checked once
                // more.
                if (Lines.Any(l => l.Contains(text))) return true;
                if (process.HasExited) { process.WaitForExit(); return Lines.Any(l => l.Contains(text)); }
                Thread.Sleep(100);
            }
            return false;
        }

        public bool WaitForExit(int seconds)
        {
            bool exited = process.WaitForExit(seconds * 1000);
            // The timed overload can return before the asynchronous output handlers finish; the
            // untimed call waits for them.
            if (exited) process.WaitForExit();
            return exited;
        }

        public void Dispose()
        {
            // Kill is only tried while the process runs; an exception, such as exit between the
            // check and Kill, is ignored.
            try { if (!process.HasExited) { process.Kill(); process.WaitForExit(5000); } } catch { }
            process.Dispose();
        }
    }

    /// <summary>The player service stand-in (stubs/PlayerServer) on a free port of 127.0.0.1.</summary>
    public sealed class PlayerServerHost : IDisposable
    {
        public readonly string Content;
        public readonly string Url;
        private readonly RunningProgram program;

        public PlayerServerHost()
        {
            Content = Path.Combine(Path.GetTempPath(), "solvorix-server-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(Content);
            string exe = Path.Combine(PlayerFolder.RepoRoot, "stubs", "PlayerServer", "bin", "Debug", "net48", "PlayerServer.exe");
            // The content folder and port 0 are passed, so the server is asked to use a free port.
            program = new RunningProgram(exe, "\"" + Content + "\" 0", Content);
            if (!program.WaitFor("PlayerServer listening on", 30)) throw new Exception("PlayerServer did not start: " + program.Output);
            string line = program.Lines.First(l => l.Contains("listening on"));
            Url = line.Substring(line.IndexOf("http://"));
        }

        public string PathOf(string relativePath)
        {
            // Unlike PlayerFolder.PathOf, this does not turn backslashes into '/'.
            string path = Path.Combine(Content, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }

        /// <summary>
        /// Everything the server program printed, which is where its requests appear.
        /// </summary>
        public string Requests { get { return program.Output; } }

        public void Dispose()
        {
            // The program is stopped before its content folder is deleted, so it no longer holds
            // files there.
            program.Dispose();
            try { Directory.Delete(Content, true); } catch { }
        }
    }
}
