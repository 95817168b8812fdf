using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Xunit;

namespace SolvoRix.Tests
{
    /// <summary>
    /// Builds of the player with other versions, made once for the update tests: `dotnet build` of
    /// src/SolvoRix.csproj with -p:Version into a temporary folder (its own obj folder, so the
    /// worktree's build is left as it is).
    /// </summary>
    public sealed class OtherVersions : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "solvorix-versions-" + Guid.NewGuid().ToString("N").Substring(0, 8));

        /// <summary>SolvoRix.exe built with the version (e.g. "1.1.0.0").</summary>
        public string Player(string version)
        {
            string output = Path.Combine(Root, version);
            string exe = Path.Combine(output, "SolvoRix.exe");
            if (File.Exists(exe)) return exe;
            var info = new ProcessStartInfo("dotnet", "build \"" + Path.Combine(PlayerFolder.RepoRoot, "src", "SolvoRix.csproj") + "\" --no-restore -nologo -v q -nodeReuse:false"
                + " -p:Version=" + version + " -o \"" + output + "\" -p:IntermediateOutputPath=\"" + Path.Combine(Root, "obj" + version) + "/\"")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            var buildOutput = new System.Text.StringBuilder();
            using (var build = new Process { StartInfo = info })
            {
                build.OutputDataReceived += (s, e) => { lock (buildOutput) buildOutput.AppendLine(e.Data); };
                build.ErrorDataReceived += (s, e) => { lock (buildOutput) buildOutput.AppendLine(e.Data); };
                build.Start();
                build.BeginOutputReadLine();
                build.BeginErrorReadLine();
                // With a timeout: a compiler server the build leaves running may hold its output open.
                if (!build.WaitForExit(300000) || build.ExitCode != 0 || !File.Exists(exe))
                    lock (buildOutput) throw new Exception("dotnet build of version " + version + " failed: " + buildOutput);
            }
            return exe;
        }

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch { }
        }
    }

    /// <summary>
    /// The application update of a connection (DownloadManager.MakeConnection, Menu Code 9 and 10):
    /// the player started as a user starts it, against the server stand-in holding the zips.
    /// </summary>
    public class UpdateTests : IClassFixture<OtherVersions>
    {
        private readonly OtherVersions versions;
        private static readonly string Serial = PlayerData.Serial;

        public UpdateTests(OtherVersions versions)
        {
            this.versions = versions;
        }

        [Fact]
        public void NewerUpdaterAndVersion11AreInstalledThenUpdaterStartedWithOsupdateAndPlayerExits()
        {
            using (var server = new PlayerServerHost())
            using (var folder = new PlayerFolder())
            {
                string updater = Path.Combine(PlayerFolder.RepoRoot, "stubs", "UpdateApp", "bin", "Debug", "net48", "UpdateApp.exe");
                Zip(server.PathOf("UpdateApp_1.0.zip"), updater);
                Zip(server.PathOf(Serial + ".zip"), versions.Player("1.1.0.0"));
                ServeParam(server, folder, "ConnectionInterval=1.5");

                // With a system tray on the display the exit disposes the tray icon through it.
                using (var tray = new RunningProgram("/usr/bin/trayer", "--edge top --align right --widthtype request --height 24", "/tmp", null, false))
                using (var player = RunningProgram.Player(folder))
                {
                    Assert.True(player.WaitForExit(90), player.Output);
                    Assert.Equal(0, player.ExitCode);
                    Assert.Contains("updateapp.aspx?curversion=0.0", player.Output);
                    Assert.Contains("MakeConnection|Stop OS - Exit", player.Output);
                }

                // The updater the server offered replaced the missing one; the 1.1 build waits in download\.
                Assert.Equal("1.0.0.0", FileVersionInfo.GetVersionInfo(folder.PathOf("default/UpdateApp.exe")).ProductVersion);
                Assert.Equal("1.1.0.0", FileVersionInfo.GetVersionInfo(folder.PathOf("download/SolvoRix.exe")).ProductVersion);
                AssertTempHasNoZipOrFolder(folder);
                // Below 3.7 the ConnectionInterval is cut to whole hours in the saved param file.
                Assert.Contains("|ConnectionInterval=1\n", folder.ReadEncrypted("download/" + Serial + ".param").Replace("\r", ""));

                string log = WaitForText(folder.PathOf("default/UpdateApp.log"), "-normal", "-osupdate");
                Assert.Contains(" -normal", log);
                Assert.Contains(" -osupdate -ospath" + folder.Root + " -sn" + Serial, log);
            }
        }

        public static TheoryData<string, string, string> Refusals = new TheoryData<string, string, string>
        {
            // case, what the player logs, what the update log the server receives holds
            { "5.0", "InstallUpdates|Downloaded SolvoRix.exe signature is not verified", "Error:Downloaded 'SolvoRix' application signature is not verified" },
            { "4.0", "InstallUpdates|SolvoRix.exe is not newer", "SUCCESS:'SolvoRix' Version checked but not newer" },
            { "broken", "InstallUpdates|SolvoRix.Zip was not extracted. (size=4000)", "SUCCESS:" + Serial + ".zip File Download" },
            { "local", "MakeConnection|SolvoRix not newer", "SUCCESS:" + Serial + ".zip File not newer" },
        };

        /// <summary>
        /// An application zip that must not update: another version than 1.0/1.1 (its -verify output
        /// is not the signature), the player's own version, a zip that is not one (an updater zip
        /// too: both deleted), and a server zip no newer than the one in download\ (not fetched).
        /// The player keeps running and goes on with the connection; no updater is started.
        /// </summary>
        [Theory]
        [MemberData(nameof(Refusals))]
        public void ApplicationZipIsNotInstalled(string zip, string playerLine, string updateLogLine)
        {
            using (var server = new PlayerServerHost())
            using (var folder = new PlayerFolder())
            {
                string app = server.PathOf(Serial + ".zip");
                if (zip == "5.0") Zip(app, versions.Player("5.0.0.0"));
                if (zip == "4.0") Zip(app, Path.Combine(PlayerFolder.BuildOutput, "SolvoRix.exe"));
                if (zip == "broken")
                {
                    File.WriteAllBytes(app, Enumerable.Repeat((byte)'Z', 4000).ToArray());
                    File.WriteAllBytes(server.PathOf("UpdateApp_2.0.zip"), new byte[3000]);
                }
                if (zip == "local")
                {
                    Zip(app, versions.Player("1.1.0.0"));
                    File.Copy(app, folder.PathOf("download/" + Serial + ".zip"));
                    File.SetLastWriteTimeUtc(app, DateTime.UtcNow.AddHours(-1));
                }
                ServeParam(server, folder);

                using (var player = RunningProgram.Player(folder))
                {
                    Assert.True(player.WaitFor("MakeConnection|Downloading Sysparam file", 90), player.Output);
                    Assert.Contains(playerLine, player.Output);
                    Assert.DoesNotContain("Start UpdateApp.exe", player.Output);
                    if (zip == "broken")
                        Assert.Contains("InstallUpdates|UpdateApp.zip was not extracted.", player.Output);
                    if (zip == "local")
                        Assert.DoesNotContain("MakeConnection|Downloaded SolvoRix.exe", player.Output);
                    Assert.True(WaitForReport(server, updateLogLine), "update log not reported: " + updateLogLine);
                    Assert.False(player.HasExited, player.Output);
                }

                Assert.False(File.Exists(folder.PathOf("download/SolvoRix.exe")));
                Assert.False(File.Exists(folder.PathOf("default/UpdateApp.exe")));
                AssertTempHasNoZipOrFolder(folder);
            }
        }

        // The same param (ServerURL of the stand-in) in the player's download\ and on the server,
        // whose copy makes the serial known to the log upload.
        private static void ServeParam(PlayerServerHost server, PlayerFolder folder, params string[] more)
        {
            string param = PlayerData.Param(new[] { "ServerURL=" + server.Url }.Concat(more).ToArray());
            File.WriteAllText(server.PathOf(Serial + ".param"), param);
            folder.WriteEncrypted("download/" + Serial + ".param", param);
        }

        private static void Zip(string zipPath, string file)
        {
            using (var archive = new ZipArchive(File.Create(zipPath), ZipArchiveMode.Create))
            using (Stream entry = archive.CreateEntry(Path.GetFileName(file)).Open())
            using (Stream input = File.OpenRead(file))
                input.CopyTo(entry);
        }

        // Downloaded zips are deleted and the folders they were unpacked into removed.
        private static void AssertTempHasNoZipOrFolder(PlayerFolder folder)
        {
            string temp = Path.Combine(folder.Root, "temp");
            Assert.Empty(Directory.GetFiles(temp, "*.zip").Concat(Directory.GetDirectories(temp)));
        }

        // The file's text once it holds all the texts (the updater runs on after the player exits).
        private static string WaitForText(string path, params string[] texts)
        {
            for (var watch = Stopwatch.StartNew(); watch.Elapsed.TotalSeconds < 30; Thread.Sleep(100))
                if (File.Exists(path) && texts.All(File.ReadAllText(path).Contains)) break;
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        // The reports the server stored from the player's log uploads (decrypted lines).
        private static bool WaitForReport(PlayerServerHost server, string text)
        {
            string reports = Path.Combine(server.Content, "reports");
            for (var watch = Stopwatch.StartNew(); watch.Elapsed.TotalSeconds < 30; Thread.Sleep(100))
                if (Directory.Exists(reports) && Directory.GetFiles(reports, Serial + "_*.log").Any(f => File.ReadAllText(f).Contains(text)))
                    return true;
            return false;
        }
    }
}
