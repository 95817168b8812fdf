/*
 * Runs one playback channel from a daily schedule. ParseEventList loads today's lines from the
 * channel's .evt file into a queue, and ParseTodayList works through the head of that queue:
 * WaitUntil lines pause the channel, PlayFromList lines play playlist tracks until their end time,
 * and PlayMp3 lines play a single file once. For a playlist, PlayM3u resumes after the stored
 * position, reads track data from #EXTINF lines and a .s3u XML sidecar, and PlayMp3File decrypts
 * the file from the channel-A buffer or from disk and starts it. A missing track falls back to a
 * failover playlist, then to default.m3u. StopPlayingAndLogIt ends the older of up to two
 * overlapping tracks, logs it and saves the playlist position. ParseEventList must run before
 * ParseTodayList, and a queued line stays at the head until its command is finished with.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml;

namespace SolvoRix
{
    /// <summary>
    /// Holds all playback state for a single channel, so each channel needs its own instance with
    /// Channel set before ParseEventList is called.
    /// </summary>
    class EventManager : IDisposable
    {
        #region All Variables

        /// <summary>
        /// Channel letter used in the event file name, temp file names, log prefixes and the
        /// ZoneA/ZoneB globals; only 'A' reads licensed tracks from the buffer and restarts
        /// buffering after a stop.
        /// </summary>
        public char Channel = 'A';
        /// <summary>
        /// Handed to Mp3Events.PlayMp3 with every track that is started; Dispose sets it to null.
        /// </summary>
        public Form NotifyForm = null;

        /// <summary>
        /// File name of the most recently started track; a "Msg_" prefix marks a message, which
        /// skips decryption, album art, trim values and song logs.
        /// </summary>
        public string CurrentPlayingSong = "";
        /// <summary>
        /// Filled only when a new track starts while another is still current (an early start for
        /// crossfade); StopPlayingAndLogIt then stops this older track first and clears the field.
        /// </summary>
        string PreviouslyPlayingSong = "";
        /// <summary>
        /// Set by PlayFromFailoverPlaylist to the failover playlist it chose, after the fallback to
        /// default.m3u has been applied.
        /// </summary>
        string FailoverPlaylistName = "";
        string CurrentPlayingPlaylist = "";
        string PreviouslyPlayingPlaylist = "";
        public string OldPlaylist = "";

        public bool IsPlaying = false;
        /// <summary>
        /// Milliseconds after a track's start at which the next track should begin for crossfade;
        /// ParseTrimFadeValues sets it to the duration minus the crossfade value, or to 0 when no
        /// crossfade applies.
        /// </summary>
        public int FadeTimerInterval = 0;
        /// <summary>
        /// Ending value of the track from the .s3u sidecar (default 1, non-numeric gives 0);
        /// PlayM3u only allows the following track to start early when it is 1.
        /// </summary>
        public int SongEndingType = 0;
        /// <summary>
        /// Set when PlayM3u starts a track while the previous one still plays; while it is true,
        /// StopPlayingAndLogIt leaves the zone playing flags and zone info alone, because the new
        /// track is using them.
        /// </summary>
        public bool IsPlayingEarly = false;
        /// <summary>
        /// Volume last given to the player, already multiplied by 10; reused in place of the
        /// configured volume while the zone's video fade flag is "1".
        /// </summary>
        public double CurrentVolume = 0;


        /// <summary>
        /// Cache of playlist file name to last played index, kept as text. It is created only when
        /// null, so it outlives repeated ParseEventList calls. It is backed by the
        /// pl_pointer_&lt;channel&gt;.xml file.
        /// </summary>
        NameValueCollection PlayListIndex = null;
        /// <summary>
        /// Track duration in milliseconds from #EXTINF, replaced by the trimmed length when trim
        /// positions exist; 0 when unknown and -1 for a PlayMp3 file.
        /// </summary>
        int CurrentSongDuration = 0;
        /// <summary>
        /// Today's event lines in file order; null means the channel is paused or the file has not
        /// been parsed.
        /// </summary>
        Queue TodayEventList = null;
        /// <summary>
        /// Copy of ParseTodayList's argument, read by PlayM3u to decide on an early start and
        /// cleared once that decision is made.
        /// </summary>
        bool IsStartEarly;
        /// <summary>
        /// Parsed .s3u sidecar of the playlist PlayM3u is working on; it is cleared when PlayM3u
        /// ends, so the sidecar readers only see it during that call.
        /// </summary>
        XmlDocument objXmlDoc = null;
        /// <summary>
        /// Loaded from the system parameters on each parse; while it is 1, PlayMp3 lines are
        /// dropped unplayed, and a waiting WaitUntil or a started PlayFromList sets it back to 0.
        /// </summary>
        int EventListRestartFlag = 0;

        /// <summary>
        /// True while a failover or default playlist attempt is running. A second missing track
        /// during that attempt goes on to default.m3u instead of the failover list, and any started
        /// track clears the flag.
        /// </summary>
        bool IsFailoverPlaying = false;

        /// <summary>
        /// Keys are "&lt;playlist&gt;_&lt;song&gt;" with the value "true"; an entry marks a track
        /// started from the failover list, and StopPlayingAndLogIt removes it after adding "from
        /// Failover playlist" to the log.
        /// </summary>
        NameValueCollection PlayFromFailoverSongs = new NameValueCollection();
        /// <summary>
        /// Same key form; an entry marks a track decrypted from the in-memory buffer, so
        /// StopPlayingAndLogIt removes it from the buffer after play.
        /// </summary>
        NameValueCollection PlayFromBufferSongs = new NameValueCollection();

        /// <summary>
        /// Options from the latest "PlayCmd" line. WaitUntil and PlayMp3 clear it, so the options
        /// only reach the PlayFromList lines that follow the PlayCmd.
        /// </summary>
        NameValueCollection NVC_PlayCommandLine = null;

        #endregion

        #region Event List Parse Methods
        /// <summary>
        /// Returns the day of the month of today's date when the file was read, even if today's
        /// block is empty, and 0 when the file is missing or holds a Pause line.
        /// </summary>
        public int ParseEventList()
        {
            TodayEventList = null;

            if (PlayListIndex == null)
                PlayListIndex = new NameValueCollection();

            NVC_PlayCommandLine = new NameValueCollection();

            // int.Parse throws if this parameter is missing or not a whole number, before any file
            // is read.
            EventListRestartFlag = int.Parse(Global.SysParam["EventListRestartFlag"]);

            // For channel 'A' the name is "<serial>_A.evt" in the download folder.
            string EventFile = Global.DownloadPath + Global.SerialNumber + "_" + Channel + ".evt";
            if (!File.Exists(EventFile))
            {
                Global.WriteLine("Channel " + Channel + "|" + "File " + Global.SerialNumber + "_" + Channel + ".evt not found");

                return 0;
            }

            Global.WriteLine("Channel " + Channel + "|" + "Parsing " + Global.SerialNumber + "_" + Channel + ".evt");

            // Also fills TodayEventList, or sets it to null when a Pause line is found.
            int TodayDate = GetTodaysEventList(EventFile);

            if (TodayEventList == null)
            {
                if (TodayDate == 0)
                {
                    Global.WriteLine("Channel " + Channel + "|" + "Paused");
                    return 0;
                }

            }
            else
            {
                if (TodayEventList.Count == 0)
                    Global.WriteLine("Channel " + Channel + "|" + "No EventList for Day - " + TodayDate.ToString() + " (Wait until next day)");
                else
                    Global.WriteLine("Channel " + Channel + "|" + "Start EventList Execution for Day - " + TodayDate);
            }


            return TodayDate;
        }

        /// <summary>
        /// Handles queue lines from the head until a command takes over the channel (returns true)
        /// or the queue runs out. Lines are peeked, not dequeued. A WaitUntil or PlayFromList stays
        /// at the head until its time has passed, so each later call re-checks it. Call again after
        /// every track ends; pass true to start the next playlist track early for crossfade.
        /// </summary>
        public void ParseTodayList(bool _IsStartEarly)
        {
            while (true)
            {
                if (TodayEventList == null)
                    return;

                if (TodayEventList.Count == 0)
                    return;

                // Peek leaves the line in place; every branch below decides whether it is removed.
                string Line = TodayEventList.Peek().ToString();

                // The PlayCmd options are stored first, then the same line is discarded by the
                // next check.
                if (Line.StartsWith("PlayCmd"))
                    ParsePlayCommandLine(Line.Replace("PlayCmd ", ""));

                if (Line.StartsWith("#") || Line == "" || Line.StartsWith("PlayCmd"))
                {
                    RemoveFromQueueIfBegining(Line);
                    continue;
                }

                bool RetStatus = false;

                string[] split = Line.Split(' ');

                // Lines with an unknown command, too few tokens, an unparsable time or a wrong
                // file extension are dropped and the loop goes on.
                if (!ParseCommandLine(split[0].ToLower(), Line))
                {
                    RemoveFromQueueIfBegining(Line);
                    continue;
                }

                // No early start before a single file: the queue is left as is and the zone info
                // is blanked, so the normal end of the current track handles this line.
                if (_IsStartEarly && split[0].ToLower() == "playmp3")
                {
                    Global.SetZoneInfo(Channel, "", "", "", "", "0", "No", "-1", "-1", "", "-1");
                    Global.WriteLine("Channel " + Channel + "|" + "Do Not Apply CrossFade on Message so don't start message early");
                    break;
                }

                // No early start after a message: the song is left to start when the message has
                // ended.
                if (_IsStartEarly && CurrentPlayingSong.StartsWith("Msg_"))
                {
                    Global.SetZoneInfo(Channel, "", "", "", "", "0", "No", "-1", "-1", "", "-1");
                    Global.WriteLine("Channel " + Channel + "|" + "Do Not Apply CrossFade After Message so don't start song early ");
                    break;
                }

                IsStartEarly = _IsStartEarly;

                // Token positions follow "WaitUntil x \"HH:mm:ss\"" and "PlayFromList name.m3u -d
                // -t \"HH:mm:ss\"": the time is split[2] or split[4] and the playlist is split[1],
                // with quotes trimmed.
                switch (split[0].ToLower())
                {
                    case "waituntil":
                        // A WaitUntil ends the scope of any earlier PlayCmd options.
                        NVC_PlayCommandLine.Clear();
                        RetStatus = WaitUntillCommand(Line, split[2].Trim('\"'));
                        break;
                    case "playfromlist":
                        RetStatus = PlayFromListCommand(Line, split[1].Trim('\"'), split[4].Trim('\"'));
                        break;
                    case "playmp3":
                        NVC_PlayCommandLine.Clear();
                        RetStatus = PlayMp3Command(Line, split[1].Trim('\"'));
                        break;
                    default:
                        RemoveFromQueueIfBegining(Line);
                        RetStatus = false;
                        break;
                }

                // True means the channel is now waiting or playing, so the scan stops; false means
                // the line was used up and the next one is tried.
                if (RetStatus == true)
                {
                    IsStartEarly = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Splits "Key:Value|Key:Value" into the option collection. For example, "Volume:80|Repeat"
        /// gives Volume="80" and Repeat="". Only the text between the first and second colon is
        /// kept as the value. A repeated key makes NameValueCollection return the values joined by
        /// commas.
        /// </summary>
        private void ParsePlayCommandLine(string PlayCommandLine)
        {
            NVC_PlayCommandLine.Clear();

            if (PlayCommandLine == "")
                return;

            string[] arrCommandLine = PlayCommandLine.Split('|');
            if (arrCommandLine.Length > 0)
            {
                for (int i = 0; i < arrCommandLine.Length; i++)
                {
                    string[] value = arrCommandLine[i].Split(':');
                    string key = value[0];

                    string commandValue = "";
                    if (value.Length > 1)
                        commandValue = value[1];

                    NVC_PlayCommandLine.Add(key, commandValue);
                }
            }
        }

        /// <summary>
        /// Returns "" when no PlayCmd options were read or the option is absent.
        /// </summary>
        private string GetPlayCommandValue(string CommandName)
        {
            string val = "";

            if (NVC_PlayCommandLine != null)
            {
                if (NVC_PlayCommandLine[CommandName] != null)
                    val = NVC_PlayCommandLine[CommandName];
            }

            return val;
        }

        /// <summary>
        /// Checks a line's shape before it is run: WaitUntil needs 3 tokens, PlayFromList needs 5
        /// with an ".m3u" name, and PlayMp3 needs 2 with an ".mp3" name. A time counts as valid
        /// when, combined with today's date, it parses to something whose text does not contain
        /// "1/1/0001 ".
        /// </summary>
        private bool ParseCommandLine(string CommandName, string CommandLine)
        {
            bool RetVal = false;

            string[] split = CommandLine.Split(' ');

            switch (CommandName.ToLower())
            {
                case "waituntil":
                    if (split.Length >= 3)
                    {
                        string waituntilDate = Global.GetDate() + " " + split[2].Trim('\"');
                        DateTime waituntil = Global.DateTimeParse(waituntilDate);
                        if (waituntil.ToString().IndexOf("1/1/0001 ") < 0)
                            RetVal = true;
                    }
                    break;
                case "playfromlist":
                    if (split.Length >= 5)
                    {
                        if (split[1].Trim('\"').EndsWith(".m3u"))
                        {
                            string waituntilDate = Global.GetDate() + " " + split[4].Trim('\"');
                            DateTime waituntil = Global.DateTimeParse(waituntilDate);
                            if (waituntil.ToString().IndexOf("1/1/0001 ") < 0)
                                RetVal = true;
                        }
                    }
                    break;
                case "playmp3":
                    if (split.Length >= 2)
                    {
                        if (split[1].Trim('\"').EndsWith(".mp3"))
                            RetVal = true;
                    }
                    break;
                default:
                    break;
            }

            return RetVal;
        }

        /// <summary>
        /// Logging variant used for the normal end of a track.
        /// </summary>
        public void StopPlayingAndLogIt(bool IsForceFullyStop)
        {
            StopPlayingAndLogIt(IsForceFullyStop, true);
        }

        /// <summary>
        /// Stops the older track: the previous one if an early start left two playing, otherwise
        /// the current one. IsForceFullyStop uses ForceStopMp3 and writes no song or message log.
        /// IsWriteLog false skips all logs and resets the playing fields even when an older track
        /// was stopped.
        /// </summary>
        public void StopPlayingAndLogIt(bool IsForceFullyStop, bool IsWriteLog)
        {

            // For example, during a crossfade Previously holds the ending track and Current the
            // new one; this call stops the ending track and clears Previously, so the next call
            // reaches the new one.
            string SongName = CurrentPlayingSong;
            if (PreviouslyPlayingSong != "")
                SongName = PreviouslyPlayingSong;


            string Playlist = CurrentPlayingPlaylist;
            if (PreviouslyPlayingPlaylist != "")
                Playlist = PreviouslyPlayingPlaylist;

            Global.WriteLine_Temp("Channel " + Channel + "|" + "PlayingPlaylist - " + Playlist + ", PlayingSong - " + SongName);

            // With no track known, nothing is stopped and no state changes.
            if (SongName == "")
                return;

            bool IsPlayFromFailoverPlaylist = false;
            // Each marker is removed as it is read, so it affects only one stop.
            if (PlayFromFailoverSongs[Playlist + "_" + SongName] == "true")
            {
                PlayFromFailoverSongs.Remove(Playlist + "_" + SongName);
                IsPlayFromFailoverPlaylist = true;
            }

            bool IsPlayFromBuffer = false;
            if (PlayFromBufferSongs[Playlist + "_" + SongName] == "true")
            {
                PlayFromBufferSongs.Remove(Playlist + "_" + SongName);
                IsPlayFromBuffer = true;
            }

            if (IsForceFullyStop)
                Mp3Events.ForceStopMp3(Channel, SongName);
            else
            {
                Mp3Events.StopMp3(Channel, SongName);

                if (IsWriteLog)
                {
                    if (SongName.StartsWith("Msg_"))
                        SystemLogs.WriteMessageLogs(Channel, SongName, "Played");
                    else
                    {
                        string desc = "Played";
                        if (IsPlayFromFailoverPlaylist)
                            desc += " from Failover playlist";

                        if (Playlist != "")
                            desc = desc + " [" + Playlist + "]";

                        SystemLogs.WriteSongLogs(Channel, SongName, desc);
                    }
                }
            }


            // Messages are played without decryption, so only songs have temp copies:
            // "<ch>_<song>" from disk and "<ch>_E_<song>" from the buffer. The in-memory position
            // of the playlist is written to the pointer file here.
            if (!SongName.StartsWith("Msg_"))
            {
                Global.DeleteFileByCheckingExist(Global.TempPath + Channel + "_" + SongName);
                Global.DeleteFileByCheckingExist(Global.TempPath + Channel + "_E_" + SongName);

                if (PlayListIndex[Playlist] != null)
                    SavePlaylistLastPointer(Playlist, PlayListIndex[Playlist]);
            }


            if (IsWriteLog)
            {
                if (IsPlayFromFailoverPlaylist)
                    Global.WriteLine("Channel " + Channel + "|" + "Played from Failover playlist [" + Playlist + " - " + SongName + "]");
                else
                    Global.WriteLine("Channel " + Channel + "|" + "Played [" + Playlist + " - " + SongName + "]");
            }

            // The buffered bytes are dropped once the track has played, and a collection is
            // requested to free them.
            if (IsPlayFromBuffer)
            {
                BufferEventManager.RemoveFromBuffer(SongName, Playlist, false);
                Global.GCCollect();
            }

            Global.WriteLine_Temp("Channel " + Channel + "|" + "IsForceFullyStop: " + IsForceFullyStop + " IsWriteLog: " + IsWriteLog);

            // Only a normal stop on channel A starts buffering the next licensed track; forced
            // stops such as skips and failed starts do not.
            if (Channel == 'A' && IsForceFullyStop == false)
                BufferEventManager.StartBuffering();

            // When the next track already started early, the zone flags belong to it and are left
            // as they are.
            if (Channel == 'A')
            {
                if (IsPlayingEarly == false)
                {
                    Global.ZoneAIsPlayingStart = false;
                    Global.ZoneADuration = -1;
                }
            }
            else if (Channel == 'B')
            {
                if (IsPlayingEarly == false)
                {
                    Global.ZoneBIsPlayingStart = false;
                    Global.ZoneBDuration = -1;
                }
            }

            // After the older of two overlapping tracks is stopped with logging, the current
            // fields keep describing the newer track. In every other case they are cleared.
            if (PreviouslyPlayingSong == "" || IsWriteLog == false)
                ResetPlayingVariables();

            // Resets the last zone field (the duration or fade time) unless an early-started track
            // now owns it.
            if (IsWriteLog && IsPlayingEarly == false)
                Global.SetZoneInfo(Channel, null, null, null, null, null, null, null, null, null, "-1");

            PreviouslyPlayingSong = "";
            PreviouslyPlayingPlaylist = "";

            if (IsWriteLog)
                Global.WriteLine("Channel " + Channel + "|" + "StopPlayingAndLogIt - [" + Playlist + " - " + SongName + "] ");
        }

        /// <summary>
        /// The player is addressed by the song ID in the zone info, not by the file name in
        /// CurrentPlayingSong.
        /// </summary>
        public void PauseSong()
        {
            Global.WriteLine("Channel " + Channel + "|" + "Pause Song [" + CurrentPlayingSong + "]");

            Mp3Events.PauseMp3(Channel, Global.ZoneInfo["Zone" + Channel + "SongID"]);
        }

        public void ResumeSong()
        {
            Global.WriteLine("Channel " + Channel + "|" + "Resume Song [" + CurrentPlayingSong + "]");

            Mp3Events.ResumeMp3(Channel, Global.ZoneInfo["Zone" + Channel + "SongID"]);
        }

        /// <summary>
        /// A forced stop without logs; because IsWriteLog is false, the playing fields are reset,
        /// so the next ParseTodayList call picks the following track.
        /// </summary>
        public void MoveToNextSong()
        {
            Global.WriteLine("Channel " + Channel + "|" + "Stop current playing song [" + CurrentPlayingSong + "] due to forward event fired.");

            StopPlayingAndLogIt(true, false);
        }

        /// <summary>
        /// Clears the current track and blanks every zone field; the previous-track fields are left
        /// to the caller.
        /// </summary>
        private void ResetPlayingVariables()
        {
            CurrentPlayingSong = "";
            CurrentPlayingPlaylist = "";
            IsPlaying = false;
            Global.SetZoneInfo(Channel, "", "", "", "", "0", "No", "-1", "-1", "", "-1");
        }

        /// <summary>
        /// Clears only in-memory lists; the pointer file stays, so a new instance continues each
        /// playlist from the saved position.
        /// </summary>
        public void Dispose()
        {
            NotifyForm = null;
            if (TodayEventList != null)
                TodayEventList.Clear();
            TodayEventList = null;

            if (PlayListIndex != null)
                PlayListIndex.Clear();
            PlayListIndex = null;
        }

        /// <summary>
        /// Reads the event file and queues the lines after the "#&lt;today&gt;" header, up to
        /// "#end" or the next day's header. A "Pause" line met before that point pauses the zone,
        /// sets the queue to null and returns 0. Otherwise it returns today's day of the month; a
        /// header for the 15th gives 15.
        /// </summary>
        private int GetTodaysEventList(string EventFile)
        {
            string TodayDate = Global.GetDate();
            bool IsWorkingDate = false;

            TodayEventList = new Queue();

            string[] lines = Global.ReadAllLines(EventFile);

            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];

                if (line == "")
                    continue;

                string[] split = line.Split(' ');
                // The Pause check runs before the date check, so a Pause line in an earlier day's
                // block also pauses the channel.
                if (split[0] == "Pause")
                {
                    if (Channel == 'A')
                        Global.IsZoneAPause = true;
                    else if (Channel == 'B')
                        Global.IsZoneBPause = true;

                    Global.SetZoneInfo(Channel, "", "", "", "", "0", "No", "-1", "-1", "", "-1");

                    TodayEventList = null;
                    return 0;
                }

                // Reaching today's header unpauses the zone; the lines after it are collected.
                if (split[0] == "#" + TodayDate)
                {
                    if (Channel == 'A')
                        Global.IsZoneAPause = false;
                    else if (Channel == 'B')
                        Global.IsZoneBPause = false;

                    IsWorkingDate = true;
                    continue;
                }

                // Lines before today's header are ignored.
                if (IsWorkingDate == false)
                    continue;

                // Other "#" lines inside today's block are queued and later dropped by
                // ParseTodayList.
                if (split[0] == "#end" || split[0] == "#" + Global.AddInDate(1))
                    break;

                TodayEventList.Enqueue(line);
            }

            return Global.DateTimeParse(TodayDate, "MM-dd-yyyy").Day;
        }

        /// <summary>
        /// Returns true while the target time is still ahead, leaving the line at the head so it is
        /// checked again on the next call. At 13:59:30, "14:00:00" gives 30 and pauses the zone; at
        /// 14:00:00 the result is 0, so the line is removed and false lets the next line run.
        /// </summary>
        private bool WaitUntillCommand(string CommandLine, string WaitTime)
        {
            int RemainingTime = GetRemainingTime(WaitTime);
            if (RemainingTime > 0)
            {
                Global.SetZoneInfo(Channel, "", "", "", "", "0", "No", "-1", "-1", "", "-1");

                EventListRestartFlag = 0;
                if (Channel == 'A')
                    Global.IsZoneAPause = true;
                if (Channel == 'B')
                    Global.IsZoneBPause = true;

                return true;
            }
            else
                RemoveFromQueueIfBegining(CommandLine);

            return false;
        }

        /// <summary>
        /// A playlist stays active up to and including its end second, since only a negative
        /// remaining time removes the line. A missing .m3u returns true without playing, so the
        /// channel stays idle and the line stays at the head.
        /// </summary>
        private bool PlayFromListCommand(string CommandLine, string M3uFileName, string WaitTime)
        {
            if (GetRemainingTime(WaitTime) < 0)
            {
                RemoveFromQueueIfBegining(CommandLine);
                return false;
            }

            string M3uFilePath = Global.M3uPath + M3uFileName;
            if (!File.Exists(M3uFilePath))
                return true;

            EventListRestartFlag = 0;
            if (Channel == 'A')
                Global.IsZoneAPause = false;
            if (Channel == 'B')
                Global.IsZoneBPause = false;

            // The line is not removed after a track starts, so each later ParseTodayList call
            // plays the next track of this playlist until the end time passes.
            PlayM3u(M3uFilePath, WaitTime, false);

            return true;
        }

        /// <summary>
        /// A one-off file: it is played once and its line removed at once, unless the restart flag
        /// is 1, in which case the line is dropped unplayed.
        /// </summary>
        private bool PlayMp3Command(string CommandLine, string Mp3FileName)
        {
            if (EventListRestartFlag == 1)
            {
                RemoveFromQueueIfBegining(CommandLine);
                return false;
            }

            // A single file gets no known duration and no crossfade timer.
            CurrentSongDuration = -1;
            FadeTimerInterval = 0;

            Global.SetZoneInfo(Channel, Mp3FileName, "", "", "", "0", "No", "-1", "-1", Global.GetSongID(Mp3FileName), "-1");

            if (Channel == 'A')
                Global.IsZoneAPause = false;
            if (Channel == 'B')
                Global.IsZoneBPause = false;

            PlayMp3File(Mp3FileName, "", false, 0, 0, 0);

            RemoveFromQueueIfBegining(CommandLine);

            return true;
        }

        private void PlayM3u(string M3uFilePath, string WaitTime, bool IsLocal)
        {
            string M3uFileName = Path.GetFileName(M3uFilePath);
            string PlaylistId = M3uFileName.Replace(".m3u", "");

            NameValueCollection M3uFileList = new NameValueCollection();
            NameValueCollection M3uDurationList = new NameValueCollection();

            string[] lines = Global.ReadAllLines(M3uFilePath);

            // The sidecar shares the playlist's base name; an empty or unparsable file leaves
            // objXmlDoc null, so default trim and fade values apply.
            string XMLFilePath = M3uFilePath.Replace(".m3u", ".s3u");
            if (File.Exists(XMLFilePath))
            {
                string FileContent = Global.ReadAllText(XMLFilePath);
                if (FileContent != "")
                {
                    try
                    {
                        objXmlDoc = new XmlDocument();
                        objXmlDoc.LoadXml(FileContent);
                    }
                    catch
                    {
                        objXmlDoc = null;
                    }
                }
            }

            string PlaylistTitle = "";

            int i = 0;
            for (int j = 0; j < lines.Length; j++)
            {
                string line = lines[j];

                if (!line.StartsWith("#") && line != "" && line != null)
                {
                    M3uFileList.Add(i.ToString(), line);
                    i += 1;
                }
                else if (line.StartsWith("#M3UTITLE:"))
                {
                    // "#M3UTITLE: \"Morning\"" loses its prefix and then its first and last
                    // characters, giving Morning.
                    PlaylistTitle = line.Replace("#M3UTITLE: ", "");
                    PlaylistTitle = PlaylistTitle.Substring(1, PlaylistTitle.Length - 2);
                }
                else if (line.StartsWith("#EXTINF:"))
                {
                    M3uDurationList.Add(i.ToString(), line);
                }
            }

            if (M3uFileList.Count != 0)
            {
                int k = 0;

                while (true)
                {
                    // The stored pointer is the last played index, so play resumes one past it.
                    // When that index does not exist, play wraps to 0: pointer "4" in a 5-track
                    // list gives 0, and no pointer ("-1") also gives 0.
                    int SongIndex = 0;
                    string LastPlayedIndex = GetLastPlayedSongIndex(M3uFileName);
                    if (LastPlayedIndex != "")
                    {
                        int PlaylistLastPlayed = int.Parse(LastPlayedIndex) + 1;
                        if (M3uFileList[PlaylistLastPlayed.ToString()] != null)
                            SongIndex = PlaylistLastPlayed;
                    }

                    // Checked on each pass, so once the playlist's end time has gone by no further
                    // track is tried.
                    if (GetRemainingTime(WaitTime) < 0)
                        break;

                    string Mp3FileName = M3uFileList[SongIndex.ToString()];

                    // SongEndingType still holds the current track's Ending here. An early start
                    // goes ahead only for Ending 1 with a positive crossfade; otherwise nothing is
                    // played and the current track runs to its end.
                    if (IsStartEarly)
                    {
                        if (SongEndingType == 1
                            && SystemParam.GetCrossFadeValue() > 0)
                        {
                            IsStartEarly = false;
                            IsPlayingEarly = true;
                            Global.WriteLine("Channel " + Channel + "|" + "Next Song (" + Mp3FileName + ") Play Early (" + CurrentPlayingSong + " Ending - " + SongEndingType + ")");
                        }
                        else
                        {
                            IsStartEarly = false;
                            IsPlayingEarly = false;
                            Global.WriteLine("Channel " + Channel + "|" + "Do Not Play Next Song (" + Mp3FileName + ") Early (" + CurrentPlayingSong + " Ending - " + SongEndingType + ")");
                            return;
                        }
                    }

                    int LicenseType = 0;
                    Global.SetZoneInfo(Channel, "", "", PlaylistTitle, "", "0", "No", "-1", "-1", "", "-1");
                    // Also writes title, artist, song ID and duration into the zone info and sets
                    // CurrentSongDuration before the trim values adjust it.
                    bool pass = ParseM3uLine(M3uDurationList[SongIndex.ToString()], Mp3FileName, out LicenseType);

                    if (pass)
                    {
                        // Messages have no sidecar entries, so album art and trim lookups are
                        // skipped for them.
                        if (!Mp3FileName.StartsWith("Msg_"))
                        {
                            ParseAlbumArt(PlaylistId, Mp3FileName.Replace(".mp3", ""));
                            ParseTrimFadeValues(PlaylistId, Mp3FileName.Replace(".mp3", ""));
                        }

                        k = 0;
                        PlayMp3File(Mp3FileName, M3uFileName, IsLocal, LicenseType, SongIndex, SongEndingType);

                        break;
                    }

                    // A rejected track still moves the pointer forward in memory and in the file,
                    // so the next pass tries the following index.
                    k++;
                    SetLastPlayedSongIndex(M3uFileName, SongIndex);
                    SavePlaylistLastPointer(M3uFileName, SongIndex.ToString());

                    // After 10 failed tracks in a row the loop gives up until the next call.
                    if (k >= 10)
                    {
                        break;
                    }
                }
            }

            // Dropping the sidecar here keeps later calls from reading another playlist's values.
            lines = null;
            if (objXmlDoc != null)
                objXmlDoc = null;

            M3uFileList.Clear();
            M3uFileList = null;

            M3uDurationList.Clear();
            M3uDurationList = null;
        }

        /// <summary>
        /// Reads the Ending value at "/PL&lt;playlist&gt;/S&lt;song ID&gt;/Ending" from the loaded
        /// sidecar; 0 when there is no sidecar, no node or no number.
        /// </summary>
        private int SongFadeType(string PlaylistId, string Mp3FileName)
        {
            int RetVal = 0;
            if (objXmlDoc != null)
            {
                string XmlNodePath = "/PL" + PlaylistId + "/S" + Global.GetSongID(Mp3FileName) + "/Ending";
                if (objXmlDoc.SelectSingleNode(XmlNodePath) != null)
                    int.TryParse(objXmlDoc.SelectSingleNode(XmlNodePath).InnerText, out RetVal);
            }

            return RetVal;
        }

        /// <summary>
        /// Decides whether there is a next event to crossfade into. It drops comment, PlayCmd and
        /// invalid lines from the real queue, and may load PlayCmd options on the way. It returns
        /// false when the queue is empty and true when only one line remains.
        /// </summary>
        private bool ParseTodayListForFadeEvent(int Duration)
        {
            bool RetVal = true;
            string[] split;

            while (true)
            {
                if (TodayEventList == null)
                    return false;

                if (TodayEventList.Count == 0)
                    return false;

                if (TodayEventList.Count == 1)
                    return true;

                string Line = TodayEventList.Peek().ToString();

                if (Line.StartsWith("PlayCmd"))
                    ParsePlayCommandLine(Line.Replace("PlayCmd ", ""));

                if (Line.StartsWith("#") || Line == "" || Line.StartsWith("PlayCmd"))
                {
                    RemoveFromQueueIfBegining(Line);
                    continue;
                }


                split = Line.Split(' ');

                if (ParseCommandLine(split[0].ToLower(), Line))
                    break;

                RemoveFromQueueIfBegining(Line);
            }

            // The current track's end time is now plus its duration in milliseconds.
            DateTime SongEndTime = Global.GetDateTimeInDate().AddMilliseconds(Duration);

            // If the track would end at or after the playlist's end time, crossfade is only kept
            // when the line after it is another PlayFromList. For example, now 13:57:00 and 200000
            // ms gives an end of 13:00:20 past; with an end time of 14:00:00 that is -20, so the
            // next line decides. An end time of 14:05:00 gives 280 and keeps crossfade.
            if (split[0].ToLower() == "playfromlist")
            {
                string PrevWaittimeDate = Global.GetDate() + " " + split[4].Trim('\"');
                DateTime PrevWaittime = Global.DateTimeParse(PrevWaittimeDate);
                TimeSpan ts = PrevWaittime - SongEndTime;
                int totalRemainingSeconds = (int)Math.Round(ts.TotalSeconds);
                bool isWaittimeOverflow = totalRemainingSeconds > 0;
                if (isWaittimeOverflow == false)
                {
                    int i = 0;
                    string nextCommandLine = "";
                    // At least two lines remain at this point, so this takes the line after the
                    // current PlayFromList.
                    foreach (string value in TodayEventList)
                    {
                        nextCommandLine = value;
                        i++;
                        if (i == 2)
                            break;
                    }

                    string[] nextSplit = nextCommandLine.Split(' ');
                    if (nextSplit[0].ToLower() != "playfromlist")
                        RetVal = false;
                }
            }

            return RetVal;
        }

        /// <summary>
        /// Reads the track's Ending, IsTrim, StartPos and EndPos from
        /// "/PL&lt;playlist&gt;/S&lt;song&gt;/" in the sidecar. From these it sets SongEndingType,
        /// the crossfade timer and the fade time shown in the zone info. Without a sidecar, Ending
        /// is "1" and no trim applies.
        /// </summary>
        private void ParseTrimFadeValues(string PlaylistId, string SongId)
        {
            string Ending = "1", IsTrim = "No", StartPos = "-1", EndPos = "-1";
            int FadeTime, TrimStart, TrimEnd;

            if (objXmlDoc != null)
            {
                string XmlNodePath = "/PL" + PlaylistId + "/S" + SongId + "/";

                if (objXmlDoc.SelectSingleNode(XmlNodePath + "Ending") != null)
                    Ending = objXmlDoc.SelectSingleNode(XmlNodePath + "Ending").InnerText;

                if (objXmlDoc.SelectSingleNode(XmlNodePath + "IsTrim") != null)
                    IsTrim = objXmlDoc.SelectSingleNode(XmlNodePath + "IsTrim").InnerText;

                if (objXmlDoc.SelectSingleNode(XmlNodePath + "StartPos") != null)
                    StartPos = objXmlDoc.SelectSingleNode(XmlNodePath + "StartPos").InnerText;

                if (objXmlDoc.SelectSingleNode(XmlNodePath + "EndPos") != null)
                    EndPos = objXmlDoc.SelectSingleNode(XmlNodePath + "EndPos").InnerText;


                // Trim needs both positions; a missing or "-1" value forces IsTrim to "No",
                // whatever the sidecar says.
                if (StartPos == "" || StartPos == "-1" || EndPos == "" || EndPos == "-1")
                    IsTrim = "No";
                else
                {
                    // An end that is not a positive number leaves the track untrimmed (Mp3Events plays it whole).
                    if (int.TryParse(EndPos, out TrimEnd) && TrimEnd > 0 && int.TryParse(StartPos, out TrimStart))
                        CurrentSongDuration = TrimEnd - TrimStart;
                }
            }

            int.TryParse(Ending, out SongEndingType);

            FadeTime = CurrentSongDuration;

            // With crossfade 5000 ms and a 180000 ms track, the next track is due at 175000 ms.
            // The displayed fade time is shortened only for Ending 1; when no next event is found
            // the timer is 0.
            if (SystemParam.GetCrossFadeValue() > 0 && CurrentSongDuration > 0)
            {
                bool IsNextSongFound = ParseTodayListForFadeEvent(CurrentSongDuration);
                if (IsNextSongFound)
                {
                    FadeTimerInterval = CurrentSongDuration - SystemParam.GetCrossFadeValue();

                    if (SongEndingType == 1)
                        FadeTime = CurrentSongDuration - SystemParam.GetCrossFadeValue();
                }
                else
                    FadeTimerInterval = 0;
            }
            else
                FadeTimerInterval = 0;

            Global.SetZoneInfo(Channel, null, null, null, null, Ending, IsTrim, StartPos, EndPos, null, FadeTime.ToString());
        }

        /// <summary>
        /// Only runs when album art is switched on ("1") and a sidecar is loaded. It clears the
        /// zone's art field first. If the file named in the sidecar exists under the mp3 folder,
        /// its full path is shown. Otherwise a background thread downloads it and the field stays
        /// empty for now.
        /// </summary>
        private void ParseAlbumArt(string PlaylistId, string SongId)
        {
            if (Global.SysParam["ShowAlbumArt"] != null && objXmlDoc != null)
            {
                if (Global.SysParam["ShowAlbumArt"] == "1")
                {
                    Global.SetZoneInfo(Channel, null, null, null, "", "0", null, null, null, null, null);

                    string AlbumArtPath = null;
                    string XmlNodePath = "/PL" + PlaylistId + "/S" + SongId + "/AlbumArt";

                    if (objXmlDoc.SelectSingleNode(XmlNodePath) != null)
                        AlbumArtPath = objXmlDoc.SelectSingleNode(XmlNodePath).InnerText;

                    if (AlbumArtPath != null && AlbumArtPath != "")
                    {
                        string fnAlbumArt = Global.Mp3Path + AlbumArtPath;
                        bool exist = File.Exists(fnAlbumArt);
                        if (!exist)
                        {
                            DownloadAlbumArt downMedClass = new DownloadAlbumArt();

                            downMedClass.AlbumArt = AlbumArtPath;
                            downMedClass.Channel = Channel;
                            downMedClass.Mp3Name = Global.ZoneInfo["Zone" + Channel + "Song"];

                            System.Threading.Thread myThread = new System.Threading.Thread(new System.Threading.ThreadStart(downMedClass.Download));
                            myThread.IsBackground = true;
                            myThread.Start();
                        }

                        if (exist)
                        {
                            Global.SetZoneInfo(Channel, null, null, null, fnAlbumArt, null, null, null, null, null, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the source of a track: licensed (type 1) songs on channel A come from the
        /// in-memory buffer keyed "&lt;playlist&gt;_&lt;song&gt;"; everything else comes from disk.
        /// There are three outcomes. A failed decryption advances the pointer past the track. A
        /// found track is started. A missing track triggers failover.
        /// </summary>
        private void PlayMp3File(string Mp3File, string M3uFile, bool IsLocal, int LicenseType, int Index, int FadeType)
        {
            string ToBePlayFile = "";
            bool exist = true;

            // Messages and tracks of a playlist whose name starts with "default" always use the
            // disk path, even when licensed.
            if (Channel == 'A' && LicenseType == 1 && !Mp3File.StartsWith("Msg_") && !M3uFile.StartsWith("default"))
            {
                bool isExist = false;
                if (Global.BufferEventList != null)
                    isExist = Global.BufferEventList.ContainsKey(M3uFile + "_" + Mp3File);

                if (!isExist)
                {
                    exist = false;
                }
                else
                {
                    string fnMp3File = Global.Mp3Path + "E_" + Mp3File;

                    byte[] fileContent = (byte[])Global.BufferEventList[M3uFile + "_" + Mp3File];

                    Global.WriteLine("Channel " + Channel + "|" + "Decrypt File [" + M3uFile + " - " + Mp3File + "]");
                    // The "E_" prefix gives the temp copy the name "<ch>_E_<song>", which
                    // StopPlayingAndLogIt deletes after play.
                    ToBePlayFile = DecryptedFilePath(fileContent, "E_" + Mp3File);

                    Global.WriteLine("Channel " + Channel + "|" + "Playing [" + M3uFile + " - " + Mp3File + "] from buffer");

                    PlayFromBufferSongs[M3uFile + "_" + Mp3File] = "true";
                    fileContent = null;
                }
            }
            else
            {
                ToBePlayFile = Global.Mp3Path + Mp3File;
                if (!File.Exists(ToBePlayFile))
                {
                    exist = false;
                }
                else
                {
                    Global.WriteLine("Channel " + Channel + "|" + "Decrypt File [" + M3uFile + " - " + Mp3File + "]");
                    ToBePlayFile = DecryptedFilePath(Mp3File);

                    Global.WriteLine("Channel " + Channel + "|" + "Playing [" + M3uFile + " - " + Mp3File + "] from disk");
                }
            }

            // An empty path with the file present means decryption failed: the track is skipped by
            // saving its index as last played.
            if (ToBePlayFile == "" & exist == true)
            {
                Global.WriteLine("Channel " + Channel + "|" + "File Not Decrypt - Skip it from " + (LicenseType == 1 ? "buffer" : "disk") + " [" + M3uFile + " - " + Mp3File + "] (" + Index + ")");
                SetLastPlayedSongIndex(M3uFile, Index);
                SavePlaylistLastPointer(M3uFile, Index.ToString());
            }
            else if (exist == true)
            {
                // Shifting current to previous keeps a still-playing track reachable, so the next
                // stop ends that one first.
                PreviouslyPlayingPlaylist = CurrentPlayingPlaylist;
                CurrentPlayingPlaylist = M3uFile;

                PreviouslyPlayingSong = CurrentPlayingSong;
                CurrentPlayingSong = Mp3File;

                // Volume starts at 100, is replaced by the zone's music or message setting, and
                // for music by a positive PlayCmd Volume, then is multiplied by 10. With
                // MusicVolumeZoneA "70" and "Volume:80", the result is 800.
                int Volume = 100;
                if (Mp3File.StartsWith("Msg_"))
                {
                    if (Global.SysParam["MessageVolumeZone" + Channel] != "")
                        Volume = int.Parse(Global.SysParam["MessageVolumeZone" + Channel]);
                }
                else
                {
                    if (Global.SysParam["MusicVolumeZone" + Channel] != "")
                        Volume = int.Parse(Global.SysParam["MusicVolumeZone" + Channel]);

                    string VolumePlayCommand = GetPlayCommandValue("Volume");
                    if (VolumePlayCommand != "")
                    {
                        int val = 0;
                        int.TryParse(VolumePlayCommand, out val);
                        if (val > 0)
                            Volume = val;
                    }
                }

                Volume = Volume * 10;

                // While the zone's video fade flag is "1", the stored CurrentVolume is used in
                // place of the configured one.
                if (Global.ZoneOtherInfo["Zone" + Channel + "IsVideoFadeApply"] != "1")
                    CurrentVolume = Volume;
                else
                    int.TryParse(CurrentVolume.ToString(), out Volume);


                // Only the in-memory position is updated here; the pointer file is written when
                // the track is stopped.
                SetLastPlayedSongIndex(M3uFile, Index);

                IsPlaying = true;

                // A negative crossfade value delays music by that many milliseconds and blocks the
                // calling thread. For example, -3000 sleeps 3 seconds.
                if (!Mp3File.StartsWith("Msg_") && SystemParam.GetCrossFadeValue() < 0)
                {
                    //Milisecond assign as -Ve so always wait
                    int CrossFadeMilisecond = SystemParam.GetCrossFadeValue();
                    Global.WriteLine("Channel " + Channel + "|" + "Play song " + (CrossFadeMilisecond / 1000) + " seconds late as per cross-fade settings");
                    System.Threading.Thread.Sleep(Math.Abs(CrossFadeMilisecond));
                    Global.WriteLine("Channel " + Channel + "|" + "Play song after wait " + (CrossFadeMilisecond / 1000) + " seconds");

                }

                int PlayResult = Mp3Events.PlayMp3(ToBePlayFile, Channel, Volume, Mp3File, NotifyForm);
                // A result of 1 counts as a failed start, so the track is force-stopped without
                // being logged. After an early start the previous track still plays: it stays the
                // current track, so the stop reaches the failed one.
                if (PlayResult == 1)
                {
                    string StillPlayingSong = PreviouslyPlayingSong, StillPlayingPlaylist = PreviouslyPlayingPlaylist;
                    PreviouslyPlayingSong = ""; PreviouslyPlayingPlaylist = "";
                    IsPlaying = false;
                    StopPlayingAndLogIt(true, false);
                    if (StillPlayingSong != "") { CurrentPlayingSong = StillPlayingSong; CurrentPlayingPlaylist = StillPlayingPlaylist; IsPlaying = true; }
                }
                else
                {
                    if (Channel == 'A')
                        Global.ZoneAIsPlayingStart = true;
                    else if (Channel == 'B')
                        Global.ZoneBIsPlayingStart = true;

                    // Messages and default-playlist tracks have no reliable #EXTINF duration, so
                    // the player's length is shown.
                    if (Mp3File.StartsWith("Msg_") || Mp3File.StartsWith("default"))
                        Global.SetZoneInfo(Channel, null, null, null, null, null, null, null, null, null, Mp3Events.GetSongLength(Channel, Mp3File).ToString());

                    // The failover marker is set only when the track really started, so the stop
                    // log names the failover list.
                    if (IsFailoverPlaying == true)
                        PlayFromFailoverSongs[M3uFile + "_" + Mp3File] = "true";
                }

                // Cleared after any start attempt, so the next missing track begins a fresh
                // failover sequence.
                IsFailoverPlaying = false;
            }
            else
            {
                // A missing message is skipped without failover. For a missing song, the pointer
                // moves past it unless it is the track currently being buffered or downloaded, in
                // which case it is tried again on the next pass.
                if (!Mp3File.StartsWith("Msg_"))
                {
                    if (Channel == 'A' && LicenseType == 1)
                    {
                        if (BufferEventManager.CurrentBufferingSong != M3uFile + "_" + Mp3File)
                        {
                            Global.WriteLine("Channel " + Channel + "|" + "Not Exist in buffer and not Buffering - Skip it - Playfrom Failover [" + M3uFile + " - " + Mp3File + "] (" + Index + ")");
                            SetLastPlayedSongIndex(M3uFile, Index);
                            SavePlaylistLastPointer(M3uFile, Index.ToString());
                        }
                        else
                            Global.WriteLine("Channel " + Channel + "|" + "Still Buffering [" + M3uFile + " - " + Mp3File + "], hold for that song. So Playfrom Failover.");
                    }
                    else
                    {
                        if (DownloadMedia.CurrentDownloadingSong != Mp3File)
                        {
                            Global.WriteLine("Channel " + Channel + "|" + "Not Exist on disk and not downloading - Skip it - Playfrom Failover [" + M3uFile + " - " + Mp3File + "] (" + Index + ")");
                            SetLastPlayedSongIndex(M3uFile, Index);
                            SavePlaylistLastPointer(M3uFile, Index.ToString());
                        }
                        else
                            Global.WriteLine("Channel " + Channel + "|" + "Still Downloading [" + M3uFile + " - " + Mp3File + "], hold for that song. So Playfrom Failover.");
                    }

                    // The first miss plays the failover playlist. A miss during failover goes to
                    // default.m3u, unless the missing file's own name starts with "default".
                    if (IsFailoverPlaying == false)
                        PlayFromFailoverPlaylist();
                    else
                    {
                        IsFailoverPlaying = false;
                        IsPlaying = false;
                        if (!Mp3File.StartsWith("default"))
                            PlayFromDefaultPlaylist();
                    }
                }
            }
        }

        /// <summary>
        /// The buffer data starts with a 16-byte block read as ASCII text; that text in UTF-16
        /// gives a 32-byte (256-bit) key. The salt from AppCryptography is the IV for Rijndael with
        /// a 256-bit block. The rest of the bytes are decrypted into
        /// "&lt;TempPath&gt;&lt;ch&gt;_&lt;name&gt;". The method returns that path, or "" when
        /// decryption throws.
        /// </summary>
        private string DecryptedFilePath(byte[] EncryptFileContent, string Mp3File)
        {
            byte[] EncryptedUserKey = new byte[16];

            for (int j = 0; j < 16; j++)
            {
                EncryptedUserKey[j] = EncryptFileContent[j];
            }

            System.Text.ASCIIEncoding oASCIIEnc = new System.Text.ASCIIEncoding();
            string MyUserKey = oASCIIEnc.GetString(EncryptedUserKey);

            System.Text.UnicodeEncoding oUnicode = new System.Text.UnicodeEncoding();
            byte[] yourKey = oUnicode.GetBytes(MyUserKey);

            byte[] yourSalt = AppCryptography.GetSaltByteArray();

            string TempDecrptFile = Global.TempPath + Channel + "_" + Mp3File;

            FileInfo flTemp = new FileInfo(TempDecrptFile);
            // An existing temp copy means this track is still open. The current playback is
            // force-stopped without logs, then the copy is deleted after 100 ms. If the delete
            // fails, the old copy's path is returned and nothing is decrypted.
            if (flTemp.Exists)
            {
                Global.WriteLine("Channel " + Channel + "|" + "DecryptedFilePath: File Exists... " + flTemp.LastWriteTime.ToString());

                StopPlayingAndLogIt(true, false);

                try
                {
                    System.Threading.Thread.Sleep(100);
                    flTemp.Delete();
                }
                catch (Exception ex)
                {
                    Global.WriteLine("Channel " + Channel + "|" + "DecryptedFilePath: Error in Deleting File... " + ex.Message);
                    flTemp = null;
                    return TempDecrptFile;
                }
            }
            flTemp = null;

            try
            {
                FileStream outStream = new FileStream(TempDecrptFile, FileMode.Create);

                System.Security.Cryptography.RijndaelManaged newAlg = new System.Security.Cryptography.RijndaelManaged();
                newAlg.BlockSize = 256;
                System.Security.Cryptography.CryptoStream aesDecryptedCryptoStream = new System.Security.Cryptography.CryptoStream(outStream, newAlg.CreateDecryptor(yourKey, yourSalt), System.Security.Cryptography.CryptoStreamMode.Write);
                // The first 16 bytes are the key block, so the encrypted data starts at offset 16.
                aesDecryptedCryptoStream.Write(EncryptFileContent, 16, EncryptFileContent.Length - 16);
                aesDecryptedCryptoStream.FlushFinalBlock();
                aesDecryptedCryptoStream = null;

                newAlg = null;

                outStream.Close();
                outStream.Dispose();
                outStream = null;

                EncryptFileContent = null;
            }
            catch (Exception ex)
            {
                Global.WriteLine("Channel " + Channel + "|" + "DecryptedFilePath: Error in Decryption... " + ex.Message);
                TempDecrptFile = "";
            }

            return TempDecrptFile;
        }

        /// <summary>
        /// Disk files are decrypted whole into "&lt;ch&gt;_&lt;song&gt;", except files named
        /// "default..." or "Msg_...", which are played in place.
        /// </summary>
        private string DecryptedFilePath(string Mp3File)
        {
            string fnMp3File = Global.Mp3Path + Mp3File;

            if (Mp3File.StartsWith("default") || Mp3File.StartsWith("Msg_"))
                return fnMp3File;
            else
                return DecryptedFilePath(File.ReadAllBytes(fnMp3File), Mp3File);
        }

        /// <summary>
        /// Stores the position as
        /// "&lt;playlists&gt;&lt;pl_rock&gt;7&lt;/pl_rock&gt;&lt;/playlists&gt;" in
        /// pl_pointer_&lt;ch&gt;.xml, using the name before the first dot ("rock.m3u" becomes
        /// pl_rock). The file is created with an empty root if absent. Errors are logged, not
        /// thrown.
        /// </summary>
        private void SavePlaylistLastPointer(string M3uFileName, string PointerIndex)
        {
            string filePath = Global.TempPath + "pl_pointer_" + Channel + ".xml";

            if (!File.Exists(filePath))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.AppendChild(xmlDoc.CreateElement("playlists"));
                Global.WriteFile(filePath, xmlDoc.OuterXml);
                xmlDoc = null;
            }

            string M3uFileNameTmp = M3uFileName.Split('.')[0];

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc = Global.ReadXMLFile(filePath, xmlDoc);
                if (xmlDoc != null)
                {
                    XmlNode Node = xmlDoc.SelectSingleNode("playlists/pl_" + M3uFileNameTmp);
                    if (Node == null)
                        Global.AddXMLNode(xmlDoc, xmlDoc.SelectSingleNode("playlists"), "pl_" + M3uFileNameTmp, PointerIndex);
                    else
                        Global.EditXMLNode(Node, PointerIndex);

                    Node = null;

                    Global.WriteFile(filePath, xmlDoc.OuterXml);
                }
                xmlDoc = null;
            }
            catch (Exception ex)
            {
                Global.WriteLine("SavePlaylistLastPointer|Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the cached index if present, otherwise the index saved in the pointer file, or
        /// "-1" when neither exists or the file cannot be read. A value read from the file is not
        /// put in the cache.
        /// </summary>
        private string GetLastPlayedSongIndex(string M3uFileName)
        {
            if (PlayListIndex[M3uFileName] == null)
            {
                int index = -1;

                string filePath = Global.TempPath + "pl_pointer_" + Channel + ".xml";
                if (File.Exists(filePath))
                {
                    try
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc = Global.ReadXMLFile(filePath, xmlDoc);
                        if (xmlDoc != null)
                        {
                            string M3uFileid = M3uFileName.Split('.')[0];

                            XmlNode Node = xmlDoc.SelectSingleNode("playlists/pl_" + M3uFileid);
                            if (Node != null)
                                int.TryParse(Node.InnerText, out index);

                            Node = null;
                        }
                        xmlDoc = null;
                    }
                    catch (Exception ex)
                    {
                        Global.WriteLine("GetLastPlayedSongIndex|Error: " + ex.Message);
                    }
                }
                return index.ToString();
            }
            else
                return PlayListIndex[M3uFileName];
        }

        /// <summary>
        /// Updates the cache, and on channel A also the global channel A copy. An empty playlist
        /// name, as for PlayMp3 files, is ignored.
        /// </summary>
        private void SetLastPlayedSongIndex(string M3uFileName, int index)
        {
            if (M3uFileName == "")
                return;

            if (PlayListIndex[M3uFileName] == null)
                PlayListIndex.Add(M3uFileName, index.ToString());
            else
                PlayListIndex.Set(M3uFileName, index.ToString());

            if (Channel == 'A')
            {
                if (Global.ChannelAPlayListIndex[M3uFileName] == null)
                    Global.ChannelAPlayListIndex.Add(M3uFileName, index.ToString());
                else
                    Global.ChannelAPlayListIndex.Set(M3uFileName, index.ToString());
            }
        }

        /// <summary>
        /// Seconds from now until the given time today, rounded, and negative once it has passed.
        /// For example, at 13:59:30, "14:00:00" gives 30.
        /// </summary>
        private int GetRemainingTime(string WaitTime)
        {
            DateTime CurrentTime = Global.GetDateTimeInDate();
            string WaittimeDate = Global.GetDate() + " " + WaitTime;
            DateTime waitTime = Global.DateTimeParse(WaittimeDate);
            TimeSpan ts = waitTime - CurrentTime;
            int totalRemainingSeconds = (int)Math.Round(ts.TotalSeconds);

            return totalRemainingSeconds;
        }

        bool ParseM3uLine(string line, string Mp3FileName, out int LicenseType)
        {
            string SongTitle = "";
            string ArtistName = "";

            bool RtnVal = true;
            CurrentSongDuration = 0;

            string DurationInSeconds = line.Split('|')[0];
            DurationInSeconds = DurationInSeconds.Replace("#EXTINF:", "");
            if (DurationInSeconds != "")
                CurrentSongDuration = int.Parse(DurationInSeconds);

            if (CurrentSongDuration != 0)
                CurrentSongDuration = CurrentSongDuration * 1000;

            // The license type sits between the first "|" and the first ","; for
            // "#EXTINF:180|1,Title" it parses to 1. If that text is not a number, the value is 0.
            int.TryParse(line.Substring(line.IndexOf("|") + 1, line.IndexOf(",") - (line.IndexOf("|") + 1)), out LicenseType);

            SongTitle = line.Substring(line.IndexOf(",") + 1);

            // In "180|1,Hit <Band> [{US,GB}]" the title is cut one character before the last "<",
            // dropping the space and giving Hit; the artist is the text between the last "<" and
            // the last ">", giving Band.
            if (line.LastIndexOf("<") > 0)
            {
                SongTitle = SongTitle.Substring(0, SongTitle.LastIndexOf("<") - 1);

                ArtistName = line.Substring(line.LastIndexOf("<") + 1);
                ArtistName = ArtistName.Substring(0, ArtistName.LastIndexOf(">"));
            }
            else if (line.LastIndexOf("[") > 0)
                SongTitle = SongTitle.Substring(0, SongTitle.LastIndexOf("[") - 1);

            // The track's list "{US,GB}" becomes ",US,GB,"; the check only runs when exactly one
            // of the two subscriber lists is set.
            if (line.LastIndexOf("[") > 0)
            {
                string NoCRCountries = line.Substring(line.LastIndexOf("[") + 1);
                NoCRCountries = NoCRCountries.Substring(0, NoCRCountries.LastIndexOf("]"));

                NoCRCountries = NoCRCountries.Trim('{').Trim('}');
                NoCRCountries = "," + NoCRCountries + ",";

                if (Global.SysParam["SubscriberCopyrightCountries"] != "" && Global.SysParam["SubscriberNonCopyrightCountries"] == "")
                {
                    string SubscriberCopyrightCountries = Global.SysParam["SubscriberCopyrightCountries"];
                    SubscriberCopyrightCountries = SubscriberCopyrightCountries.Trim('{').Trim('}');
                    SubscriberCopyrightCountries = "," + SubscriberCopyrightCountries + ",";
                    // The track passes only if its whole list appears as a block in the subscriber
                    // list: ",US,GB,FR," contains ",US,GB," and passes, while ",GB,US," does not
                    // and the track is skipped.
                    if (SubscriberCopyrightCountries.IndexOf(NoCRCountries) < 0)
                    {
                        SystemLogs.WriteSongLogs(Channel, Mp3FileName, "Skipped by copyright country validation");
                        RtnVal = false;
                    }
                }
                else if (Global.SysParam["SubscriberCopyrightCountries"] == "" && Global.SysParam["SubscriberNonCopyrightCountries"] != "")
                {
                    string SubscriberNonCopyrightCountries = Global.SysParam["SubscriberNonCopyrightCountries"];
                    SubscriberNonCopyrightCountries = SubscriberNonCopyrightCountries.Trim('{').Trim('}');
                    SubscriberNonCopyrightCountries = "," + SubscriberNonCopyrightCountries + ",";
                    if (SubscriberNonCopyrightCountries.IndexOf(NoCRCountries) >= 0)
                    {
                        SystemLogs.WriteSongLogs(Channel, Mp3FileName, "Skipped by copyright country validation");
                        RtnVal = false;
                    }
                }
            }

            SongTitle = SongTitle.Trim();
            ArtistName = ArtistName.Trim();

            Global.SetZoneInfo(Channel, SongTitle, ArtistName, null, "", null, null, null, null, Global.GetSongID(Mp3FileName), CurrentSongDuration.ToString());
            return RtnVal;
        }

        /// <summary>
        /// Dequeues only when the head still equals this text, so a line already removed by a
        /// nested call is not removed twice along with the line after it. The queue must be
        /// non-null and non-empty, since Queue.Peek throws on an empty queue.
        /// </summary>
        void RemoveFromQueueIfBegining(string line)
        {
            if (TodayEventList.Peek().ToString() == line)
            {
                TodayEventList.Dequeue();
            }
        }
        #endregion

        #region Failover Playlist Playing Methods
        /// <summary>
        /// Uses the configured failover playlist, or default.m3u when the setting is empty, "0.m3u"
        /// or names a missing file.
        /// </summary>
        public void PlayFromFailoverPlaylist()
        {
            string FailoverPlaylistName = Global.SysParam["FailoverPlaylist"];
            if (FailoverPlaylistName == "" || FailoverPlaylistName == "0.m3u")
                FailoverPlaylistName = "default.m3u";
            else
            {
                string M3uFilePath = Global.M3uPath + FailoverPlaylistName;
                if (!File.Exists(M3uFilePath))
                {
                    Global.WriteLine("Channel " + Channel + "|" + "Failover Playlist Not Found");
                    FailoverPlaylistName = "default.m3u";
                }
            }

            this.FailoverPlaylistName = FailoverPlaylistName;
            PlayFromCustomFailoverPlaylist(FailoverPlaylistName);
        }

        private void PlayFromDefaultPlaylist()
        {
            PlayFromCustomFailoverPlaylist("default.m3u");
        }

        /// <summary>
        /// Sets IsFailoverPlaying, then plays through PlayFromListCommand with a made-up line in
        /// the scheduled format. The end time is 10 seconds from now, so the time checks pass and
        /// one track is started. The made-up line is not in the queue, so no queue line is removed
        /// for it.
        /// </summary>
        private void PlayFromCustomFailoverPlaylist(string PlayName)
        {
            string PlaylistType = "Failover";
            if (PlayName.StartsWith("default"))
                PlaylistType = "Default";

            IsFailoverPlaying = true;
            string PlaylistExecutingStartTime;

            DateTime msgPlayStart = Global.GetDateTimeInDate();

            msgPlayStart = msgPlayStart.AddSeconds(10);
            PlaylistExecutingStartTime = msgPlayStart.ToString("HH:mm:ss");

            Global.WriteLine("Channel " + Channel + "|" + "PlayFrom " + PlaylistType + " Playlist - " + PlayName);
            PlayFromListCommand("PlayFromList " + PlayName + " -d -t \"" + PlaylistExecutingStartTime + "\"", PlayName, PlaylistExecutingStartTime);
        }
        #endregion
    }

}
