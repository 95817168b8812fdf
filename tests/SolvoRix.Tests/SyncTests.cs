/*
 * Tests the player's server connection, media download, log reports, buffering and connection
 * scheduling. Some tests run the player against a local PlayerServerHost; others call Global,
 * SystemParam, DownloadMedia and buffer code in this process. Helpers build param files with
 * chosen time stamps, place files on the server or locally with an old write time, gather the
 * reports the server received, and poll for conditions. In-process tests first call InProcess,
 * which loads a param file through Global.InitSystemVariables, so they share Global's static
 * state. Scheduling tests set Global.SysParam directly and compare the times the code computes
 * with times derived in the test.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace SolvoRix.Tests
{
    /// <summary>A connection (DownloadManager.MakeConnection) against the player service stand-in, and the rules it rests on.</summary>
    public class SyncTests
    {
        static readonly string Serial = PlayerData.Serial;
        /// <summary>
        /// Read anew on every use rather than fixed once.
        /// </summary>
        static string Today { get { return PlayerData.Day(DateTime.Now); } }

        /// <summary>A param file whose lines carry the given time stamp (a newer stamp marks a changed value).</summary>
        static string Param(DateTime stamp, params string[] nameValues)
        {
            // Every line, PlayerSerialNumber first, gets the same stamp prefix and a newline, and
            // #End closes the file. For example, Param(t, "A=1") gives two stamped lines and then
            // #End.
            return string.Concat(new[] { "PlayerSerialNumber=" + Serial }.Concat(nameValues)
                .Select(l => PlayerData.Stamp(stamp) + "|" + l + "\n")) + "#End\n";
        }

        static void Serve(PlayerServerHost server, string path, string text)
        {
            // Server files are written as given, without the encryption the local copies get
            // through WriteEncrypted.
            File.WriteAllText(server.PathOf(path), text);
        }

        /// <summary>A local file in the player's format, a day old (older than what the server has).</summary>
        static void Local(PlayerFolder folder, string path, string text)
        {
            folder.WriteEncrypted(path, text);
            // Moving the write time a day back makes the local copy older than any file the server
            // has just written, so the server copy counts as newer.
            File.SetLastWriteTime(folder.PathOf(path), DateTime.Now.AddDays(-1));
        }

        static string Reports(PlayerServerHost server, string prefix)
        {
            string folder = Path.Combine(server.Content, "reports");
            // Returns an empty string when nothing was uploaded, so Directory.GetFiles is never
            // called on a missing folder.
            if (!Directory.Exists(folder)) return "";
            // Reports for one prefix are joined in file-name order, so a test can search all
            // uploads at once.
            return string.Join("\n", Directory.GetFiles(folder, prefix + "_*.log").OrderBy(f => f).Select(File.ReadAllText));
        }

        static bool WaitUntil(Func<bool> condition, int seconds)
        {
            var watch = Stopwatch.StartNew();
            // Polls every 100 ms. Returns true as soon as the condition holds, and false once more
            // than the given seconds pass with it still false.
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds) return false;
                Thread.Sleep(100);
            }
            return true;
        }

        /// <summary>Global set up from a param file in the folder, as the player does at start.</summary>
        static void InProcess(PlayerFolder folder, params string[] nameValues)
        {
            folder.UseInProcess();
            // The WMI log path is given through an environment variable, pointing into the temp
            // folder, before initialisation reads the settings.
            Environment.SetEnvironmentVariable("SOLVORIX_WMI_LOG", Path.Combine(Path.GetTempPath(), "solvorix-tests-wmi.log"));
            // The param file must exist before InitSystemVariables runs, and that call must
            // succeed for the test to go on.
            folder.WriteEncrypted("download/" + Serial + ".param", PlayerData.Param(nameValues));
            Assert.True(Global.InitSystemVariables());
        }

        [Fact]
        public void StartupConnectionInstallsFilesAndMediaUploadsLogsAndBuffersZoneA()
        {
            using (var folder = new PlayerFolder())
            using (var server = new PlayerServerHost())
            {
                // The local param is a day old in both stamps and write time and names fail1.m3u
                // as the failover playlist. The server's newer copy names fail2.m3u, so fail1.m3u
                // and its song must be removed.
                Local(folder, "download/" + Serial + ".param", Param(DateTime.Now.AddDays(-1),
                    "ServerURL=" + server.Url, "LogFileType=full", "FailoverPlaylist=fail1.m3u"));
                folder.WriteEncrypted("Playlists/fail1.m3u", "#EXTINF:10|0,Old <X> [US]\n901.mp3\n");
                File.WriteAllBytes(folder.PathOf("Mp3s/901.mp3"), PlayerData.Mp3(1));

                // Event list A waits until one second past midnight, then plays pop1.m3u to the
                // end of the day. Event list B plays pop2.m3u.
                string evtA = "#" + Today + "\nWaitUntil -t \"00:00:01\"\nPlayFromList \"pop1.m3u\" -d -t \"23:59:59\"\n#end\n#End\n";
                string evtB = "#" + Today + "\nPlayFromList \"pop2.m3u\" -d -t \"23:59:59\"\n#end\n#End\n";
                string m3u = "#M3UTITLE: \"Pop\"\n#EXTINF:20|1,One <A> [US]\n101.mp3\n#End\n";
                Serve(server, Serial + ".param", Param(DateTime.Now, "ServerURL=" + server.Url, "LogFileType=full", "FailoverPlaylist=fail2.m3u"));
                Serve(server, Serial + "_A.evt", evtA);
                Serve(server, Serial + "_B.evt", evtB);
                // The download list asks for two songs marked -v, three playlists, the companion
                // s3u of pop1, one album art, and an undated message file, each dated line
                // carrying today.
                Serve(server, Serial + ".dnld", string.Format("101.mp3 -v -d \"{0}\"\n201.mp3 -v -d \"{0}\"\npop1.m3u -d \"{0}\"\npop1.s3u -d \"{0}\"\n" +
                    "pop2.m3u -d \"{0}\"\n101.jpg -v -d \"{0}\"\nMsg_hi.mp3\n#End\n", Today));
                Serve(server, "master/pop1.m3u", m3u);
                // The s3u ties song 101 to the album art 101.jpg.
                Serve(server, "master/pop1.s3u", "<PLpop1><S101><Ending>1</Ending><AlbumArt>101.jpg</AlbumArt></S101></PLpop1>\n#End\n");
                Serve(server, "master/pop2.m3u", "#EXTINF:20|0,Two <B> [US]\n201.mp3\n#End\n");
                // Songs marked -v are served from master/EMaster, the undated message from
                // master/Master, and album art from master/Songs_Images.
                File.WriteAllBytes(server.PathOf("master/EMaster/101.mp3"), PlayerData.Mp3(20));
                File.WriteAllBytes(server.PathOf("master/EMaster/201.mp3"), PlayerData.Mp3(20));
                File.WriteAllBytes(server.PathOf("master/Master/Msg_hi.mp3"), PlayerData.Mp3(2));
                File.WriteAllBytes(server.PathOf("master/Songs_Images/101.jpg"), new byte[] { 0xFF, 0xD8, 1, 2, 0xFF, 0xD9 });

                using (var player = RunningProgram.Player(folder))
                {
                    // MakeConnection|Stop marks the end of the startup connection, and all later
                    // checks read its results.
                    Assert.True(player.WaitFor("MakeConnection|Stop", 60), player.Output);
                    Assert.Contains("CurrentDownloadThreadname = Startup", player.Output);

                    // Settings, event lists and download list installed; channels told to restart.
                    Assert.Contains("FailoverPlaylist=fail2.m3u", folder.ReadEncrypted("download/" + Serial + ".param"));
                    Assert.Equal(evtA, folder.ReadEncrypted("download/" + Serial + "_A.evt"));
                    Assert.Equal(evtB, folder.ReadEncrypted("download/" + Serial + "_B.evt"));
                    Assert.Contains("Msg_hi.mp3", folder.ReadEncrypted("download/" + Serial + ".dnld"));
                    Assert.Contains("New EventListB - Restart Channel B", player.Output);

                    // Media of the list; the old failover playlist and its song removed.
                    foreach (string file in new[] { "Mp3s/101.mp3", "Mp3s/201.mp3", "Playlists/pop1.s3u", "Playlists/pop2.m3u" })
                        Assert.True(File.Exists(folder.PathOf(file)), file);
                    // The decrypted playlist must equal the served text exactly, including its
                    // title line and the |1 on the track line.
                    Assert.Equal(m3u, folder.ReadEncrypted("Playlists/pop1.m3u"));
                    Assert.Equal(File.ReadAllBytes(server.PathOf("master/Master/Msg_hi.mp3")), File.ReadAllBytes(folder.PathOf("Mp3s/Msg_hi.mp3")));
                    // Album art lands in Mp3s beside the songs, six bytes as served.
                    Assert.Equal(6, new FileInfo(folder.PathOf("Mp3s/101.jpg")).Length);
                    Assert.False(File.Exists(folder.PathOf("Playlists/fail1.m3u")));
                    Assert.False(File.Exists(folder.PathOf("Mp3s/901.mp3")));

                    // System time asked from the server and handed to SetLocalTime.
                    Assert.Contains("kernel32|SetLocalTime", File.ReadAllText(folder.PathOf("stubs.log")));

                    // Log reports reached the server (header, logs, footer) and the local logs were cleared.
                    string reports = Reports(server, Serial);
                    // The serial's reports must carry the header, start, installation, time sync
                    // and download lines, and the closing line. The appoutput reports carry the
                    // player's own output.
                    foreach (string text in new[] { "#PlayerSerialNumber=" + Serial, "SUCCESS:SolvoRix Started", "SUCCESS:" + Serial + "_A.evt File Installation",
                        "Synchronous system time", "SUCCESS:Downloaded 101.mp3", "Player log file successfully prepared" })
                        Assert.Contains(text, reports);
                    Assert.Contains("MakeConnection|Downloading Sysparam file", Reports(server, "appoutput"));
                    // After the upload, the SysParam, UpdtLst and DwnldLst logs must be empty.
                    foreach (string log in new[] { "SysParam.log", "UpdtLst.log", "DwnldLst.log" })
                        Assert.Empty(folder.ReadLog(log));

                    // Zone A's licensed track is fetched into memory and played from there.
                    Assert.True(player.WaitFor("Channel A|Playing [pop1.m3u - 101.mp3] from buffer", 30), player.Output);
                    Assert.Contains("Buffering|Stored In Buffer [pop1.m3u - 101.mp3]", player.Output);
                }
            }
        }

        [Fact]
        public void EventListWithoutEndMissingFileAndOlderFileLeaveLocalFilesAlone()
        {
            using (var folder = new PlayerFolder())
            using (var server = new PlayerServerHost())
            {
                // Both local lists end with #End. The served event list A lacks the final #End,
                // and the server has no event list B. The served download list is dated two days
                // back, older than the local copy at one day back.
                string localA = "#" + Today + "\nPlayFromList \"a.m3u\" -d -t \"23:59:59\"\n#end\n#End\n";
                string localList = "Msg_1.mp3\n#End\n";
                Local(folder, "download/" + Serial + ".param", PlayerData.Param("ServerURL=" + server.Url));
                Local(folder, "download/" + Serial + "_A.evt", localA);
                Local(folder, "download/" + Serial + ".dnld", localList);
                Serve(server, Serial + ".param", PlayerData.Param("ServerURL=" + server.Url));
                Serve(server, Serial + "_A.evt", "#" + Today + "\nPlayFromList \"b.m3u\" -d -t \"23:59:59\"\n#end\n");
                Serve(server, Serial + ".dnld", "Msg_2.mp3\n#End\n");
                File.SetLastWriteTime(server.PathOf(Serial + ".dnld"), DateTime.Now.AddDays(-2));

                using (var player = RunningProgram.Player(folder))
                {
                    Assert.True(player.WaitFor("MakeConnection|Stop", 60), player.Output);
                    string reports = Reports(server, Serial);

                    // The incomplete list fails the integrity check, and the local list A stays as
                    // it was.
                    Assert.Equal(localA, folder.ReadEncrypted("download/" + Serial + "_A.evt"));
                    Assert.Contains("ERROR:" + Serial + "_A.evt File Integrity", reports);

                    // A list missing on the server is reported in the output and the reports, and
                    // no local B file appears.
                    Assert.Contains("EventListB Error: ERROR: " + server.Url + Serial + "_B.evt Not present on server", player.Output);
                    Assert.Contains("ERROR:" + Serial + "_B.evt File not present", reports);
                    Assert.False(File.Exists(folder.PathOf("download/" + Serial + "_B.evt")));

                    // An older download list counts as success, marked not newer, and the local
                    // copy stays unchanged.
                    Assert.Contains("Downloadlist not newer", player.Output);
                    Assert.Contains("SUCCESS:" + Serial + ".dnld File not newer", reports);
                    Assert.Equal(localList, folder.ReadEncrypted("download/" + Serial + ".dnld"));
                }
            }
        }

        [Fact]
        public void UnknownSerialIsRefusedAndRetriedEveryFiveSecondsWithoutGoingOn()
        {
            using (var folder = new PlayerFolder())
            using (var server = new PlayerServerHost())
            {
                // No server files are prepared for this serial. The test expects the log upload to
                // be refused with the invalid security key message.
                folder.WriteEncrypted("download/" + Serial + ".param", PlayerData.Param("ServerURL=" + server.Url));
                const string Refused = "MakeConnection|Player Log upload Error: Invalid security key";
                using (var player = RunningProgram.Player(folder))
                {
                    // Waits up to 40 seconds for two refusals, then reads the first 19 characters
                    // of each as MM-dd-yyyy:HH:mm:ss.
                    Assert.True(WaitUntil(() => player.Lines.Count(l => l.Contains(Refused)) >= 2, 40), player.Output);
                    DateTime[] times = player.Lines.Where(l => l.Contains(Refused)).Take(2)
                        .Select(l => DateTime.ParseExact(l.Substring(0, 19), "MM-dd-yyyy:HH:mm:ss", null)).ToArray();
                    // Refusals 5 to 8 seconds apart show a quick retry. No param request and no
                    // reports folder show that the connection stops at the refusal, while the
                    // start line stays in the local SysParam log.
                    Assert.InRange((times[1] - times[0]).TotalSeconds, 5, 8);
                    Assert.DoesNotContain(".param", server.Requests);
                    Assert.False(Directory.Exists(Path.Combine(server.Content, "reports")));
                    Assert.Contains(folder.ReadLog("SysParam.log"), l => l.Contains("SUCCESS:SolvoRix Started"));
                }
            }
        }

        [Fact]
        public void FailedTestConnectionIsLoggedAndGoesNoFurther()
        {
            // Port 0 lets the system pick a free port, and stopping the listener leaves nothing
            // there, so the player's test connection fails.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var folder = new PlayerFolder())
            {
                folder.WriteEncrypted("download/" + Serial + ".param", PlayerData.Param("ServerURL=http://127.0.0.1:" + port + "/"));
                using (var player = RunningProgram.Player(folder))
                {
                    Assert.True(player.WaitFor("MakeConnection|No Network, Retry after 5 minutes", 60), player.Output);
                    // The two-second wait gives the player time to wrongly go on to log
                    // preparation before the check.
                    Thread.Sleep(2000);
                    Assert.DoesNotContain("Preparing Player Log", player.Output);
                    Assert.Contains(folder.ReadLog("UpdtLst.log"), l => l.EndsWith("|Update Routine|Connection Failed"));
                }
            }
        }

        [Theory]
        [InlineData("1")]
        [InlineData("0")]
        public void OutsideAdvertisementWindowRestrictAllTrafficStopsEverythingElseOnlyTheSettings(string restrictAll)
        {
            using (var folder = new PlayerFolder())
            using (var server = new PlayerServerHost())
            {
                // A one-minute window two hours from now.
                string[] param = { "ServerURL=" + server.Url, "ApplyAdvUpdateControl=1", "RestrictAllTraffic=" + restrictAll,
                    "AdvSyncTime=" + DateTime.Now.AddHours(2).ToString("HH:mm"), "AdvSyncInterval=24", "AdvMaxDownloadTime=1 minutes" };
                folder.WriteEncrypted("download/" + Serial + ".param", PlayerData.Param(param));
                Serve(server, Serial + ".param", PlayerData.Param(param));
                Serve(server, Serial + "_A.evt", "#" + Today + "\n#end\n#End\n");
                using (var player = RunningProgram.Player(folder))
                {
                    // With RestrictAllTraffic=1, the startup thread must skip every transfer, even
                    // the test connection. With 0, it fetches only the param file and no event
                    // list.
                    if (restrictAll == "1")
                    {
                        Assert.True(player.WaitFor("RestrictAllTraffic=1. Nothing download & upload in Startup thread", 60), player.Output);
                        Thread.Sleep(2000);
                        Assert.DoesNotContain("testconnection", server.Requests);
                    }
                    else
                    {
                        Assert.True(player.WaitFor("MakeConnection|Stop", 60), player.Output);
                        Assert.Contains("GET /" + Serial + ".param 200", server.Requests);
                        Assert.DoesNotContain("_A.evt", server.Requests);
                        Assert.Contains("Not download EVT, DNLD and Media in Startup thread", player.Output);
                    }
                }
            }
        }

        [Theory]
        [InlineData("1", "0", new[] { "|SNGA|101.mp3|Played [pop1.m3u]", "|PMPA|Msg_1.mp3|Played" })]
        [InlineData("0", "1", new[] { "|SNGA|101.mp3|Played [pop1.m3u]" })]
        public void LogReportTakesChannelLinesByIncludeFlags(string all, string playlists, string[] expected)
        {
            using (var folder = new PlayerFolder())
            {
                // Song-file inclusion is off in both cases. IncludeAllFiles=1 must add the message
                // line, while IncludePlaylistFiles=1 alone keeps only the song played from a
                // playlist.
                InProcess(folder, "IncludeAllFiles=" + all, "IncludePlaylistFiles=" + playlists, "IncludeSongFiles=0");
                SystemLogs.WriteSongLogs('A', "101.mp3", "Played [pop1.m3u]");
                SystemLogs.WriteMessageLogs('A', "Msg_1.mp3", "Played");

                // Each non-blank report line is decrypted with the log key, and Substring(19)
                // below drops its 19-character time stamp.
                string[] report = SystemLogs.PrepareSystemLogs().ToString().Split('\n').Where(l => l.Trim() != "")
                    .Select(l => AppCryptography.DecryptInString(SystemLogs.UniqueKeyForLogFiles, l.Trim())).ToArray();

                Assert.Equal(expected, report.Where(l => l.Contains("|SNGA|") || l.Contains("|PMPA|")).Select(l => l.Substring(19)));
                // Preparing the report empties the channel A event log.
                Assert.Empty(folder.ReadLog("EventLst_A.log"));
            }
        }

        [Fact]
        public void OverDiskLimitFreesFiveFilesNotInTheListAndStopsDownloading()
        {
            using (var folder = new PlayerFolder())
            {
                // PlayerSongFileLimit=0 puts the disk over the limit from the start.
                InProcess(folder, "PlayerSongFileLimit=0");
                // Seven old files are absent from the download list. keep.mp3 is listed with
                // yesterday's date, and new.mp3 with today's.
                for (int i = 1; i <= 7; i++) File.WriteAllBytes(folder.PathOf("Mp3s/old" + i + ".mp3"), PlayerData.Mp3(1));
                File.WriteAllBytes(folder.PathOf("Mp3s/keep.mp3"), PlayerData.Mp3(1));
                folder.WriteEncrypted("download/" + Serial + ".dnld", "keep.mp3 -v -d \"" + PlayerData.Day(DateTime.Now.AddDays(-1)) +
                    "\"\nnew.mp3 -v -d \"" + Today + "\"\n#End\n");
                // The log string is reset so that the message found below comes from this call.
                Global.MakeConnectionLogString = new StringBuilder();

                DownloadMedia.DownloadFiles(true);

                // Five unlisted files are deleted, leaving two of seven. keep.mp3 stays, and
                // new.mp3 is not fetched.
                Assert.Equal(2, Directory.GetFiles(folder.PathOf("Mp3s"), "old*.mp3").Length);
                Assert.True(File.Exists(folder.PathOf("Mp3s/keep.mp3")));
                Assert.False(File.Exists(folder.PathOf("Mp3s/new.mp3")));
                Assert.Contains("Insufficient memory in disk.", Global.MakeConnectionLogString.ToString());
            }
        }

        [Fact]
        public void ZoneABufferTakesLicensedTracksUpToTheBufferLimit()
        {
            using (var folder = new PlayerFolder())
            using (var server = new PlayerServerHost())
            {
                InProcess(folder, "ServerURL=" + server.Url, "StreamingSize=1");
                // StreamingSize=1 gives the 87-second limit that the trace below counts against.
                Assert.Equal(87, Global.BufferLimitInSeconds);
                // First a list whose lines carry no licence flag: nothing of it counts or can be buffered.
                folder.WriteEncrypted("download/" + Serial + "_A.evt", "#" + Today + "\nPlayFromList \"bare.m3u\" -d -t \"" + PlayerData.Clock(DateTime.Now.AddMinutes(2)) +
                    "\"\nPlayFromList \"big.m3u\" -d -t \"23:59:59\"\n#end\n");
                folder.WriteEncrypted("Playlists/bare.m3u", "#EXTINF:30,Bare <A> [US]\n401.mp3\n");
                var m3u = new StringBuilder();
                for (int i = 1; i <= 5; i++)
                {
                    // Builds five 30-second tracks: 302 carries |0, track 3 is named 303_b, and
                    // all others carry |1. Every file is placed on the server.
                    string name = "30" + i + (i == 3 ? "_b" : "");
                    m3u.Append("#EXTINF:30|" + (i == 2 ? 0 : 1) + ",T" + i + " <A> [US]\n" + name + ".mp3\n");
                    File.WriteAllBytes(server.PathOf("master/EMaster/" + name + ".mp3"), PlayerData.Mp3(1));
                }
                folder.WriteEncrypted("Playlists/big.m3u", m3u.ToString());
                // The finally block stops the buffer thread, so a failing assertion leaves no
                // running thread in the shared state.
                try
                {
                    BufferEventManager.StartBuffering();
                    Assert.True(Global.ObjBufferThread.Join(30000));
                    // 301 (30 s), 302 unlicensed (plays, not buffered), 303_b (60 s), 304 (90 s >= 87): stop.
                    Assert.Equal(new[] { "big.m3u_301.mp3", "big.m3u_303_b.mp3", "big.m3u_304.mp3" },
                        Global.BufferEventList.Keys.Cast<string>().OrderBy(k => k));
                    // 305 is never requested because the limit was already reached, and 302
                    // because it carries |0.
                    Assert.DoesNotContain("305.mp3", server.Requests);
                    Assert.DoesNotContain("302.mp3", server.Requests);

                    // A streaming size of 0 leaves no room: nothing is buffered.
                    InProcess(folder, "ServerURL=" + server.Url, "StreamingSize=0");
                    BufferEventManager.StartBuffering();
                    Assert.True(Global.ObjBufferThread.Join(30000));
                    Assert.Empty(Global.BufferEventList);
                }
                finally { Global.StopBufferThread(true); }
            }
        }

        /// <summary>
        /// The given day's date plus a clock time such as 23:59.
        /// </summary>
        static DateTime At(DateTime day, string time) { return day.Date + TimeSpan.Parse(time); }

        [Theory]
        [InlineData("00:00", "1.5")]
        [InlineData("23:59", "24")]
        public void ValidateStandardTimeTakesFirstSlotNotYetDue(string updateTime, string intervalHours)
        {
            // The expected slot steps from today's UpdateTime by ConnectionInterval hours until it
            // is not before now. For example, 00:00 and 1.5 at 10:20 gives 10:30. The expected
            // daily time is today's UpdateTime if still ahead, else tomorrow's.
            Global.SysParam = new NameValueCollection { { "UpdateTime", updateTime }, { "ConnectionInterval", intervalHours } };
            DateTime now = DateTime.Now, first = At(now, updateTime), slot = first;
            while (slot < now) slot = slot.AddMinutes((double)decimal.Parse(intervalHours) * 60);

            SystemParam.ValidateStandardTime();

            Assert.Equal(slot, Global.IntervalConnectionStartTime);
            Assert.Equal(first > now ? first : first.AddDays(1), Global.AutoConnectionStartTime);
        }

        [Theory]
        [InlineData("24", "1440 minutes")]
        [InlineData("1", "1 minutes")]
        public void ValidateAdvTimeFindsTheWindowOrTheNextSlot(string intervalHours, string maxDownload)
        {
            Global.SysParam = new NameValueCollection { { "ApplyAdvUpdateControl", "1" }, { "AdvSyncTime", "00:00" },
                { "AdvSyncInterval", intervalHours }, { "AdvMaxDownloadTime", maxDownload } };
            Global.IsAdvConnectionStart = Global.IsAlreadySetAdvEndTime = false;
            // A window equal to the step is cut by one minute. The slot is the first window from
            // midnight that has not ended; for example, a step of 60 and a window of 1 at 10:20
            // gives 11:00, which has not begun, so inside is false.
            int step = int.Parse(intervalHours) * 60, window = int.Parse(maxDownload.Split(' ')[0]);
            if (window == step) window--;
            DateTime now = DateTime.Now, slot = now.Date;
            while (slot.AddMinutes(window) <= now) slot = slot.AddMinutes(step);
            bool inside = slot <= now;
            string name = "Startup";

            SystemParam.ValidateAdvTime(ref name);

            // Inside the window, the name becomes AdvUpdatetime and the next slot is one step on.
            // Outside, the name stays Startup and the next slot is the coming window.
            Assert.Equal(inside ? "AdvUpdatetime" : "Startup", name);
            Assert.Equal(inside, Global.IsAdvConnectionStart);
            Assert.Equal(inside ? slot.AddMinutes(step) : slot, Global.AdvIntervalConnectionStartTime);
            if (inside) Assert.Equal(slot.AddMinutes(window), Global.AdvAutoConnectionEndTime);
            Assert.Equal(now.Date.AddDays(1), Global.AdvAutoConnectionStartTime);

            // With the control off, the advertisement interval time is set more than a day into
            // the past.
            Global.SysParam["ApplyAdvUpdateControl"] = "0";
            SystemParam.ValidateAdvTime(ref name);
            Assert.True(Global.AdvIntervalConnectionStartTime < now.AddDays(-1));
        }

        [Theory]
        [InlineData("00:00", "1")]
        [InlineData("12:00", "6")]
        [InlineData("23:59", "24")]
        public void SetStdConnctionStartTimeTakesTheEarlierOfNextIntervalAndDailyTime(string updateTime, string intervalHours)
        {
            Global.SysParam = new NameValueCollection { { "UpdateTime", updateTime }, { "ConnectionInterval", intervalHours } };
            // started is now cut to the minute. The expected time is the earlier of started plus
            // the interval and the next daily UpdateTime; for example, 12:00 and 6 at 14:30 gives
            // 20:30, before tomorrow's 12:00.
            DateTime now = DateTime.Now, started = now.Date.AddHours(now.Hour).AddMinutes(now.Minute), daily = At(now, updateTime);
            if (daily < now) daily = daily.AddDays(1);
            DateTime nextInterval = started.AddHours(int.Parse(intervalHours));
            Global.IntervalConnectionStartTime = started;

            SystemParam.SetStdConnctionStartTime();

            Assert.Equal(daily, Global.AutoConnectionStartTime);
            Assert.Equal(nextInterval < daily ? nextInterval : daily, Global.IntervalConnectionStartTime);
        }
        [Fact]
        public void RunNeedingNoPlaylistsAfterOneThatDownloadedSomeRestartsBufferingForANewEventListA()
        {
            using (var folder = new PlayerFolder())
            using (var server = new PlayerServerHost())
            {
                InProcess(folder, "ServerURL=" + server.Url);
                folder.WriteEncrypted("download/" + Serial + "_A.evt", "#" + Today + "\n#end\n#End\n");
                Serve(server, "master/p1.m3u", "#EXTINF:20|1,One <A> [US]\n101.mp3\n#End\n");
                folder.WriteEncrypted("download/" + Serial + ".dnld", "p1.m3u -d \"" + Today + "\"\n#End\n");
                Global.MakeConnectionLogString = new StringBuilder();
                Global.KillBufferThread = false;
                try
                {
                    DownloadMedia.DownloadFiles(true);
                    Assert.True(File.Exists(folder.PathOf("Playlists/p1.m3u")));
                    // The first run installs p1.m3u, and any buffer thread it started is awaited,
                    // so a live thread after the second run must be new.
                    Thread first = Global.ObjBufferThread;
                    Assert.True(first == null || first.Join(30000));

                    // The next connection brings a new event list A and a download list without playlists.
                    folder.WriteEncrypted("download/" + Serial + ".dnld", "#End\n");
                    // A new event list A, with a download list naming no playlists, must still
                    // start a new buffer thread. The finally block clears the flag and stops the
                    // thread, both shared statics.
                    Global.ChannelAEventListUpdated = true;
                    DownloadMedia.DownloadFiles(true);

                    Assert.NotNull(Global.ObjBufferThread);
                    Assert.NotSame(first, Global.ObjBufferThread);
                }
                finally { Global.ChannelAEventListUpdated = false; Global.StopBufferThread(true); }
            }
        }

        [Fact]
        public void NonNumericStreamingSizesKeepTheBufferLimitOfTheStandardSize()
        {
            using (var folder = new PlayerFolder())
            {
                InProcess(folder, "StreamingSize=abc");
                // A non-numeric StreamingSize keeps the standard limit, 100 * 87. A non-numeric
                // AdvStreamingSize keeps the limit of StreamingSize=1.
                Assert.Equal(100 * 87, Global.BufferLimitInSeconds);

                InProcess(folder, "StreamingSize=1", "ApplyAdvUpdateControl=1", "AdvStreamingSize=abc");
                Assert.Equal(87, Global.BufferLimitInSeconds);
            }
        }

        [Fact]
        public void ZeroIntervalsPassedTodayScheduleTheNextConnectionsTomorrow()
        {
            Global.SysParam = new NameValueCollection { { "UpdateTime", "00:00" }, { "ConnectionInterval", "0" }, { "ApplyAdvUpdateControl", "1" },
                { "AdvSyncTime", "00:00" }, { "AdvSyncInterval", "0" }, { "AdvMaxDownloadTime", "1 minutes" } };
            Global.IsAdvConnectionStart = Global.IsAlreadySetAdvEndTime = false;
            string name = "Startup";
            // The calls run on a background thread with a 20-second join. A call that never
            // returns is aborted, failing the test instead of hanging it.
            var call = new Thread(() => { SystemParam.ValidateAdvTime(ref name); SystemParam.ValidateStandardTime(); }) { IsBackground = true };
            call.Start();
            bool returned = call.Join(20000);
            if (!returned) call.Abort();

            Assert.True(returned, "the schedule did not return");
            // With zero intervals, both next times fall on the coming midnight.
            Assert.Equal(DateTime.Now.Date.AddDays(1), Global.IntervalConnectionStartTime);
            Assert.Equal(DateTime.Now.Date.AddDays(1), Global.AdvIntervalConnectionStartTime);
        }

        [Fact]
        public void AdvWindowEndIsSetWithoutAdvSyncInterval()
        {
            Global.SysParam = new NameValueCollection { { "ApplyAdvUpdateControl", "1" }, { "AdvSyncTime", "00:00" }, { "AdvMaxDownloadTime", "1440 minutes" } };
            // AdvSyncInterval is left out and the end is reset to MinValue, so only
            // SetAdvConnectionEndTime can bring it into range.
            Global.AdvAutoConnectionEndTime = DateTime.MinValue;

            SystemParam.SetAdvConnectionEndTime();

            // The interval taken as 24 hours cuts a window of the same length by a minute.
            Assert.InRange(Global.AdvAutoConnectionEndTime, DateTime.Now, DateTime.Now.AddMinutes(1439));
        }

        [Fact]
        public void DownloadReplacesALongerLeftoverTempFileOfTheSameName()
        {
            using (var folder = new PlayerFolder())
            using (var server = new PlayerServerHost())
            {
                InProcess(folder, "ServerURL=" + server.Url);
                byte[] art = { 0xFF, 0xD8, 1, 2, 0xFF, 0xD9 };
                File.WriteAllBytes(server.PathOf("master/Songs_Images/101.jpg"), art);
                // A 4096-byte file of the same name in temp must not survive. Mp3s/101.jpg must
                // equal the six served bytes.
                File.WriteAllBytes(folder.PathOf("temp/101.jpg"), new byte[4096]);

                new DownloadAlbumArt { AlbumArt = "101.jpg", Mp3Name = "101.mp3" }.Download();

                Assert.Equal(art, File.ReadAllBytes(folder.PathOf("Mp3s/101.jpg")));
            }
        }

        [Fact]
        public void RemoteFileCheckThroughAProxyWithoutPortUsesTheDefaultPort()
        {
            using (var folder = new PlayerFolder())
            {
                InProcess(folder, "ProxyIP=127.0.0.1");
                // Only ProxyIP is given, so ProxyPort reads as an empty string after
                // initialisation.
                Assert.Equal("", Global.SysParam["ProxyPort"]);

                // Either result prefix passes, so the check is that the call returns a result
                // rather than throwing on the empty port.
                Assert.Matches("^(Success|ERROR: )", DownloadManager.CheckRemoteFileExist("http://127.0.0.1:1/x.zip"));
            }
        }
    }
}
