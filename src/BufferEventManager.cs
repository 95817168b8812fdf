/*
 * Keeps an in-memory buffer of song files for one channel, filled by a background thread.
 * StartBuffering starts a thread that runs ValidateBuffer on a fresh instance. That pass reads
 * today's section of the channel's event file and walks its playfromlist and waituntil events. It
 * picks songs whose summed durations fill each time gap without exceeding the buffer limit. It
 * then evicts buffered songs that were not picked and downloads or shares bytes for the picked
 * ones in Global.BufferEventList, keyed "playlist_song". Per-playlist positions live in
 * TempBufferPlayListIndex during selection and in Global.BufferPlayListIndex after storing.
 * Global.KillBufferThread, RestartKilledBufferThread and ChannelA_ClickNextSong let other code
 * stop, repeat or re-run a pass.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using System.Xml;

namespace SolvoRix
{
    class BufferEventManager: IDisposable
    {
        #region Variable

        /// <summary>
        /// Channel letter; it is placed in the event file name as
        /// "&lt;serial&gt;_&lt;channel&gt;.evt".
        /// </summary>
        public char Channel = 'A';
        /// <summary>
        /// Today's playfromlist and waituntil lines, each with the text of the latest "#" header
        /// appended after a space. It stays null when the file is missing or the channel is paused.
        /// </summary>
        private Array AlldaysEventList = null;

        /// <summary>
        /// Index of the last song chosen for each playlist during the current selection pass. It is
        /// cleared at the start of each pass, so selection starts again from the played or saved
        /// position.
        /// </summary>
        private NameValueCollection TempBufferPlayListIndex = new NameValueCollection();
        /// <summary>
        /// "playlist_song" key of the song being stored, or "" when no store is in progress;
        /// StoreInBuffer sets and resets it.
        /// </summary>
        public static string CurrentBufferingSong = "";
        public static NameValueCollection RemovedPlaylist = new NameValueCollection(); //To Remove this playlist from buffer after complete playing all of this list songs. (Will be used from ChannelA.cs)
        #endregion

        #region Public

        /// <summary>
        /// Only one buffer thread runs at a time. Each start uses a new instance, so per-pass
        /// fields begin empty. The thread is a background thread, so it does not keep the process
        /// alive.
        /// </summary>
        public static void StartBuffering()
        {
            if (Global.ObjBufferThread != null)
            {
                // Any state other than Stopped, including Unstarted or waiting, counts as already
                // running.
                if (Global.ObjBufferThread.ThreadState != System.Threading.ThreadState.Stopped)
                {
                    Global.WriteLine_Temp("Buffering|Thread is already started");
                    return;
                }
            }

            ///Check is it Allow to Fill the Buffer.
            Global.KillBufferThread = false;
            // The kill flag is cleared first, so a flag left from an earlier thread cannot end the
            // new pass at once; if filling is not allowed, no thread is started.
            if (!CheckBufferIsAllowToFill()) return;

            BufferEventManager bem = new BufferEventManager();
            Global.ObjBufferThread = new Thread(new System.Threading.ThreadStart(bem.ValidateBuffer));
            Global.ObjBufferThread.Name = "BufferThread";
            Global.ObjBufferThread.IsBackground = true;
            Global.ObjBufferThread.Start();
        }

        /// <summary>
        /// Filling is refused only when SysParam "ApplyAdvUpdateControl" is "1" and
        /// IsAdvConnectionStart is false; any other parameter value allows it. ValidateSongs calls
        /// this again before each song, so a closed connection window stops a pass part way
        /// through.
        /// </summary>
        private static bool CheckBufferIsAllowToFill()
        {
            bool AllowFillBuffer = true;
            if (Global.SysParam["ApplyAdvUpdateControl"] == "1")
            {
                if (Global.IsAdvConnectionStart)
                {

                    Global.WriteLine("Buffering|AdvEDate=" + Global.AdvAutoConnectionEndTime.ToString());
                }
                else
                {
                    Global.WriteLine("Buffering|ApplyAdvUpdateControl=1 and RestrictAllTraffic=" + Global.SysParam["RestrictAllTraffic"] + ". Buffer not allow to download Songs. " + Thread.CurrentThread.Name + " thread.");
                    Global.WriteLine("Buffering|AdvSDate=" + Global.AdvIntervalConnectionStartTime.ToString() + ", AdvEDate=" + Global.AdvAutoConnectionEndTime.ToString());

                    AllowFillBuffer = false;
                }
            }
            return AllowFillBuffer;
        }

        /// <summary>
        /// A song chosen more than once for the buffer has a use count above 1. A normal removal
        /// then only lowers the count and keeps the bytes. WholePlayList removes the entry and its
        /// properties whatever the count. Example: with UsedCnt 2 and WholePlayList false the count
        /// drops to 1 and the bytes stay; the next such call removes them. An unknown key is only
        /// logged.
        /// </summary>
        public static void RemoveFromBuffer(string FileName, string M3uFileName, bool WholePlayList)
        {
            if (Global.BufferEventList.ContainsKey(M3uFileName + "_" + FileName))
            {
                int SongDuration = SongProperties.GetDuration(FileName, M3uFileName);
                int UsedCnt = SongProperties.GetUsedCount(FileName, M3uFileName);
                if (UsedCnt > 1 && !WholePlayList)
                {
                    SongProperties.DecreaseUsedCount(FileName, M3uFileName); //Decrease UsedCnt for this Mp3
                    Global.WriteLine("Buffering|Remove From Buffer but duplicated so don't remove it [" + FileName + "] (UsedCnt: " + UsedCnt.ToString() + ") - MSize: " + Global.GetEXEMemorySize());
                }
                else
                {
                    Global.BufferEventList.Remove(M3uFileName + "_" + FileName);
                    SongProperties.RemoveProperties(FileName, M3uFileName);
                    Global.WriteLine("Buffering|Removed From Buffer [" + M3uFileName + " - " + FileName + "] (D=" + SongDuration.ToString() + ") (BufferCount=" + Global.BufferEventList.Count.ToString() + ", BufferFilledDuration=" + GetFilledBufferDuration().ToString() + ") - MSize: " + Global.GetEXEMemorySize());
                }
            }
            else Global.WriteLine("Buffering|Removing: Not Found in Buffer [" + M3uFileName + " - " + FileName + "] - MSize: " + Global.GetEXEMemorySize());
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// One buffering pass: parse today's events, select songs, then make the buffer match the
        /// selection. A zero from ParseEventList (no file, paused, or no capacity) ends the pass
        /// quietly. Errors in either stage are logged and rethrown.
        /// </summary>
        private void ValidateBuffer()
        {
            try
            {
                if (this.ParseEventList() == 0) return;
                if (AlldaysEventList == null) return;
                
            }
            catch (Exception ex)
            {
                Global.WriteLine("Buffering|Crashing Error (ParseEventList) - " + ex.Message);
                throw ex;
            }
            // The kill flag is checked between stages so a stop request takes effect before any
            // buffer change.
            if (Global.KillBufferThread) return;
            Global.WriteLine_Temp("Buffering|Start Validate Buffer");

            // Without this clear, a repeated pass would continue from the songs the previous pass
            // chose instead of from the played position.
            TempBufferPlayListIndex.Clear(); //Clear last time Parameter
            try
            {
                NameValueCollection ValidatedSongs = GetValidatedSongs(); // Validated Songs.
                if (Global.KillBufferThread) return;
                
                ValidateSongs(ValidatedSongs);                
            }
            catch (Exception ex)
            {
                Global.WriteLine("Buffering|Crashing Error (GetValidatedSongs) - " + ex.Message);
                throw ex;
            }
            
            // Early returns above skip this block. The restart flag is cleared before the
            // recursive call, so one request causes only one extra pass on this same thread.
            Global.KillBufferThread = false;
            Global.GCCollect();
            if (Global.RestartKilledBufferThread)
            {
                Global.RestartKilledBufferThread = false; //Don't Restart next time.
                ValidateBuffer(); //Restart ValidateBuffer thread.                
            }
        }

        #region ParseEventList

        /// <summary>
        /// Returns today's day of the month (1 to 31) when buffering should go on, or 0 when it
        /// should not. An empty list for today is only logged and still returns the day. The pass
        /// then selects nothing, and MakeSpaceForValidatedSong removes every buffered song.
        /// </summary>
        private int ParseEventList()
        {
            AlldaysEventList = null;
            Global.WriteLine("Buffering|Start for Channel " + Channel.ToString());
            string EventFile = Global.DownloadPath + Global.SerialNumber + "_" + Channel.ToString() + ".evt";
            if (!System.IO.File.Exists(EventFile))
            {
                return 0;
            }
            
            int TodayDate = GetAllDaysEventList(EventFile); // Only Playfromlist and waituntil lines
            if (AlldaysEventList == null)
            {
                if (TodayDate == 0) //Event is paused 
                {
                    Global.WriteLine("Buffering|Channel " + Channel.ToString() + " is Paused. No need Bufferring");
                    return 0;
                }                
            }
            else
            {
                if (AlldaysEventList.Length == 0)
                {
                    Global.WriteLine("Buffering|No songs for Day " + TodayDate.ToString() + " for Bufferring!!!");
                }
            }

            // A zero or negative limit ends the pass before the shared hashtables are created.
            if (Global.BufferLimitInSeconds <= 0)
            {
                Global.WriteLine("Buffering|Buffer Capacity is less than 0, exit from thread");
                return 0;
            }

            if (Global.BufferEventList == null) Global.BufferEventList = new Hashtable();
            if (Global.BufferSongInfo == null) Global.BufferSongInfo = new Hashtable();
            return TodayDate;
        }

        /// <summary>
        /// Get list of today's Events (playfromlist & waituntil)
        /// </summary>
        private int GetAllDaysEventList(string EventFile)
        {
            // The file is read in sections. Today's section starts at a header beginning with "#"
            // plus today's date and ends at a line starting with "#end". Each "#" line's remaining
            // text is saved and appended to every event kept after it, so events carry the latest
            // header's text, today's header included. A "Pause " line met before the end of
            // today's section returns 0 and leaves AlldaysEventList null.
            string TodayDate = Global.GetDate();
            bool Start = false;
            string WaitTimeRoutingNo = "";
            Queue MyEventQueue = new Queue();
            string[] EvtArray = Global.ReadAllLines(EventFile);
            for (int i = 0; i < EvtArray.Length; i++)
            {
                string line = EvtArray[i];
                if (line == "") continue;
                if (line.StartsWith("Pause "))
                {
                    MyEventQueue = null;
                    return 0;
                }
                if (line.StartsWith("#"))
                {
                    WaitTimeRoutingNo = line.Substring(1);
                }
                // This test runs after the text is saved, so today's header text is attached to
                // the events that follow it. Inside the section, other "#" lines only change the
                // saved text; only "#end" stops collection.
                if (line.StartsWith("#" + TodayDate))
                {
                    Start = true;
                }
                else if (Start)
                {
                    if (line.StartsWith("#end"))
                    {
                        break;
                    }
                    // The match ignores case; the line itself is kept unchanged apart from the
                    // appended header text.
                    if (line.ToLower().StartsWith("playfromlist") || line.ToLower().StartsWith("waituntil"))
                    {
                        MyEventQueue.Enqueue(line + " " + WaitTimeRoutingNo);
                    }
                }
            }
            AlldaysEventList = MyEventQueue.ToArray();

            // The nonzero day tells ParseEventList this case apart from a pause; a date whose day
            // part is 15 returns 15.
            return Global.DateTimeParse(TodayDate, "MM-dd-yyyy").Day;
        }

        #endregion

        #region GetValidatedSongs

        /// <summary>
        /// Walks events in order and keeps TempPrevTime, the start of the current gap (midnight
        /// today at first). A playfromlist event whose wait time (time in field 4, date in field 5)
        /// is still ahead gets a gap from the later of TempPrevTime and now up to its wait time.
        /// That gap is filled from its playlist within the buffer capacity still free. Example: now
        /// 10:00, first wait 11:00 gives a 3600 s gap; with a 5000 s limit and 3700 s chosen, the
        /// next event has 1300 s left.
        /// </summary>
        private NameValueCollection GetValidatedSongs()
        {
            Global.WriteLine("Buffering|Get Validated Songs List");
            NameValueCollection ValidatedSongs = new NameValueCollection();
            string TempPrevTime = Global.GetDate() + " 00:00:00";
            long FutureBufferDuration = 0;

            foreach (string EventLine in AlldaysEventList) //this loop can work for atleast one playlist
            {
                String[] MyInfo = EventLine.Split(' ');
                Global.WriteLine_Temp("Buffering|GetValidatedSongs (myObj) =" + EventLine);
                if (MyInfo[0].ToLower() == "playfromlist")
                {
                    // Names are lowercased and unquoted so one playlist always yields the same
                    // keys.
                    string M3uFileName = MyInfo[1].ToLower().Trim(); M3uFileName = M3uFileName.Trim('"'); //For next playlist we should remove quotation
                    string WaitTime = MyInfo[5] + " " + MyInfo[4].Trim('"');

                    // A wait time already past only marks where the next gap starts; nothing is
                    // selected for it.
                    if (GetRemainingTime(WaitTime) < 0)
                    // It is checking for stop and continue time. For second iteration of day (we need copy the gap of time and buffered the smallest resulting gap duration songs
                    {
                        TempPrevTime = WaitTime;
                        continue;
                    }
                    Global.WriteLine_Temp("Buffering|Playlist [" + M3uFileName + "], WaitTime=" + WaitTime + " , TempPrevTime=" + TempPrevTime);

                    //Get the playlist duration [PlaylistDuration] for this Fparam (stopped time or waittime)
                    long PlaylistDuration = GetRemainingTime(WaitTime, TempPrevTime);

                    //Compare Remaining time with Buffer Limit
                    long RemainingBufferDuration = Global.BufferLimitInSeconds - FutureBufferDuration;
                    Global.WriteLine_Temp("Buffering|PlaylistDuration=" + PlaylistDuration.ToString() + ", BufferDuration=" + Global.BufferLimitInSeconds.ToString() +
                            " , RemainingBufferDuration=" + RemainingBufferDuration.ToString() + ", FutureBufferDuration=" + FutureBufferDuration.ToString());
                    GetValidatedSongsByPlaylistDuration(M3uFileName, PlaylistDuration, RemainingBufferDuration, ValidatedSongs, ref FutureBufferDuration);

                    //for iterations break point
                    if (FutureBufferDuration > Global.BufferLimitInSeconds)
                    {
                        // When the total equals the limit exactly, the loop goes on. The next
                        // playfromlist event then gets RemainingBufferDuration 0, so
                        // GetValidatedSongsByPlaylistDuration returns after looking at one song.
                        Global.WriteLine_Temp("Buffering|GetValidatedSongs break " + FutureBufferDuration.ToString() + " > " + Global.BufferLimitInSeconds.ToString());
                        break;
                    }
                    // This event's wait time becomes the start of the next event's gap.
                    TempPrevTime = WaitTime;
                }
                else if (MyInfo[0].ToLower() == "waituntil")  //Used for prev Waittime for (if playfromlist events are not available)
                {
                    // The waituntil line has its time at field 2 and its date at field 3. It only
                    // moves the start of the next gap forward.
                    TempPrevTime = MyInfo[3] + " " + MyInfo[2].Trim('"');
                }
            }
            Global.WriteLine_Temp("Buffering|Validated Songs=" + ValidatedSongs.Count.ToString());
            return ValidatedSongs;
        }

        /// <summary>
        /// Starts one past the playlist's last chosen or played index and wraps to the first song
        /// after the last. Songs that ParseM3uLine accepts are recorded in ValidatedSongs as
        /// "index_duration_uses". Every song's duration counts toward the gap, but only accepted
        /// songs count against the buffer. Example: gap 600 s, all songs accepted at 200, 250 and
        /// 300 s, start index -1 so 0. The totals go 200, 450, 750; at 750 the gap is met, three
        /// songs are chosen and FutureBufferDuration rises by 750.
        /// </summary>
        private void GetValidatedSongsByPlaylistDuration(string M3uFileName, long PlaylistDuration, long RemainingBufferDuration, 
                                                    NameValueCollection ValidatedSongs, ref long FutureBufferDuration)                                                 
        {
            Global.WriteLine_Temp("Buffering|GetValidatedSongsByPlaylistDuration");
            NameValueCollection MP3Collection = new NameValueCollection();
            NameValueCollection MP3DataCollection = new NameValueCollection();

            //Get All SongNames & Duration with Respect of M3uFileName
            SongsInPlaylist(M3uFileName, ref MP3Collection, ref MP3DataCollection, false);

            if (MP3Collection.Count == 0) return;
            long TempPlaylistBuffer = 0;
            long TempPlaylistFilledDuration = 0;            
            // The index comes from this pass's own record, the played index or the XML pointer,
            // and is -1 when none has one.
            int PointerIndex = int.Parse(GetTempLastPlayedSongIndex(M3uFileName)); //Last Played or Buffered Song Index.
            Global.WriteLine_Temp("Buffering|GetTempLastPlayedSongIndex Index = " + PointerIndex.ToString() + " [" + M3uFileName + "]");

            //Adding one for the purpose of Buffering next song instead of duplicate song if its already available in buffer or if its already Played.
            PointerIndex += 1;
            // Song keys are "0", "1" and so on from SongsInPlaylist, so a missing key means the
            // index is past the end and selection starts from song 0.
            if (MP3Collection[PointerIndex.ToString()] == null) PointerIndex = 0;

            // Loops over the playlist repeatedly and exits only through one of the returns
            // below. When the end of the list is reached, it wraps to the first song, so a short
            // playlist can fill a long gap by repeating songs.
            while (true)
            {
                for (int SongCount = PointerIndex; SongCount < MP3Collection.Count; SongCount++)
                {
                    string SongName = MP3Collection[SongCount.ToString()];
                    int SongDuration = 0;
                    bool IsForThisHBBDomain = ParseM3uLine(MP3DataCollection[SongCount.ToString()], out SongDuration);
                    if (IsForThisHBBDomain)
                    {
                        int UsedInBuffer = 1; //Need to check after (swap) next line also if same mp3 file will use again in playlist
                        string Key = M3uFileName + "_" + SongName;
                        // The same key appears again when the playlist wraps or lists a song
                        // twice. The third field counts uses, and the index and duration are taken
                        // from the newest occurrence. Example: "3_200_1" becomes "7_200_2" when
                        // the same song is met again at index 7.
                        if (ValidatedSongs[Key] != null)
                        {
                            string[] Info = ValidatedSongs[M3uFileName + "_" + SongName].Split('_');
                            int.TryParse(Info[2], out UsedInBuffer);
                            UsedInBuffer += 1;
                        }
                        string SongInfo = SongCount.ToString() + "_" + SongDuration.ToString() + "_" + UsedInBuffer.ToString();

                        ValidatedSongs[Key] = SongInfo;
                        Global.WriteLine("Buffering|Add [" + M3uFileName + " - " + SongName + "] = " + SongInfo);
                        // Recording the index lets a later event for the same playlist continue
                        // after this song.
                        SetTempLastPlayedSongIndex(M3uFileName, SongCount);
                        FutureBufferDuration += SongDuration;
                        TempPlaylistBuffer += SongDuration;
                    }
                    // Counted for every song, accepted or not, so skipped songs still use up time
                    // in the gap.
                    TempPlaylistFilledDuration += SongDuration;
                    if (TempPlaylistBuffer >= RemainingBufferDuration)
                    {
                        Global.WriteLine_Temp("Buffering|Break Temp_PlaylistBuffer > RemainingBufferDuration = " + TempPlaylistBuffer.ToString()
                                            + " >= " + RemainingBufferDuration.ToString());
                        return;
                    }
                    if (TempPlaylistFilledDuration >= PlaylistDuration)
                    {
                        Global.WriteLine_Temp("Buffering|Break PlaylistFilledDuration >= PlaylistDuration = " + TempPlaylistFilledDuration.ToString()
                                            + " >= " + PlaylistDuration.ToString());
                        return;
                    }
                }
                // A whole pass from the first song that added no duration cannot reach either return.
                if (PointerIndex == 0 && TempPlaylistFilledDuration == 0) return;
                PointerIndex = 0; // Particular playlist song count is over, so try from first song of this playlist
            }
        }
        #endregion

        #region ValidateSongs

        /// <summary>
        /// First evicts every buffered song that was not selected, then stores the selected ones in
        /// collection order, which keeps the order they were added. Permission and the kill flag
        /// are checked before each song. A store that returns false ends the pass. The diagnostic
        /// next-song flag breaks out, clears itself and runs a whole new pass on this thread.
        /// </summary>
        private void ValidateSongs(NameValueCollection ValidatedSongs)
        {
            MakeSpaceForValidatedSong(ValidatedSongs);
            Global.GCCollect();
            foreach (string Key in ValidatedSongs.AllKeys)
            {
                if (!CheckBufferIsAllowToFill()) return;
                if (Global.KillBufferThread)
                {
                    Global.WriteLine("Buffering|ValidateSongs - Store Song In Buffer. Kill Buffer Thread & Restart newly.");
                    return;
                }

                long FilledBufDuration = GetFilledBufferDuration(); // Count size for all Buffers                
                // Split on the first "_" only, so song names may contain underscores; the playlist
                // part is assumed to have none.
                string[] MyKey = Key.Split(new char[] { '_' }, 2);
                // Fields: playlist index, duration in seconds, use count.
                string[] MyInfo = ValidatedSongs[Key].Split('_');
                bool Completed = StoreInBuffer(MyKey[1], MyKey[0], int.Parse(MyInfo[0]), int.Parse(MyInfo[1]), int.Parse(MyInfo[2]));
                if (Global.ChannelA_ClickNextSong) //From Diagnostic - Next >>> Button                
                {
                    break;
                }
                if (!Completed) return;
            }
            if (Global.KillBufferThread) return;

            if (Global.ChannelA_ClickNextSong)
            {
                Global.ChannelA_ClickNextSong = false;
                ValidateBuffer();
            }
        }

        /// <summary>
        /// Three paths. If the key is present, AddProperties is called with size 0 and the buffered
        /// index moves. If the same file is buffered under another playlist, those bytes are
        /// shared. Otherwise the file is downloaded to TempPath and loaded. It returns false only
        /// for an unreachable host or an exception, after raising the buffered index to the played
        /// one. Other download errors are logged and counted as done.
        /// </summary>
        private bool StoreInBuffer(string FileName, string M3uFileName, int SongIndex, int SongDuration, int UsedInBuffer)
        {
            if (Global.BufferEventList.ContainsKey(M3uFileName + "_" + FileName))
            {
                SongProperties.AddProperties(FileName, M3uFileName, SongIndex, SongDuration, 0, UsedInBuffer);
                SetLastBufferedSongIndex(M3uFileName, SongIndex);
                Global.WriteLine("Buffering|Exist In Buffer [" + M3uFileName + " - " + FileName + "] (I=" + SongIndex.ToString() + ", D=" + SongDuration.ToString() +
                            ") (BufferCount=" + Global.BufferEventList.Count.ToString() + ", BufferFilledDuration=" + GetFilledBufferDuration().ToString() + ")");
                CurrentBufferingSong = "";
                return true;
            }
            else
            {
                Global.WriteLine("Buffering|Storing In Buffer [" + M3uFileName + " - " + FileName + "]");
                CurrentBufferingSong = M3uFileName + "_" + FileName;
                try
                {
                    string SongExistInBufferByKey = CheckSongIsExistInBuffer(FileName, M3uFileName);
                    if (SongExistInBufferByKey != "")
                    {
                        FillMp3InBufferByBuffer(FileName, M3uFileName, SongIndex, SongDuration, SongExistInBufferByKey, UsedInBuffer); //UsedInBuffer was using for future
                    }
                    else
                    {
                        // The link is built from the file name up to its first dot.
                        string HTTPLink = Global.GenerateHardURL(".mp3", "EMaster\\" + FileName.Split('.')[0]);
                        string DownloadResult = DownloadManager.WebConnect(HTTPLink, Global.TempPath + FileName, false);
                        // Success is recognized by the word "success" anywhere in the returned
                        // text, ignoring case.
                        if (DownloadResult.ToLower().IndexOf("success") >= 0)                    
                        {
                            FillMp3InBuffer(FileName, M3uFileName, SongIndex, SongDuration, UsedInBuffer);
                        }
                        else
                        {
                            // Only these two network messages stop the pass; any other failure
                            // text is logged and the loop moves on.
                            if (DownloadResult.ToLower().IndexOf("remote name could not be resolved") >= 0 || DownloadResult.ToLower().IndexOf("unable to connect to the remote server") >= 0)
                            {
                                CurrentBufferingSong = "";
                                Global.WriteLine("Buffering|Thread Aborted (Internet N/A or Server Down) [" + M3uFileName + " - " + FileName + "] (" + SongIndex.ToString() + ")");
                                MatchPlayedAndBufferedPointer(M3uFileName);
                                return false;
                            }
                            Global.WriteLine("Buffering|Error in Downloading [" + DownloadResult + "]");
                        }
                    }
                    // Reached after a share, a stored download or a non-network failure; in each
                    // case the buffered index advances past this song.
                    CurrentBufferingSong = "";
                    SetLastBufferedSongIndex(M3uFileName, SongIndex);
                }
                catch (Exception ee)
                {
                    Global.WriteLine("Buffering|Error: " + ee.Message);
                    MatchPlayedAndBufferedPointer(M3uFileName);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Reads the whole downloaded file as the buffer value and records its byte length. The
        /// temporary file is deleted whether or not storing worked. If the file is missing, nothing
        /// is stored. A key that is already present makes Hashtable.Add throw, which is caught and
        /// logged.
        /// </summary>
        private void FillMp3InBuffer(string FileName, string M3uFileName, int SongIndex, int SongDuration, int UsedInBuffer)
        {
            if (!File.Exists(Global.TempPath + FileName))
            {
            }
            else
            {
                try
                {
                    // Read File
                    byte[] abytFileContent = File.ReadAllBytes(Global.TempPath + FileName);
                    // Send to Buffer
                    Global.BufferEventList.Add(M3uFileName + "_" + FileName, abytFileContent);
                    // Add its duration to properties collection
                    SongProperties.AddProperties(FileName, M3uFileName, SongIndex, SongDuration, abytFileContent.Length, UsedInBuffer);
                    Global.WriteLine("Buffering|Stored In Buffer [" + M3uFileName + " - " + FileName + "] (I=" + SongIndex.ToString() + ", D=" + SongDuration.ToString() +
                                ") (BufferCount=" + Global.BufferEventList.Count.ToString() + ", BufferFilledDuration=" + GetFilledBufferDuration().ToString() +
                                ") - MSize: " + Global.GetEXEMemorySize() + " - Mp3Size: " + Global.FormatDiscSpace(abytFileContent.Length, ""));
                    abytFileContent = null;
                }
                catch (Exception ee)
                {
                    Global.WriteLine("Buffering|Error Storing In Buffer - " + ee.Message + " (File Path: " + Global.TempPath + FileName + ")");
                }
                Global.DeleteFileByCheckingExist(Global.TempPath + FileName); // Once song is read from file, delete it
            }
        }

        /// <summary>
        /// The new key refers to the same byte array as the existing key, so the song is held once
        /// in memory; removing one key leaves the other's bytes reachable.
        /// </summary>
        private void FillMp3InBufferByBuffer(string FileName, string M3uFileName, int SongIndex, int SongDuration, string ExistingBufferKey, int UsedInBuffer)
        {
            byte[] abytFileContent = (byte[])Global.BufferEventList[ExistingBufferKey];
            Global.BufferEventList.Add(M3uFileName + "_" + FileName, abytFileContent);
            SongProperties.AddProperties(FileName, M3uFileName, SongIndex, SongDuration, abytFileContent.Length, UsedInBuffer);
            Global.WriteLine("Buffering|Stored In Buffer ByBuffer [" + M3uFileName + " - " + FileName + "] (I=" + SongIndex.ToString() + ", D=" + SongDuration.ToString() +
                        ") (BufferCount=" + Global.BufferEventList.Count.ToString() + ", BufferFilledDuration=" + GetFilledBufferDuration().ToString() + ")");
            abytFileContent = null;
        }

        /// <summary>
        /// For "#EXTINF:226|1,Title [PK-EXT]" the duration is 226 and flag 1 accepts the song. A
        /// flag of 0, or one that is not a number, rejects it. A line without both "," and "|" is
        /// rejected with duration 0. A duration that is not a number makes int.Parse throw.
        /// </summary>
        private bool ParseM3uLine(string line, out int SongDuration)
        {
            SongDuration = 0;
            //check [PK-EXT] for expiry date
            //#EXTINF:226|1,Sadqay Utarun Main [PK-EXT]

            //check [{PK}] for like or not for any station
            //#EXTINF:169|1,Nooran Say Dhundta Firon Main [{PK}]

            bool IsForThisHBBDomain = true;
            if (line.IndexOf(",") > 0 && line.IndexOf("|") > 0)
            {
                string MyData = line.Substring(0, line.IndexOf(","));
                if (MyData.IndexOf("|") > 0)
                {
                    string DurationText = MyData.Substring(MyData.IndexOf(":") + 1, MyData.IndexOf("|") - (MyData.IndexOf(":") + 1));
                    SongDuration = int.Parse(DurationText);

                    int IsUsable = 0; // "0" marks the song as not for this station
                    int.TryParse(MyData.Split('|')[1], out IsUsable);
                    if (IsUsable == 0) IsForThisHBBDomain = false;
                }
                else IsForThisHBBDomain = false;
            }
            else IsForThisHBBDomain = false;


            if (line.LastIndexOf("[") > 0)
            {
                string Country = line.Substring(line.LastIndexOf("[") + 1);
                Country = Country.Substring(0, Country.LastIndexOf("]"));

                Country = Country.Trim('{').Trim('}'); //removing { }
                // Commas on both ends make the search match whole items, so ",PK," does not match
                // inside ",PKX,".
                Country = "," + Country + ",";

                if (Global.SysParam["SubscriberCopyrightCountries"] != "" && Global.SysParam["SubscriberNonCopyrightCountries"] == "")
                {
                    string Countries = Global.SysParam["SubscriberCopyrightCountries"];
                    Countries = Countries.Trim('{').Trim('}'); //removing { }
                    Countries = "," + Countries + ",";

                    if (Countries.IndexOf(Country) < 0)
                    {
                        IsForThisHBBDomain = false;
                    }
                }
                else if (Global.SysParam["SubscriberCopyrightCountries"] == "" && Global.SysParam["SubscriberNonCopyrightCountries"] != "")
                {
                    string Countries = Global.SysParam["SubscriberNonCopyrightCountries"];
                    Countries = Countries.Trim('{').Trim('}'); //removing { }
                    Countries = "," + Countries + ",";

                    if (Countries.IndexOf(Country) >= 0)
                    {
                        IsForThisHBBDomain = false;
                    }
                }

            }

            return IsForThisHBBDomain;
        }

        /// <summary>
        /// Every line that is not empty and does not start with "#" is a song, numbered from 0.
        /// Each "#EXTINF:" line is stored under the number of the song that follows it, which pairs
        /// each song with the metadata above it. BySongName swaps key and value.
        /// </summary>
        private static void SongsInPlaylist(string M3uFileName, ref NameValueCollection MP3Collection, ref NameValueCollection MP3DataCollection, bool BySongName)
        {
            string InputFile = Global.M3uPath + M3uFileName;
            string[] Lines = Global.ReadAllLines(InputFile);
            int SongCount = 0;
            for (int i = 0; i < Lines.Length; i++)
            {
                string Line = Lines[i];
                if (!Line.StartsWith("#") && Line != "" && Line != null)
                {
                    if (BySongName) MP3Collection.Add(Line, SongCount.ToString()); else MP3Collection.Add(SongCount.ToString(), Line);
                    SongCount++;
                }
                else if (Line.StartsWith("#EXTINF:"))
                {
                    MP3DataCollection.Add(SongCount.ToString(), Line);
                }
            }
            Lines = null;
        }

        #endregion

        #region Sub Methods

        /// <summary>
        /// Seconds from now to WaitTime, rounded; negative once the time has passed.
        /// </summary>
        private int GetRemainingTime(string WaitTime)
        {
            DateTime CurDate = Global.GetDateTimeInDate();
            DateTime EvDate = Global.DateTimeParse(WaitTime);
            TimeSpan ts = EvDate - CurDate;
            int TotalDiffSec = (int)Math.Round(ts.TotalSeconds);
            return TotalDiffSec;
        }

        /// <summary>
        /// Measures from the later of PreviousWaitTime and now, or from now when it is "". Example:
        /// previous 09:00, now 10:00, wait 11:30 gives 5400.
        /// </summary>
        private int GetRemainingTime(string WaitTime, string PreviousWaitTime)
        {
            DateTime CurDate = Global.GetDateTimeInDate();
            if (PreviousWaitTime != "")
            {
                CurDate = Global.DateTimeParse(PreviousWaitTime);
                if (CurDate < Global.GetDateTimeInDate()) CurDate = Global.GetDateTimeInDate();
            }
            DateTime EvDate = Global.DateTimeParse(WaitTime);
            TimeSpan ts = EvDate - CurDate;
            int TotalDiffSec = (int)Math.Round(ts.TotalSeconds);
            return TotalDiffSec;
        }

        /// <summary>
        /// Returns the first key, from any playlist, whose song part after the first "_" equals
        /// FileName exactly, or "" when none does.
        /// </summary>
        private string CheckSongIsExistInBuffer(string FileName, string M3uFileName)
        {
            foreach (string Key in Global.BufferEventList.Keys)
            {
                string FName = Key.Split(new char[] { '_' }, 2)[1];
                if (FName == FileName)
                {
                    return Key;
                }
            }
            return "";
        }

        /// <summary>
        /// After a failed store, a buffered index behind the played index is raised to it, so later
        /// selection does not restart behind playback.
        /// </summary>
        private void MatchPlayedAndBufferedPointer(string M3uFileName)
        {
            if (Global.BufferPlayListIndex[M3uFileName] != null)
            {
                int LastBufferedIndex = int.Parse(Global.BufferPlayListIndex[M3uFileName]);
                int LastPlayedIndex = 0;
                if (Global.ChannelAPlayListIndex[M3uFileName] != null) LastPlayedIndex = int.Parse(Global.ChannelAPlayListIndex[M3uFileName]);
                if (LastBufferedIndex < LastPlayedIndex)
                {
                    Global.WriteLine("Buffering|Set Played Pointer (" + LastPlayedIndex.ToString() + ") for Late Playlist [" + M3uFileName + "] (Old Pointer = " + LastBufferedIndex.ToString() + ")");
                    SetLastBufferedSongIndex(M3uFileName, LastPlayedIndex); // set index as pointer index because it'll follow index not pointer index. This is needed only when buffer not complete
                }
            }
        }

        /// <summary>
        /// Adds the entry the first time, replaces its value after that.
        /// </summary>
        private void SetLastBufferedSongIndex(string M3uFileName, int index)
        {
            if (Global.BufferPlayListIndex[M3uFileName] == null) Global.BufferPlayListIndex.Add(M3uFileName, index.ToString()); else Global.BufferPlayListIndex.Set(M3uFileName, index.ToString());
        }

        /// <summary>
        /// Prefers the buffered index, then the played index.
        /// </summary>
        private string GetLastPlayedSongIndex(string M3uFileName)
        {
            if (Global.BufferPlayListIndex[M3uFileName] == null)
            {
                if (Global.ChannelAPlayListIndex[M3uFileName] == null)
                {
                    return "-1"; // set it -1 for new playlist because we are sending like that to Pl Engine if we not set this. (M3uFile,-1) it will be treated as Stop.
                }
                else
                {
                    return Global.ChannelAPlayListIndex[M3uFileName];
                }
            }
            else
            {
                return Global.BufferPlayListIndex[M3uFileName];
            }
        }

        /// <summary>
        /// Keys are collected first because removing entries while enumerating the Hashtable would
        /// throw. Removal passes WholePlayList true, so use counts do not keep an unselected song.
        /// </summary>
        private void MakeSpaceForValidatedSong(NameValueCollection ValidatedSongs)
        {
            Global.WriteLine_Temp("Buffering|MakeSpaceForValidatedSong");
            NameValueCollection BufferKeysCollection = new NameValueCollection();
            //Loop for BufferQueue
            foreach (string Key in Global.BufferEventList.Keys)
            {
                if (ValidatedSongs[Key] == null)
                {
                    BufferKeysCollection.Add(Key, Key);
                }
            }
            foreach (string Key in BufferKeysCollection.AllKeys)
            {
                Global.WriteLine("Buffering|MakeSpaceForValidatedSong: RemoveFromBuffer [" + Key + "]");
                string[] FileName = Key.Split(new char[] { '_' }, 2);
                RemoveFromBuffer(FileName[1], FileName[0], true);
            }
            BufferKeysCollection.Clear(); BufferKeysCollection = null;
        }

        /// <summary>
        /// Lookup order: this pass's own index, then the played index, then the saved pointer file.
        /// Global.BufferPlayListIndex is not consulted here.
        /// </summary>
        private string GetTempLastPlayedSongIndex(string M3uFileName)
        {
            if (TempBufferPlayListIndex[M3uFileName] == null)
            {
                if (Global.ChannelAPlayListIndex[M3uFileName] == null)
                {
                    return GetLastPlayedSongIndexFromXML(M3uFileName);
                }
                else
                {
                    return Global.ChannelAPlayListIndex[M3uFileName];
                }
            }
            else
            {
                return TempBufferPlayListIndex[M3uFileName];
            }
        }

        /// <summary>
        /// Reads the node playlists/pl_&lt;name before first dot&gt; from pl_pointer_A.xml in
        /// TempPath; a missing file, node or number gives -1.
        /// </summary>
        private string GetLastPlayedSongIndexFromXML(string M3uFileName)
        {
            int PlayedIndex = -1;
            string PlaylistPointerFile = Global.TempPath + "pl_pointer_A.xml";

            if (System.IO.File.Exists(PlaylistPointerFile))
            {
                XmlDocument XmlDoc = new XmlDocument();
                XmlDoc = Global.ReadXMLFile(PlaylistPointerFile, XmlDoc);
                if (XmlDoc != null)
                {
                    string FileName = M3uFileName.Split('.')[0];
                    XmlNode xn = XmlDoc.SelectSingleNode("playlists/pl_" + FileName);
                    if (xn != null) int.TryParse(xn.InnerText, out PlayedIndex);
                }
            }

            return PlayedIndex.ToString();
        }

        private void SetTempLastPlayedSongIndex(string M3uFileName, int index)
        {
            if (TempBufferPlayListIndex[M3uFileName] == null) TempBufferPlayListIndex.Add(M3uFileName, index.ToString()); else TempBufferPlayListIndex.Set(M3uFileName, index.ToString());
        }

        /// <summary>
        /// Total buffered seconds, summed from SongProperties over every buffer key.
        /// </summary>
        private static Int64 GetFilledBufferDuration()
        {
            long FilledDuration = 0;
            foreach (string key in Global.BufferEventList.Keys)
            {
                FilledDuration += SongProperties.GetTotalDuration(key); //Adding up all durations to compare with buffer duration limit
            }
            return FilledDuration;
        }
        #endregion

        #endregion

        #region ClearBufferList

        /// <summary>
        /// Clears buffered bytes, song info and buffered indexes, skipping any collection that is
        /// null; a running buffer thread is not stopped here.
        /// </summary>
        public static void ClearBufferList() //Will be call from playengine onstop
        {
            Global.WriteLine("Buffering|Clear Buffer List");
            if (Global.BufferEventList != null) Global.BufferEventList.Clear();
            if (Global.BufferSongInfo != null) Global.BufferSongInfo.Clear();
            if (Global.BufferPlayListIndex != null) Global.BufferPlayListIndex.Clear();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only drops the reference to the parsed event list.
        /// </summary>
        public void Dispose()
        {
            if (AlldaysEventList != null) AlldaysEventList = null;
        }
        #endregion
    }
}
