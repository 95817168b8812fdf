/*
 * Drives the real player beside trayer on the test display and checks it from outside, through the
 * window list and the player's own output. RunTool runs a command line tool and returns its
 * trimmed standard output. IsShown and WaitUntil build on RunTool to poll for a visible window by
 * its exact title. TrayMenu moves and clicks the mouse with xdotool to work the tray icon's menu.
 * The tests cover three things: toggling the window and quitting from the menu, a HideMusicPlayer
 * param that keeps the window hidden, and a second start that ends at once while the first keeps
 * running.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace SolvoRix.Tests
{
    /// <summary>
    /// The tray icon and the main window on the X display the tests run on (1024x768 from
    /// build.sh), with trayer as the system tray and xdotool as the user's mouse.
    /// </summary>
    public class TrayTests
    {
        private static string RunTool(string tool, string arguments)
        {
            // Standard output is read to the end before WaitForExit, so a chatty tool cannot stall
            // on a full pipe while the test waits for it to exit.
            var info = new ProcessStartInfo(tool, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }

        /// <summary>
        /// The title is anchored with ^ and $, so a window whose title only contains the name does
        /// not count; empty output means no visible window matched.
        /// </summary>
        private static bool IsShown(string windowName) { return RunTool("xdotool", "search --onlyvisible --name \"^" + windowName + "$\"") != ""; }

        /// <summary>
        /// Polls every 200 ms and gives up after the given seconds (15 by default), returning false
        /// without testing the condition once more.
        /// </summary>
        private static bool WaitUntil(Func<bool> condition, int seconds = 15)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds) return false;
                Thread.Sleep(200);
            }
            return true;
        }

        // The connections go to a closed port of this machine.
        private static PlayerFolder LocalPlayerFolder()
        {
            var folder = new PlayerFolder();
            folder.WriteEncrypted("download/" + PlayerData.Serial + ".param", PlayerData.Param("ServerURL=http://127.0.0.1:9/"));
            return folder;
        }

        // The icon sits at the right end of trayer's panel; its menu opens to the left of the click.
        private static void TrayMenu(int itemY)
        {
            // The screen is 1024 wide and trayer's panel is 24 high, so (1010, 12) is the middle
            // of the panel's right end, where the icon sits; button 3 opens its context menu.
            RunTool("xdotool", "mousemove 1010 12 click 3");
            // The pause gives the menu time to appear before the second click lands on it.
            Thread.Sleep(1000);
            // x 900 lies to the left of the click, inside the menu; itemY picks the entry: 25 is
            // the entry that toggles the window, 54 the one that ends the process.
            RunTool("xdotool", "mousemove 900 " + itemY + " click 1");
        }

        [Fact]
        public void TrayMenuTogglesMainWindowAndQuitEndsTheProcess()
        {
            // The using blocks start trayer before the player and dispose of it after the player,
            // so the tray panel is there for the whole run.
            using (var tray = new RunningProgram("/usr/bin/trayer", "--edge top --align right --widthtype request --height 24", "/tmp", null, false))
            using (var folder = LocalPlayerFolder())
            using (var player = RunningProgram.Player(folder))
            {
                Assert.True(player.WaitFor("Startup|Main window loaded", 60), player.Output);
                Assert.True(WaitUntil(() => IsShown("Home")));

                // The same entry at y 25 hides the window when it is shown and shows it when it is
                // hidden; the player's log line tells which action ran.
                TrayMenu(25);
                Assert.True(player.WaitFor("TrayMenu|Hide Application"));
                Assert.True(WaitUntil(() => !IsShown("Home")));

                TrayMenu(25);
                Assert.True(player.WaitFor("TrayMenu|Show Application"));
                Assert.True(WaitUntil(() => IsShown("Home")));

                TrayMenu(54);
                // Ending through the menu must close both channel forms, and each one logs its
                // stop line.
                Assert.True(player.WaitForExit(30), player.Output);
                Assert.Contains("Stop|Channel A - Form is closed", player.Output);
                Assert.Contains("Stop|Channel B - Form is closed", player.Output);
            }
        }

        [Fact]
        public void HideMusicPlayerKeepsMainWindowHidden()
        {
            using (var folder = new PlayerFolder())
            {
                folder.WriteEncrypted("download/" + PlayerData.Serial + ".param", PlayerData.Param("HideMusicPlayer=1", "ServerURL=http://127.0.0.1:9/"));
                using (var player = RunningProgram.Player(folder))
                {
                    Assert.True(player.WaitFor("Startup|Main window loaded", 60), player.Output);
                    // The second's wait leaves time for a window that shows late to appear before
                    // the negative check.
                    Thread.Sleep(1000);
                    Assert.False(IsShown("Home"));
                }
            }
        }

        [Fact]
        public void SecondStartLeavesFirstRunningAndShowsMessageInIt()
        {
            using (var folder = LocalPlayerFolder())
            using (var first = RunningProgram.Player(folder))
            {
                Assert.True(first.WaitFor("Startup|Main window loaded", 60), first.Output);
                // No "OK" window exists before the second start, so the one awaited below comes
                // from that start.
                Assert.False(IsShown("OK"));
                using (var second = RunningProgram.Player(folder))
                {
                    Assert.True(second.WaitForExit(30));
                    // The second process exits without ever reaching the application start step.
                    Assert.DoesNotContain("Startup|Start Application", second.Output);
                }
                Assert.True(WaitUntil(() => IsShown("OK")), "no message box");
                Assert.False(first.HasExited);
            }
        }
    }
}
