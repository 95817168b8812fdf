/*
 * Runs the player as a separate process in a scratch folder and checks what its output and files
 * show after start. It checks that the folders are created, that the player takes its own serial,
 * and that a param file of another serial is renamed and rewritten. It also checks the -verify and
 * -startup switches. Each test owns its folder and its process through using blocks, so both are
 * disposed even when an assertion fails.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace SolvoRix.Tests
{
    /// <summary>Starting the player as a user does (the README's start command), and its switches.</summary>
    public class StartTests
    {
        [Fact]
        public void StartMakesFoldersTakesSerialFromMacAndOpensMainWindow()
        {
            using (var folder = new PlayerFolder())
            {
                // A param file of another machine: the player takes its own serial and renames the file.
                string stamp = PlayerData.Stamp(System.DateTime.Now);
                // The file is named after another serial and carries it. Both lines share one
                // stamp from now, and ServerURL points at port 9 on the local machine, where the
                // test serves nothing.
                folder.WriteEncrypted("download/AABBCCDDEEFF-QWERTY.param", stamp + "|PlayerSerialNumber=AABBCCDDEEFF-QWERTY\n" + stamp + "|ServerURL=http://127.0.0.1:9/\n#End\n");
                using (var player = RunningProgram.Player(folder))
                {
                    // Waits up to 60 seconds for the main window line. The output is the failure
                    // message, so a timeout shows what the player printed.
                    Assert.True(player.WaitFor("Startup|Main window loaded", 60), player.Output);

                    foreach (string name in new[] { "default", "download", "logs", "Mp3s", "Playlists", "temp" })
                        Assert.True(Directory.Exists(Path.Combine(folder.Root, name)), name);
                    string serial = PlayerData.Serial;
                    // The expected serial is twelve upper-case hexadecimal digits, a dash, and six
                    // capitals or digits.
                    Assert.Matches("^[0-9A-F]{12}-[A-Z0-9]{6}$", serial);
                    Assert.Contains("Startup|Serial Number: " + serial, player.Output);
                    Assert.Contains("Startup|Channel A is started", player.Output);
                    Assert.Contains("Startup|Channel B is started", player.Output);
                    Assert.False(player.HasExited);
                    // The foreign file must be gone, and a file named after the player's serial
                    // must hold a PlayerSerialNumber line with that serial, so the rename also
                    // rewrites the content.
                    Assert.False(File.Exists(folder.PathOf("download/AABBCCDDEEFF-QWERTY.param")));
                    Assert.Contains("|PlayerSerialNumber=" + serial + "\n", folder.ReadEncrypted("download/" + serial + ".param"));
                }
            }
        }

        [Fact]
        public void VerifyPrintsTokenAndExitsWithoutStarting()
        {
            using (var folder = new PlayerFolder())
            using (var player = RunningProgram.Player(folder, "-verify"))
            {
                Assert.True(player.WaitForExit(30));
                // The token is the last non-blank output line, skipping lines that mention Gtk or
                // locale. It must be at least 40 characters drawn from letters, digits, plus,
                // slash and equals.
                Assert.Matches("^[A-Za-z0-9+/=]{40,}$", player.Lines.Last(l => l.Trim() != "" && !l.Contains("Gtk") && !l.Contains("locale")));
                Assert.DoesNotContain("Startup|", player.Output);
                // No logs folder shows that the switch exits before the player creates its
                // folders.
                Assert.False(Directory.Exists(Path.Combine(folder.Root, "logs")));
            }
        }

        [Fact]
        public void StartupSwitchExitsWhenStartInStartupIsZeroAndStartsOtherwise()
        {
            using (var folder = new PlayerFolder())
            {
                // With StartInStartup=0, -startup must exit within 30 seconds and never print the
                // start-application line.
                folder.WriteEncrypted("download/" + PlayerData.Serial + ".param", PlayerData.Param("StartInStartup=0"));
                using (var player = RunningProgram.Player(folder, "-startup"))
                {
                    Assert.True(player.WaitForExit(30));
                    Assert.DoesNotContain("Startup|Start Application", player.Output);
                }

                // The same file rewritten with StartInStartup=1 lets the same switch go on to the
                // main window. ServerURL again names a local port where the test serves nothing.
                folder.WriteEncrypted("download/" + PlayerData.Serial + ".param", PlayerData.Param("StartInStartup=1", "ServerURL=http://127.0.0.1:9/"));
                using (var player = RunningProgram.Player(folder, "-startup"))
                    Assert.True(player.WaitFor("Startup|Main window loaded", 60), player.Output);
            }
        }
    }
}
