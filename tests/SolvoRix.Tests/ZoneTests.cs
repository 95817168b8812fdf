/*
 * Builds a player folder holding a day's schedule for zones A and B and for the visual list 'V':
 * encrypted param, event lists, playlists and track files. It then starts the player and reads
 * back what it did from stubs.log, where the winmm commands are recorded. ZoneRun writes every
 * file before Start. The visual tests also rewrite an event list while the player runs, to change
 * the schedule mid-run. Mci and Plays filter the log by command prefix, so the tests can assert on
 * volumes, channel sides, trim points and play order. HomeTabTests runs the Home tab and a
 * ChannelA form inside the test process instead, and raises the button clicks through reflection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SolvoRix.Tests
{
    /// <summary>
    /// A player folder with a day's schedule for the zones: param, event lists, playlists and tracks,
    /// then the player started as a user does; what it played is read back from stubs.log.
    /// </summary>
    public sealed class ZoneRun : IDisposable
    {
        public readonly PlayerFolder Folder = new PlayerFolder();
        public RunningProgram Player;

        public ZoneRun(params string[] param)
        {
            // The loopback ServerURL comes first; the caller's param lines follow it in the order
            // given.
            Folder.WriteEncrypted("download/" + PlayerData.Serial + ".param",
                PlayerData.Param(new[] { "ServerURL=http://127.0.0.1:1/" }.Concat(param).ToArray()));
        }

        /// <summary>Clock time so many seconds from now.</summary>
        public static string At(int seconds) { return PlayerData.Clock(DateTime.Now.AddSeconds(seconds)); }

        /// <summary>
        /// Builds an event line that plays the list until the clock time that many seconds from
        /// now; the tests pass 600 so the list covers the whole run.
        /// </summary>
        public static string List(string m3u, int seconds) { return "PlayFromList \"" + m3u + "\" -d -t \"" + At(seconds) + "\""; }

        /// <summary>Today's section of the zone's event list (or of the visual list, zone 'V').</summary>
        public void Evt(char zone, params string[] lines)
        {
            // Each call replaces the whole file, so calling it again while the player runs swaps
            // the schedule; with no lines it leaves an empty section for today.
            Folder.WriteEncrypted("download/" + PlayerData.Serial + "_" + zone + ".evt",
                "#" + PlayerData.Day(DateTime.Now) + "\n" + string.Join("\n", lines) + "\n#end\n");
        }

        /// <summary>A playlist; each track is "file|seconds|license,Title &lt;Artist&gt; [countries]".</summary>
        public void M3u(string name, string s3u, params string[] tracks)
        {
            var sb = new StringBuilder("#M3UTITLE: \"List " + name + "\"\n");
            foreach (string track in tracks)
            {
                // The split is made at the first '|' only, so "1001.mp3|1|0,First <Ann> [US]"
                // becomes "1001.mp3" and "1|0,First <Ann> [US]", which is written as
                // "#EXTINF:1|0,First <Ann> [US]" followed by a line holding "1001.mp3".
                string[] part = track.Split(new[] { '|' }, 2);
                sb.Append("#EXTINF:" + part[1] + "\n" + part[0] + "\n");
            }
            Folder.WriteEncrypted("Playlists/" + name + ".m3u", sb.ToString());
            // The optional s3u text holds per-song settings such as trim points or Ending; it is
            // wrapped in a <PLname> element that matches the playlist's name.
            if (s3u != null) Folder.WriteEncrypted("Playlists/" + name + ".s3u", "<PL" + name + ">" + s3u + "</PL" + name + ">");
        }

        /// <summary>A track in Mp3s\: encrypted in the player's format unless it is a message or a default track.</summary>
        public byte[] Mp3(string name, double seconds)
        {
            byte[] data = PlayerData.Mp3(seconds);
            // Names starting with Msg_ or default are written as plain bytes; every other track
            // goes through Encrypt.
            File.WriteAllBytes(Folder.PathOf("Mp3s/" + name), name.StartsWith("Msg_") || name.StartsWith("default") ? data : Encrypt(data));
            // Returns the plain bytes whichever form was written, so a test can compare them with
            // the decrypted copy the player makes.
            return data;
        }

        public static byte[] Encrypt(byte[] data)
        {
            string key = "Zk3Lq8Wm2Xp7Rt5V";
            // The key text and the IV text, each taken as UTF-16 bytes, give the 256-bit key and
            // the 256-bit block.
            using (var cipher = new RijndaelManaged { BlockSize = 256, Key = Encoding.Unicode.GetBytes(key), IV = Encoding.Unicode.GetBytes("SALT_PLACEHOLDER") })
                return Encoding.ASCII.GetBytes(key).Concat(cipher.CreateEncryptor().TransformFinalBlock(data, 0, data.Length)).ToArray();
        }

        /// <summary>
        /// Must come after every file is written, since the player reads its folder as it starts.
        /// </summary>
        public void Start() { Player = RunningProgram.Player(Folder); }

        public bool WaitFor(string text, int seconds = 30) { return Player.WaitFor(text, seconds); }

        /// <summary>The winmm commands (and their device state) that start with the text.</summary>
        public string[] Mci(string start)
        {
            string path = Folder.PathOf("stubs.log");
            if (!File.Exists(path)) return new string[0];
            // FileShare.ReadWrite lets the log be read while the running player still has it open
            // for writing.
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd().Split('\n').Where(l => l.StartsWith("winmm|" + start)).Select(l => l.Substring(6)).ToArray();
        }

        /// <summary>The tracks the zone started, in order (the song id of each play).</summary>
        public string[] Plays(char zone)
        {
            // From "play SolvoRix_A_1001 ..." the second word is "SolvoRix_A_1001", and
            // Substring(11) removes the 11 characters of "SolvoRix_A_", which leaves "1001".
            return Mci("play SolvoRix_" + zone + "_").Select(l => l.Split(' ')[1].Substring(11)).ToArray();
        }

        public void Dispose()
        {
            // Player is null when Start was never called; the process is disposed of before its
            // folder.
            if (Player != null) Player.Dispose();
            Folder.Dispose();
        }
    }

    /// <summary>Zones A and B playing their day's schedule, through the started player.</summary>
    public class ZoneTests
    {
        [Fact]
        public void ZonesPlayMessageAndPlaylistOnTheirSideWithTheirVolumeAndLogThem()
        {
            // Zone A's volumes of 50 and 60 are expected below as the MCI volumes 500 and 600.
            using (var z = new ZoneRun("MusicVolumeZoneA=50", "MessageVolumeZoneA=60", "MusicVolumeZoneB=40"))
            {
                z.M3u("101", null, "1001.mp3|1|0,First <Ann> [US]", "1002.mp3|1|0,Second <Bob> [US]");
                z.M3u("201", null, "2001.mp3|4|0,Bee <Cy> [US]");
                z.Mp3("1001.mp3", 1); z.Mp3("1002.mp3", 1); z.Mp3("Msg_hi.mp3", 1);
                byte[] zoneBTrack = z.Mp3("2001.mp3", 4);
                z.Evt('A', "PlayMp3 \"Msg_hi.mp3\"", ZoneRun.List("101.m3u", 600));
                // The PlayCmd line sets zone B to 90, and its plays use volume 900 in place of the
                // param's 40.
                z.Evt('B', "PlayCmd Volume:90", ZoneRun.List("201.m3u", 600));
                z.Start();

                // The zone B track is decrypted whole into temp\ while it plays.
                Assert.True(z.WaitFor("Channel B|mciSendString: play SolvoRix_B_2001 notify (0)"), z.Player.Output);
                // Zone B's track must be decrypted into temp\ with exactly the bytes Mp3 returned.
                Assert.Equal(zoneBTrack, File.ReadAllBytes(z.Folder.PathOf("temp/B_2001.mp3")));

                Assert.True(z.WaitFor("Channel A|Played [101.m3u - 1002.mp3]"), z.Player.Output);
                Assert.Equal(new[] { "Msg_hi", "1001", "1002" }, z.Plays('A').Take(3));
                // Messages are opened straight from Mp3s\ because they are stored plain; songs are
                // opened from their decrypted copy in temp\.
                Assert.Contains(z.Mci("open "), l => l.Contains("\\Mp3s\\Msg_hi.mp3\" type mpegvideo alias SolvoRix_A_Msg_hi"));
                Assert.Contains(z.Mci("open "), l => l.Contains("\\temp\\A_1001.mp3\" type mpegvideo alias SolvoRix_A_1001"));
                // Zone A plays only on the left side and zone B only on the right.
                Assert.All(z.Mci("play SolvoRix_A_"), l => Assert.Contains("left on, right off", l));
                Assert.All(z.Mci("play SolvoRix_B_"), l => Assert.Contains("volume 900, left off, right on", l));
                Assert.Contains("volume 600", z.Mci("play SolvoRix_A_Msg_hi")[0]);
                Assert.Contains("volume 500", z.Mci("play SolvoRix_A_1001")[0]);
                Assert.Contains(z.Mci("notify SolvoRix_A_1001"), l => l.EndsWith("posted"));

                string[] log = z.Folder.ReadLog("EventLst_A.log");
                Assert.Contains(log, l => l.EndsWith("|PMPA|Msg_hi.mp3|Played"));
                Assert.Contains(log, l => l.EndsWith("|SNGA|1001.mp3|Played [101.m3u]"));
                Assert.True(z.WaitFor("Channel B|Played [201.m3u - 2001.mp3]"), z.Player.Output);
                Assert.Contains(z.Folder.ReadLog("EventLst_B.log"), l => l.EndsWith("|SNGB|2001.mp3|Played [201.m3u]"));
            }
        }

        [Fact]
        public void WaitUntilHoldsTheZoneAndTheOtherZonePlaysOnBothSidesMeanwhile()
        {
            using (var z = new ZoneRun())
            {
                z.M3u("101", null, "1001.mp3|1|0,First <Ann> [US]");
                z.M3u("201", null, "2001.mp3|9|0,Bee <Cy> [US]");
                z.Mp3("1001.mp3", 1); z.Mp3("2001.mp3", 9);
                // Zone A's list starts only after its WaitUntil time, 6 seconds from now.
                z.Evt('A', "WaitUntil -t \"" + ZoneRun.At(6) + "\"", ZoneRun.List("101.m3u", 600));
                z.Evt('B', ZoneRun.List("201.m3u", 600));
                z.Start();

                Assert.True(z.WaitFor("Channel B|mciSendString: play SolvoRix_B_2001"), z.Player.Output);
                Assert.Empty(z.Plays('A'));
                // While zone A waits, zone B's track uses both sides.
                Assert.Contains("left on, right on", z.Mci("play SolvoRix_B_2001")[0]);

                Assert.True(z.WaitFor("Channel A|mciSendString: play SolvoRix_A_1001"), z.Player.Output);
                Assert.Contains("left on, right off", z.Mci("play SolvoRix_A_1001")[0]);
                // Zone B's track gives its left side to zone A.
                Assert.Contains(z.Mci("setaudio SolvoRix_B_2001 left off"), l => l.Contains("[playing"));
            }
        }

        [Fact]
        public void PlaylistResumesAfterTheSavedPointerAndWraps()
        {
            using (var z = new ZoneRun())
            {
                z.M3u("101", null, "1001.mp3|1|0,A <X> [US]", "1002.mp3|1|0,B <X> [US]", "1003.mp3|1|0,C <X> [US]");
                z.Mp3("1001.mp3", 1); z.Mp3("1002.mp3", 1); z.Mp3("1003.mp3", 1);
                // The saved pointer of 1 names the last track played, so the next play is 1003 at
                // index 2; the list then wraps to 1001, and the pointer is written back as 0.
                File.WriteAllText(z.Folder.PathOf("temp/pl_pointer_A.xml"), "<playlists><pl_101>1</pl_101></playlists>");
                z.Evt('A', ZoneRun.List("101.m3u", 600));
                z.Start();

                Assert.True(z.WaitFor("Channel A|Played [101.m3u - 1001.mp3]"), z.Player.Output);
                Assert.Equal(new[] { "1003", "1001" }, z.Plays('A').Take(2));
                Assert.Contains("<pl_101>0</pl_101>", File.ReadAllText(z.Folder.PathOf("temp/pl_pointer_A.xml")));
            }
        }

        [Fact]
        public void MissingTrackFallsBackToFailoverPlaylistThenToDefault()
        {
            using (var z = new ZoneRun("FailoverPlaylist=900.m3u"))
            {
                // Neither track of list 101 gets an Mp3 file, so both are missing.
                z.M3u("101", null, "1008.mp3|1|0,Gone <X> [US]", "1009.mp3|1|0,Gone too <X> [US]");
                // In the failover list 9001 exists and 9002 is missing; the missing 9002 sends the
                // zone on to default.m3u.
                z.M3u("900", null, "9001.mp3|1|0,Spare <Y> [US]", "9002.mp3|1|0,Gone <Y> [US]");
                z.M3u("default", null, "default1.mp3|1|0,House <Z> [US]");
                z.Mp3("9001.mp3", 1); z.Mp3("default1.mp3", 1);
                z.Evt('A', ZoneRun.List("101.m3u", 600));
                z.Start();

                Assert.True(z.WaitFor("Channel A|Played from Failover playlist [default.m3u - default1.mp3]"), z.Player.Output);
                Assert.Equal(new[] { "9001", "default1" }, z.Plays('A').Take(2));
                Assert.Contains(z.Mci("open "), l => l.Contains("\\Mp3s\\default1.mp3\" type mpegvideo alias SolvoRix_A_default1"));
                Assert.Contains("Channel A|Played from Failover playlist [900.m3u - 9001.mp3]", z.Player.Output);
                Assert.Contains(z.Folder.ReadLog("EventLst_A.log"), l => l.EndsWith("|SNGA|9001.mp3|Played from Failover playlist [900.m3u]"));
            }
        }

        [Fact]
        public void TrimmedTrackPlaysFromStartToEndAndFallsBackToStartWhenEndIsPastTheTrackOrWholeWithoutAnEnd()
        {
            using (var z = new ZoneRun())
            {
                // Four trim cases: 1001 plays from 500 to 1500 ms of its 3 s; 1002's end of 9000
                // ms lies past its 2 s; 1003 has an end of 0 and 1004 an end of "end".
                z.M3u("101", "<S1001><IsTrim>Yes</IsTrim><StartPos>500</StartPos><EndPos>1500</EndPos></S1001>"
                    + "<S1002><IsTrim>Yes</IsTrim><StartPos>1000</StartPos><EndPos>9000</EndPos></S1002>"
                    + "<S1003><IsTrim>Yes</IsTrim><StartPos>500</StartPos><EndPos>0</EndPos></S1003>"
                    + "<S1004><IsTrim>Yes</IsTrim><StartPos>500</StartPos><EndPos>end</EndPos></S1004>",
                    "1001.mp3|3|0,A <X> [US]", "1002.mp3|2|0,B <X> [US]", "1003.mp3|1|0,C <X> [US]", "1004.mp3|1|0,D <X> [US]");
                z.Mp3("1001.mp3", 3); z.Mp3("1002.mp3", 2); z.Mp3("1003.mp3", 1); z.Mp3("1004.mp3", 1);
                z.Evt('A', ZoneRun.List("101.m3u", 600));
                z.Start();

                Assert.True(z.WaitFor("Channel A|Played [101.m3u - 1004.mp3]"), z.Player.Output);
                // An end of 0 and an end of "end" both play the whole track, with no from or to.
                Assert.StartsWith("play SolvoRix_A_1003 notify = 0", z.Mci("play SolvoRix_A_1003")[0]);
                Assert.StartsWith("play SolvoRix_A_1004 notify = 0", z.Mci("play SolvoRix_A_1004")[0]);
                Assert.StartsWith("play SolvoRix_A_1001 from 500 to 1500  notify = 0  [playing", z.Mci("play SolvoRix_A_1001")[0]);
                // The stub reports that the trimmed play stopped at its to point.
                Assert.StartsWith("SolvoRix_A_1001 reached 1500 ms", z.Mci("SolvoRix_A_1001 reached")[0]);
                string[] plays = z.Mci("play SolvoRix_A_1002");
                // The first play of 1002 asks for the end beyond the track; a second play follows
                // from 1000 with no end.
                Assert.StartsWith("play SolvoRix_A_1002 from 1000 to 9000  notify = 282", plays[0]);
                Assert.StartsWith("play SolvoRix_A_1002 from 1000 notify = 0", plays[1]);
            }
        }

        [Fact]
        public void CrossFadeStartsTheNextTrackEarlyOnlyAfterACrossFadeEnding()
        {
            using (var z = new ZoneRun("CrossFade=1000"))
            {
                // Only 1001 has a cross-fade Ending, so 1002 should start before 1001 ends, while
                // 1003 waits for 1002 to end.
                z.M3u("101", "<S1001><Ending>1</Ending></S1001><S1002><Ending>0</Ending></S1002>",
                    "1001.mp3|3|0,A <X> [US]", "1002.mp3|3|0,B <X> [US]", "1003.mp3|3|0,C <X> [US]");
                z.Mp3("1001.mp3", 3); z.Mp3("1002.mp3", 3); z.Mp3("1003.mp3", 3);
                z.Evt('A', ZoneRun.List("101.m3u", 600));
                z.Start();

                Assert.True(z.WaitFor("Channel A|mciSendString: play SolvoRix_A_1003"), z.Player.Output);
                // Play lines begin with "play", so the alias is their second word; "reached" lines
                // begin with the alias. Each event becomes "alias play" or "alias end".
                string[] events = z.Mci("").Where(l => l.StartsWith("play SolvoRix_A_") || l.Contains(" reached ")).Select(l => l.Split(' ')[l.StartsWith("play") ? 1 : 0] + (l.StartsWith("play") ? " play" : " end")).ToArray();
                // 1002 starts before 1001 ends, but 1003 starts only after 1002 ends.
                Assert.Equal(new[] { "SolvoRix_A_1001 play", "SolvoRix_A_1002 play", "SolvoRix_A_1001 end", "SolvoRix_A_1002 end", "SolvoRix_A_1003 play" }, events);
                Assert.Contains("Channel A|Played [101.m3u - 1001.mp3]", z.Player.Output);
                Assert.Contains("Channel A|Played [101.m3u - 1002.mp3]", z.Player.Output);
            }
        }

        [Theory]
        [InlineData("SubscriberCopyrightCountries=GB")]
        [InlineData("SubscriberNonCopyrightCountries=US")]
        public void CountryRulesSkipTracksAndLogIt(string rule)
        {
            using (var z = new ZoneRun(rule))
            {
                // Under either rule the US track 1001 is skipped and the GB track 1002 plays.
                z.M3u("101", null, "1001.mp3|1|0,A <X> [US]", "1002.mp3|1|0,B <X> [GB]");
                z.M3u("201", null, "1001.mp3|1|0,A <X> [US]");
                z.Mp3("1001.mp3", 1); z.Mp3("1002.mp3", 1);
                z.Evt('A', ZoneRun.List("101.m3u", 600));
                z.Evt('B', ZoneRun.List("201.m3u", 600));
                z.Start();

                // Zone B, whose every track is skipped, keeps trying without holding up zone A.
                Assert.True(z.WaitFor("Channel A|Played [101.m3u - 1002.mp3]"), z.Player.Output);
                Assert.DoesNotContain("1001", z.Plays('A'));
                Assert.Empty(z.Plays('B'));
                Assert.Contains(z.Folder.ReadLog("EventLst_A.log"), l => l.EndsWith("|SNGA|1001.mp3|Skipped by copyright country validation"));
            }
        }

        [Fact]
        public void PauseLineKeepsTheZoneSilentAndTheOtherZoneOnBothSides()
        {
            using (var z = new ZoneRun())
            {
                z.M3u("101", null, "1001.mp3|1|0,A <X> [US]");
                z.Mp3("1001.mp3", 1);
                // The Pause line comes before zone A's list, so zone A never plays; zone B plays
                // the same list on both sides.
                z.Evt('A', "Pause", ZoneRun.List("101.m3u", 600));
                z.Evt('B', ZoneRun.List("101.m3u", 600));
                z.Start();

                Assert.True(z.WaitFor("Channel B|Played [101.m3u - 1001.mp3]"), z.Player.Output);
                Assert.Contains("Channel A|Paused", z.Player.Output);
                Assert.Empty(z.Plays('A'));
                Assert.Contains("left on, right on", z.Mci("play SolvoRix_B_1001")[0]);
            }
        }

        [Fact]
        public void VisualWindowDucksTheZoneVolumeAndRestoresIt()
        {
            using (var z = new ZoneRun("EnableVisual=1", "FadeInDuration=1", "FadeOutDuration=1", "MusicVolumeZoneA=50"))
            {
                z.M3u("101", null, "1001.mp3|12|0,A <X> [US]");
                z.Mp3("1001.mp3", 12);
                z.Evt('A', ZoneRun.List("101.m3u", 600));
                z.Start();
                Assert.True(z.WaitFor("Channel A|mciSendString: play SolvoRix_A_1001"), z.Player.Output);
                // Window from the WaitUntil time to the -t time; the volume falls over FadeIn + 1 seconds to
                // 0 at its start and rises over FadeOut seconds from FadeOut + 1 seconds before its end.
                DateTime start = DateTime.Now.AddSeconds(5), end = start.AddSeconds(4);
                // The milliseconds are dropped so the window starts on a whole second, and the
                // time ranges below are measured from it.
                start = start.AddMilliseconds(-start.Millisecond);
                z.Evt('V', "WaitUntil -t \"" + PlayerData.Clock(start) + "\"", "PlayFromList \"v.m3u\" -d -t \"" + PlayerData.Clock(end) + "\"");
                // In "setaudio SolvoRix_A_1001 volume to 500 ..." the fifth word, at index 4, is
                // the volume.
                Func<int[]> volumes = () => z.Mci("setaudio SolvoRix_A_1001 volume to").Select(l => int.Parse(l.Split(' ')[4])).ToArray();

                Thread.Sleep(1000);
                // One second in, before the window, the only volume set is the starting 500.
                Assert.Equal(new[] { 500 }, volumes());
                var watch = Stopwatch.StartNew();
                while (watch.Elapsed.TotalSeconds < 12 && !volumes().Contains(0)) Thread.Sleep(50);
                Assert.InRange(DateTime.Now, start.AddSeconds(-0.5), start.AddSeconds(1));
                while (watch.Elapsed.TotalSeconds < 12 && volumes().Last() != 500) Thread.Sleep(50);
                Assert.InRange(DateTime.Now, end.AddSeconds(-2.5), end);
                // Over 20 volume steps show that the change was a fade and not a jump.
                Assert.True(volumes().Length > 20, string.Join(",", volumes()));
            }
        }

        [Fact]
        public void VisualWindowDroppedWhileDuckedLeavesTheNextWindowTheFullVolumeToRestore()
        {
            using (var z = new ZoneRun("EnableVisual=1", "FadeInDuration=1", "FadeOutDuration=1", "MusicVolumeZoneA=50"))
            {
                z.M3u("101", null, "1001.mp3|40|0,A <X> [US]");
                z.Mp3("1001.mp3", 40);
                z.Evt('A', ZoneRun.List("101.m3u", 600));
                z.Start();
                Assert.True(z.WaitFor("Channel A|mciSendString: play SolvoRix_A_1001"), z.Player.Output);
                Func<int[]> volumes = () => z.Mci("setaudio SolvoRix_A_1001 volume to").Select(l => int.Parse(l.Split(' ')[4])).ToArray();
                // Polls done every 50 ms for up to 20 seconds, then returns its last result.
                Func<Func<bool>, bool> until = done => { var watch = Stopwatch.StartNew(); while (watch.Elapsed.TotalSeconds < 20 && !done()) Thread.Sleep(50); return done(); };

                z.Evt('V', "WaitUntil -t \"" + ZoneRun.At(2) + "\"", "PlayFromList \"v.m3u\" -d -t \"" + ZoneRun.At(60) + "\"");
                Assert.True(until(() => volumes().Contains(0)), string.Join(",", volumes()));
                // The updated list drops the window while the zone is ducked: the volume comes back at once.
                z.Evt('V');
                Assert.True(until(() => volumes().Last() == 500), string.Join(",", volumes()));
                DateTime end = DateTime.Now.AddSeconds(7);
                // A new window, from 3 seconds to 7 seconds from now, fades the zone again.
                z.Evt('V', "WaitUntil -t \"" + ZoneRun.At(3) + "\"", "PlayFromList \"v.m3u\" -d -t \"" + PlayerData.Clock(end) + "\"");
                Assert.True(until(() => DateTime.Now > end.AddSeconds(1)));
                // After this window ends, the volume returns to the full 500 and not to the 0 the
                // dropped window left it at.
                Assert.Equal(500, volumes().Last());
            }
        }
    }

    /// <summary>
    /// The Home tab (UC_MainMenu) in-process beside a ChannelA form, as FRM_Main and FRM_Tray hold them:
    /// its buttons are clicked through their Click events, the channel acts on its next timer tick.
    /// </summary>
    public class HomeTabTests
    {
        /// <summary>
        /// Finds the control by name anywhere under home and takes the first match.
        /// </summary>
        static string Text(Control home, string name) { return home.Controls.Find(name, true)[0].Text; }

        static void Click(Control home, string name)
        {
            // OnClick is protected, so it is invoked through reflection to raise the button's
            // Click event as a user's click would.
            typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(home.Controls.Find(name, true)[0], new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Runs the message loop every 20 ms, so the forms' timers fire, until done holds or 20
        /// seconds pass.
        /// </summary>
        static bool Pump(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < 20)
            {
                Application.DoEvents();
                if (done()) return true;
                Thread.Sleep(20);
            }
            return false;
        }

        [Fact]
        public void HomeTabShowsTheTrackAndItsButtonsPauseResumeAndSkipIt()
        {
            using (var z = new ZoneRun())
            {
                // A title with "- " in it, and a track whose list gives it no duration.
                z.M3u("101", null, "1001.mp3|6|0,First - Live <Ann> [US]", "1002.mp3|0|0,Second <Bob> [US]");
                z.Mp3("1001.mp3", 6); z.Mp3("1002.mp3", 6);
                z.Evt('A', ZoneRun.List("101.m3u", 600));
                z.Folder.UseInProcess();
                string stubLog = Environment.GetEnvironmentVariable("SOLVORIX_STUB_LOG");
                // The in-process stubs write to this folder's stubs.log; the old value is put back
                // in the finally block.
                Environment.SetEnvironmentVariable("SOLVORIX_STUB_LOG", z.Folder.PathOf("stubs.log"));
                Assert.True(Global.InitSystemVariables());
                // These are static flags shared by every in-process run, so they are reset before
                // the form reads them.
                Global.IsZoneAPause = Global.IsZoneBPause = Global.PlayingBothZone = Global.ZoneAIsPlayingStart = false;
                Global.ChannelACommandName = "";
                var host = new Form();
                var home = new UC_MainMenu();
                host.Controls.Add(home);
                var channel = new ChannelA();
                try
                {
                    host.Show();
                    // With no channel shown yet the label holds only "- ", and the clicks that
                    // follow must leave no command for channel A.
                    Assert.True(Pump(() => Text(home, "LBL_ASongName") == "- "));
                    Click(home, "btn_play_pause_A");
                    Click(home, "btn_next_A");
                    Assert.Equal("", Global.ChannelACommandName);

                    channel.Show();
                    Assert.True(Pump(() => Text(home, "LBL_ASongName") == "- First - Live"), Text(home, "LBL_ASongName"));
                    Assert.Equal("- Ann", Text(home, "LBL_AArtistName"));
                    Assert.Equal("- List 101", Text(home, "LBL_APlayListName"));
                    // 00:04 is the 6 s of 1001 less the time already played.
                    Assert.True(Pump(() => Text(home, "LBL_ARemainingTime") == "00:04"));

                    Click(home, "btn_play_pause_A");
                    Assert.True(Pump(() => z.Mci("pause SolvoRix_A_1001").Any()));
                    // The stub marks the device as paused after the first click and as playing
                    // again after the second.
                    Assert.Contains("[paused", z.Mci("pause SolvoRix_A_1001")[0]);
                    Click(home, "btn_play_pause_A");
                    Assert.True(Pump(() => z.Mci("resume SolvoRix_A_1001").Any()));
                    Assert.Contains("[playing", z.Mci("resume SolvoRix_A_1001")[0]);

                    Click(home, "btn_next_A");
                    Assert.True(Pump(() => Text(home, "LBL_ASongName") == "- Second"));
                    var watch = Stopwatch.StartNew();
                    Assert.True(Pump(() => watch.Elapsed.TotalSeconds > 2));
                    Assert.Equal("00:00", Text(home, "LBL_ARemainingTime"));
                    Assert.Equal(new[] { "1001", "1002" }, z.Plays('A'));
                    // Skipping 1001 closes its device, and the track is not logged as Played.
                    Assert.NotEmpty(z.Mci("close SolvoRix_A_1001 = 0"));
                    Assert.DoesNotContain(z.Folder.ReadLog("EventLst_A.log"), l => l.Contains("1001.mp3|Played"));
                }
                finally
                {
                    channel.Close();
                    host.Close();
                    foreach (string opened in z.Mci("SolvoRix_A_").Where(l => l.Contains(" opened: ")))
                        Mp3Events.ForceStopMp3('A', opened.Substring(11, opened.IndexOf(' ') - 11));
                    Global.StopBufferThread(true);
                    Environment.SetEnvironmentVariable("SOLVORIX_STUB_LOG", stubLog);
                }
            }
        }
    }
}
