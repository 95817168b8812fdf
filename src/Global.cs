/*
 * Holds the player's shared state in static fields and the helpers that the other parts call. At
 * startup, SetApplicationFolderPaths must run before InitSystemVariables, because GetSerialNumber
 * looks for the param file under DownloadPath. The parameters are parsed only after a serial has
 * been found. The connection thread is owned here: StartConnectionThread runs
 * DownloadManager.MakeConnection on one background thread at a time, and both the main window's
 * timer and Sync Now go through it. Log lines from any thread pass through WriteLine under one
 * lock, and zone state lives in ZoneInfo under keys built from the channel letter.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace SolvoRix
{
    /// <summary>
    /// Application-wide state (settings, zone information, connection schedule) and the helpers
    /// every part of the player shares: paths, files, time, logging and identity.
    /// </summary>
    static class Global
    {
        /// <summary>
        /// Imported from winmm and called only by SetMasterVolume.
        /// </summary>
        [DllImport("winmm.dll")]
        private static extern int waveOutSetVolume(IntPtr hwo, uint dwVolume);

        #region Variables
        // Made with the default constructor: keys are case-insensitive.
        public static NameValueCollection SysParam = null;
        /// <summary>
        /// Each collection here stays null until InitSystemVariables replaces it with a new one, so
        /// indexing any of them earlier throws.
        /// </summary>
        public static NameValueCollection SysParamInfo = null;
        public static NameValueCollection SysData = null;
        /// <summary>
        /// Keys are Zone plus the channel letter plus a field name, for example ZoneAIsTrim;
        /// SetZoneInfo and SetOtherZoneInfo write them.
        /// </summary>
        public static NameValueCollection ZoneInfo = null;
        public static NameValueCollection ZoneOtherInfo = null;
        public static NameValueCollection ChannelAPlayListIndex = null;
        public static NameValueCollection BufferPlayListIndex = null;
        public static NameValueCollection UpdatedPlaylists = null;
        public static Hashtable BufferEventList = null;
        public static Hashtable BufferSongInfo = null;

        public static string DefaultPath = "";
        public static string DownloadPath = "";
        public static string LogPath = "";
        public static string Mp3Path = "";
        public static string M3uPath = "";
        public static string TempPath = "";

        public static string SerialNumber = "";
        public static string ParamFileSerialNumber = "";
        /// <summary>
        /// Computed once, when the class is first used, from the assembly's product version.
        /// </summary>
        public static string AppVersion = GetAppVersion();
        public static System.Drawing.Color Theme = System.Drawing.Color.FromArgb(0, 130, 198);
        public static string WindowState = "Normal";
        public static bool IsOpenFormLayout = false;
        public static bool IsWriteLogFile = false;

        // Connection
        public static StringBuilder MakeConnectionLogString = new StringBuilder();
        /// <summary>
        /// The main window's timer stops a standard connection at ConnectionEndTime only while
        /// IsConnectionStart is set and IsAdvConnectionStart is clear.
        /// </summary>
        public static bool IsConnectionStart = false;
        public static bool IsAdvConnectionStart = false;
        public static bool IsAlreadySetAdvEndTime = false;
        public static bool InvalidSecurityKey = false;
        /// <summary>
        /// The main window compares these times against GetDateTimeInDate every second. After each
        /// scheduled start, SystemParam moves the matching Interval start time on.
        /// </summary>
        public static DateTime AutoConnectionStartTime;
        public static DateTime IntervalConnectionStartTime;
        public static DateTime ConnectionEndTime;
        public static DateTime AdvAutoConnectionStartTime;
        public static DateTime AdvIntervalConnectionStartTime;
        public static DateTime AdvAutoConnectionEndTime;
        /// <summary>
        /// Private so that every start and stop goes through StartConnectionThread and
        /// StopConnectionThread; its Name holds the label of the connection running on it.
        /// </summary>
        private static Thread ObjConnectionThread = null;

        // Buffering
        public static Thread ObjBufferThread = null;
        /// <summary>
        /// Set by StopBufferThread as the request for the buffer thread to finish; StopBufferThread
        /// does not reset it afterwards.
        /// </summary>
        public static bool KillBufferThread = false;
        public static bool RestartKilledBufferThread = false;
        public static int BufferLimitInSeconds = 0;
        public static bool PlayListUpdated = false;
        public static bool ChannelAEventListUpdated = false;

        // Zones
        public static bool RestartChannelA = false;
        public static bool RestartChannelB = false;
        public static string ChannelACommandName = "";
        public static string ChannelBCommandName = "";
        public static bool ChannelA_ClickNextSong = false;
        public static bool IsZoneAPause = false;
        public static bool IsZoneBPause = false;
        public static bool PlayingBothZone = false;
        public static string BothZoneAlias = "";
        public static int ZoneADuration = -1;
        public static int ZoneBDuration = -1;
        public static bool ZoneAIsPlayingStart = false;
        public static bool ZoneBIsPlayingStart = false;
        /// <summary>
        /// CallVideoTimeFrame subtracts these values, so while they stay at -1 each of its results
        /// gains one second.
        /// </summary>
        public static int VideoFadeInDuration = -1;
        public static int VideoFadeOutDuration = -1;

        /// <summary>
        /// Serializes WriteLine so that lines written from different threads are not interleaved.
        /// </summary>
        private static readonly object LogLock = new object();
        #endregion

        #region Start & Stop
        /// <summary>
        /// Builds six folder paths, each ending in a backslash because callers append file names
        /// directly to them. Any folder that is missing is created.
        /// </summary>
        public static void SetApplicationFolderPaths()
        {
            string AppFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\UMix Media\RenvoLor Media Player";
            // The fallback folder is the program's own startup folder; the preferred one is never
            // created here, only tested.
            if (!Directory.Exists(AppFolder)) AppFolder = Application.StartupPath;

            DefaultPath = AppFolder + @"\default\";
            DownloadPath = AppFolder + @"\download\";
            LogPath = AppFolder + @"\logs\";
            Mp3Path = AppFolder + @"\Mp3s\";
            M3uPath = AppFolder + @"\Playlists\";
            TempPath = AppFolder + @"\temp\";

            foreach (string FolderPath in new string[] { DefaultPath, DownloadPath, LogPath, Mp3Path, M3uPath, TempPath })
                CreateFolderByCheckingExist(FolderPath);
        }

        /// <summary>
        /// Replaces every shared collection, loads the defaults and resolves the serial number.
        /// When no serial is found it returns false before any param file is parsed. On success it
        /// parses the param file and system data, installs the param file and resets both zones.
        /// </summary>
        public static bool InitSystemVariables()
        {
            SysParam = new NameValueCollection();
            SysParamInfo = new NameValueCollection();
            SysData = new NameValueCollection();
            ZoneInfo = new NameValueCollection();
            ZoneOtherInfo = new NameValueCollection();
            ChannelAPlayListIndex = new NameValueCollection();
            BufferPlayListIndex = new NameValueCollection();
            UpdatedPlaylists = new NameValueCollection();
            BufferEventList = new Hashtable();
            BufferSongInfo = new Hashtable();

            SystemParamDfl.InitSystemParameters();

            SerialNumber = GetSerialNumber();
            if (SerialNumber == "")
            {
                WriteLine("Startup|No serial number - network adapter not found");
                return false;
            }
            WriteLine("Startup|Serial Number: " + SerialNumber);

            SystemParam.ParseParamFile();
            SystemParam.ParseSystemData();
            SystemParam.InstallParamFile(true);

            // Both zones start empty: Ending 0, IsTrim No, StartPos, EndPos and Duration -1, and
            // video fade off.
            foreach (char Channel in new char[] { 'A', 'B' })
            {
                SetZoneInfo(Channel, "", "", "", "", "0", "No", "-1", "-1", "", "-1");
                SetOtherZoneInfo(Channel, "0");
            }
            return true;
        }

        /// <summary>
        /// Runs DownloadManager.MakeConnection on a new thread named ThreadName. If the previous
        /// connection thread is still alive, the request is only logged and dropped; for example,
        /// Sync Now does nothing during a scheduled connection.
        /// </summary>
        public static void StartConnectionThread(string ThreadName, bool IsAppStart)
        {
            if (ObjConnectionThread != null && ObjConnectionThread.IsAlive)
            {
                WriteLine("Connection|" + ObjConnectionThread.Name + " connection is running. " + ThreadName + " is not started.");
                return;
            }

            if (IsAppStart)
            {
                // ThreadName is passed by ref, so the advertisement validation can change the
                // label the thread runs under.
                SystemParam.ValidateAdvTime(ref ThreadName);
                SystemParam.ValidateStandardTime();
            }

            // Any exception from the connection, including the abort raised by
            // StopConnectionThread, is caught and logged together with the thread's name.
            ObjConnectionThread = new Thread(delegate ()
            {
                try { DownloadManager.MakeConnection(); }
                catch (Exception ex) { WriteLine("Connection|" + Thread.CurrentThread.Name + " connection stopped: " + ex.Message); }
            });
            ObjConnectionThread.Name = ThreadName;
            // As a background thread, a running connection does not keep the process alive after
            // Application.Exit.
            ObjConnectionThread.IsBackground = true;
            ObjConnectionThread.Start();
        }

        /// <summary>
        /// Sets KillBufferThread, waits up to three seconds for the buffer thread and aborts it if
        /// it is still running. Afterwards ObjBufferThread is null, so a new buffer thread can be
        /// made. With IsClearBuffer, the buffer list is emptied only after the thread has ended.
        /// </summary>
        public static void StopBufferThread(bool IsClearBuffer)
        {
            KillBufferThread = true;
            if (ObjBufferThread != null && ObjBufferThread.IsAlive)
            {
                if (!ObjBufferThread.Join(3000)) ObjBufferThread.Abort();
            }
            ObjBufferThread = null;
            if (IsClearBuffer) BufferEventManager.ClearBufferList();
        }

        public static void CloseApplication()
        {
            // Order: buffering is stopped and cleared, the connection thread is aborted, and then
            // the message loops are ended.
            WriteLine("Stop|Close Application");
            StopBufferThread(true);
            StopConnectionThread();
            Application.Exit();
        }

        /// <summary>
        /// Aborts without waiting for the thread to end; does nothing when no connection thread is
        /// alive.
        /// </summary>
        public static void StopConnectionThread()
        {
            if (ObjConnectionThread != null && ObjConnectionThread.IsAlive) ObjConnectionThread.Abort();
        }
        #endregion

        #region Identity
        /// <summary>
        /// Takes the serial stored in the first *.param file in DownloadPath, if there is one, and
        /// asks NetworkSettings.GetMACAddress to resolve it. If that yields nothing, a fresh serial
        /// is requested. When one is found and a param file exists, the file's serial is rewritten
        /// and the file renamed to the serial plus .param. An empty result makes
        /// InitSystemVariables fail.
        /// </summary>
        public static string GetSerialNumber()
        {
            string FirstParamFile = "";
            ParamFileSerialNumber = "";
            if (Directory.Exists(DownloadPath))
            {
                string[] ParamFiles = Directory.GetFiles(DownloadPath, "*.param");
                if (ParamFiles.Length > 0)
                {
                    FirstParamFile = ParamFiles[0];
                    ParamFileSerialNumber = SystemParam.GetMACAddress(FirstParamFile);
                }
            }

            string Serial = "";
            if (ParamFileSerialNumber != "") Serial = NetworkSettings.GetMACAddress(ParamFileSerialNumber, FirstParamFile);
            if (Serial == "")
            {
                // The param file does not belong to this machine (or there is none): take a new one.
                Serial = NetworkSettings.GetMACAddress("", FirstParamFile);
                if (Serial != "" && FirstParamFile != "")
                {
                    WriteLine("GetSerialNumber|Param file serial (" + ParamFileSerialNumber + ") changed to " + Serial);
                    SystemParam.UpdateSerialNumberInParam(FirstParamFile, Serial);
                    string NewParamFile = DownloadPath + Serial + ".param";
                    // Renamed only when the name differs: MoveFile deletes its destination first,
                    // so moving a file onto its own name would delete it.
                    if (Path.GetFileName(FirstParamFile) != Path.GetFileName(NewParamFile)) MoveFile(FirstParamFile, NewParamFile);
                    ParamFileSerialNumber = Serial;
                }
            }
            return Serial;
        }

        /// <summary>
        /// Keeps all but the last two dot-separated parts; for example, a.b.c.d becomes a.b.
        /// </summary>
        private static string GetAppVersion()
        {
            string Version = FileVersionInfo.GetVersionInfo(typeof(Global).Assembly.Location).ProductVersion;
            Version = Version.Substring(0, Version.LastIndexOf("."));
            return Version.Substring(0, Version.LastIndexOf("."));
        }
        #endregion

        #region Files
        /// <summary>
        /// Every file read through these helpers passes through AppCryptography.DecryptFileData.
        /// </summary>
        public static string ReadAllText(string FilePath)
        {
            return AppCryptography.DecryptFileData(FilePath);
        }

        public static string[] ReadAllLines(string FilePath)
        {
            // CRLF is tried before LF, and empty entries are kept, so a file ending in a newline
            // yields a trailing empty string.
            return ReadAllText(FilePath).Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
        }

        /// <summary>
        /// Writes the contents as given, replacing any existing file; failures are logged, not
        /// thrown.
        /// </summary>
        public static void WriteFile(string FilePath, string Contents)
        {
            try { File.WriteAllText(FilePath, Contents); }
            catch (Exception ex) { WriteLine("WriteFile|Error: " + ex.Message + " - " + FilePath); }
        }

        public static void AppendFile(string FilePath, string Contents)
        {
            try { File.AppendAllText(FilePath, Contents); }
            catch (Exception ex) { WriteLine("AppendFile|Error: " + ex.Message + " - " + FilePath); }
        }

        /// <summary>
        /// Also returns true when the file was already absent; returns false only when the delete
        /// threw.
        /// </summary>
        public static bool DeleteFileByCheckingExist(string FilePath)
        {
            try
            {
                if (File.Exists(FilePath)) File.Delete(FilePath);
                return true;
            }
            catch (Exception ex)
            {
                WriteLine("DeleteFile|Error: " + ex.Message + " - " + FilePath);
                return false;
            }
        }

        public static bool MoveFile(string SourcePath, string DestPath)
        {
            try
            {
                // File.Move does not overwrite, hence the delete. If the delete fails it is
                // logged, the move then throws, and false is returned.
                DeleteFileByCheckingExist(DestPath);
                File.Move(SourcePath, DestPath);
                return true;
            }
            catch (Exception ex)
            {
                WriteLine("MoveFile|Error: " + ex.Message + " - " + SourcePath);
                return false;
            }
        }

        public static bool CopyFile(string SourcePath, string DestPath)
        {
            try
            {
                // Copying a file onto its own full path is skipped and counts as success;
                // otherwise an existing destination is overwritten.
                if (Path.GetFullPath(SourcePath) != Path.GetFullPath(DestPath)) File.Copy(SourcePath, DestPath, true);
                return true;
            }
            catch (Exception ex)
            {
                WriteLine("CopyFile|Error: " + ex.Message + " - " + SourcePath);
                return false;
            }
        }

        public static void CreateFolderByCheckingExist(string FolderPath)
        {
            if (!Directory.Exists(FolderPath)) Directory.CreateDirectory(FolderPath);
        }

        /// <summary>
        /// Fills the caller's document and returns it, or returns null when the file cannot be
        /// loaded or parsed.
        /// </summary>
        public static XmlDocument ReadXMLFile(string FilePath, XmlDocument XmlDoc)
        {
            try
            {
                XmlDoc.Load(FilePath);
                return XmlDoc;
            }
            catch (Exception ex)
            {
                WriteLine("ReadXMLFile|Error: " + ex.Message + " - " + FilePath);
                return null;
            }
        }

        public static void AddXMLNode(XmlDocument XmlDoc, XmlNode ParentNode, string NodeName, string NodeValue)
        {
            // Setting InnerText escapes any markup characters in NodeValue.
            XmlNode Node = XmlDoc.CreateElement(NodeName);
            Node.InnerText = NodeValue;
            ParentNode.AppendChild(Node);
        }

        public static void EditXMLNode(XmlNode Node, string NodeValue)
        {
            Node.InnerText = NodeValue;
        }
        #endregion

        #region Time
        /// <summary>
        /// The single source of the current local time for schedule checks and date strings.
        /// </summary>
        public static DateTime GetDateTimeInDate()
        {
            return DateTime.Now;
        }

        public static string GetDateTime()
        {
            // Month-first log timestamp, always formatted with the invariant culture.
            return GetDateTime("MM-dd-yyyy:HH:mm:ss");
        }

        public static string GetDateTime(string Format)
        {
            return GetDateTimeInDate().ToString(Format, CultureInfo.InvariantCulture);
        }

        public static string GetDate()
        {
            // The same form as the day headers that CallVideoTimeFrame matches after a leading #.
            return GetDateTime("MM-dd-yyyy");
        }

        /// <summary>
        /// AddInDate(1) gives tomorrow's date in that form.
        /// </summary>
        public static string AddInDate(int Days)
        {
            return GetDateTimeInDate().AddDays(Days).ToString("MM-dd-yyyy", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Culture-dependent parse that never throws; DateTime.MinValue marks a failure, and
        /// callers must test for it.
        /// </summary>
        public static DateTime DateTimeParse(string DateString)
        {
            DateTime Result;
            if (DateTime.TryParse(DateString, out Result)) return Result;
            return DateTime.MinValue;
        }

        public static DateTime DateTimeParse(string DateString, string Format)
        {
            DateTime Result;
            // Tries the exact format in the invariant culture first, then falls back to the loose
            // parse above.
            if (DateTime.TryParseExact(DateString, Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out Result)) return Result;
            return DateTimeParse(DateString);
        }

        /// <summary>
        /// Minutes are not capped: 125 gives 02:05 and 6000 gives 100:00; negative input shows
        /// 00:00.
        /// </summary>
        public static string FormatTime(int Seconds)
        {
            if (Seconds < 0) Seconds = 0;
            return (Seconds / 60).ToString("00") + ":" + (Seconds % 60).ToString("00");
        }
        #endregion

        #region Logging
        public static void WriteLine(string Line)
        {
            lock (LogLock)
            {
                // Only the console line gets a timestamp prefix. The log file copy is written only
                // when IsWriteLogFile is on and LogPath is set, still inside the lock.
                Console.WriteLine(GetDateTime() + "|" + Line);
                if (IsWriteLogFile && LogPath != "") AppOutputLogs.WriteAppOutputLogs(Line);
            }
        }

        public static void WriteLine_Temp(string Line)
        {
            WriteLine(Line);
        }

        public static void Alert(string Text)
        {
            MessageBox.Show(Text);
        }
        #endregion

        #region Zones
        public static void SetZoneInfo(char Channel, string Song, string Artist, string Playlist, string AlbumArt, string Ending, string IsTrim, string StartPos, string EndPos, string SongID, string Duration)
        {
            string[] Keys = { "Song", "Artist", "Playlist", "AlbumArt", "Ending", "IsTrim", "StartPos", "EndPos", "SongID", "Duration" };
            string[] Values = { Song, Artist, Playlist, AlbumArt, Ending, IsTrim, StartPos, EndPos, SongID, Duration };
            for (int i = 0; i < Keys.Length; i++)
            {
                // A null value leaves that field unchanged, so callers can update just some
                // fields; Set replaces the existing value rather than adding a second one.
                if (Values[i] != null) ZoneInfo.Set("Zone" + Channel + Keys[i], Values[i]);
            }
        }

        public static void SetOtherZoneInfo(char Channel, string IsVideoFadeApply)
        {
            ZoneOtherInfo.Set("Zone" + Channel + "IsVideoFadeApply", IsVideoFadeApply);
        }

        /// <summary>
        /// Returns the text before the first dot: 1234.mp3 gives 1234, and a name with no dot comes
        /// back whole.
        /// </summary>
        public static string GetSongID(string FileName)
        {
            if (FileName == null) return "";
            return FileName.Split('.')[0];
        }

        public static bool IsTrimSong(char Channel, string Mp3File)
        {
            // True only for the exact, case-sensitive value Yes stored for that zone.
            return ZoneInfo["Zone" + Channel + "IsTrim"] == "Yes";
        }

        /// <summary>
        /// Seconds from now to the current or next visual window of today in "&lt;serial&gt;_V.evt":
        /// {start - FadeIn, end - FadeOut, end}. A window runs from the line before its PlayFromList
        /// (its WaitUntil time, else 00:00:00) to the PlayFromList "-t" time. No window left: {0, 0, 0}.
        /// </summary>
        public static int[] CallVideoTimeFrame()
        {
            // Returned unchanged when there is no event file or no window left today.
            int[] Result = { 0, 0, 0 };
            string EventFile = DownloadPath + SerialNumber + "_V.evt";
            if (!File.Exists(EventFile)) return Result;

            DateTime Now = GetDateTimeInDate();
            string Today = GetDate();
            bool IsToday = false;
            string StartTime = "00:00:00";
            foreach (string Line in ReadAllLines(EventFile))
            {
                // Lines are split on single spaces, so times are taken by position: the third
                // token of a WaitUntil line, the fifth of a PlayFromList line.
                string[] Split = Line.Trim().Split(' ');
                if (Split[0] == "#" + Today) { IsToday = true; continue; }
                if (!IsToday || Split[0] == "") continue;
                // Lines before today's header are skipped, and reading stops at #end or at
                // tomorrow's header.
                if (Split[0] == "#end" || Split[0] == "#" + AddInDate(1)) break;

                if (Split[0] == "PlayFromList" && Split.Length > 4)
                {
                    DateTime Start = DateTimeParse(Today + " " + StartTime, "MM-dd-yyyy HH:mm:ss");
                    DateTime End = DateTimeParse(Today + " " + Split[4].Trim('"'), "MM-dd-yyyy HH:mm:ss");
                    // The first window whose end is still ahead wins. Example: now 10:00:00,
                    // window 09:00:00 to 11:00:00, fades of 5 give {-3605, 3595, 3600}. A negative
                    // first value means the window has already begun.
                    if (End > Now)
                    {
                        Result[0] = (int)(Start - Now).TotalSeconds - VideoFadeInDuration;
                        Result[1] = (int)(End - Now).TotalSeconds - VideoFadeOutDuration;
                        Result[2] = (int)(End - Now).TotalSeconds;
                        return Result;
                    }
                }
                // Every line rewrites StartTime, so a WaitUntil counts only when it is directly
                // followed by the PlayFromList.
                StartTime = (Split[0] == "WaitUntil" && Split.Length > 2) ? Split[2].Trim('"') : "00:00:00";
            }
            return Result;
        }
        #endregion

        #region Server & System
        /// <summary>
        /// Joins ServerURL with slashes trimmed from both ends, then the folder as stored, then a
        /// slash, FileName with backslashes turned into slashes, and Extension. The folder
        /// therefore needs its own leading slash, and FileName comes without its extension. Only
        /// .mp3 and .jpg, or .m3u and .s3u, get a folder.
        /// </summary>
        public static string GenerateHardURL(string Extension, string FileName)
        {
            string Folder = "";
            if (Extension == ".mp3" || Extension == ".jpg") Folder = SysParam["ServerMusicFolder"];
            else if (Extension == ".m3u" || Extension == ".s3u") Folder = SysParam["ServerPlaylistFolder"];
            return SysParam["ServerURL"].Trim('/') + Folder + "/" + FileName.Replace("\\", "/") + Extension;
        }

        public static bool IsDownloadTypeStreaming()
        {
            // Case-sensitive match on the DownloadType parameter.
            return SysParam["DownloadType"] == "Streaming";
        }

        /// <summary>
        /// Draws MaxLength + 1 random bytes: the last one picks the length and the rest pick
        /// characters. Example: Min 8 and Max 12 give a range of 5, and a last byte of 203 gives
        /// 203 % 5 = 3, so the length is 11. MinLength must not exceed MaxLength.
        /// </summary>
        public static string GetRandomUniqueKey(int MinLength, int MaxLength)
        {
            const string Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            byte[] RandomBytes = new byte[MaxLength + 1];
            new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(RandomBytes);
            int Length = MinLength + RandomBytes[MaxLength] % (MaxLength - MinLength + 1);
            StringBuilder Key = new StringBuilder();
            for (int i = 0; i < Length; i++) Key.Append(Chars[RandomBytes[i] % Chars.Length]);
            return Key.ToString();
        }

        public static void SetMasterVolume()
        {
            // Exceptions from the native call are logged and go no further.
            try { waveOutSetVolume(IntPtr.Zero, 0xFFFFFFFF); }
            catch (Exception ex) { WriteLine("SetMasterVolume|Error: " + ex.Message); }
        }

        /// <summary>
        /// Measures the drive whose root is the longest prefix of Mp3Path's full path. Unit % gives
        /// a whole-number percentage (250 used of 1000 gives 25); any other unit gives bytes.
        /// Returns 0 when no drive matches or its size is 0.
        /// </summary>
        public static long UsedDiskSpace(string Unit)
        {
            string FullPath = Path.GetFullPath(Mp3Path);
            DriveInfo Drive = null;
            foreach (DriveInfo Info in DriveInfo.GetDrives())
            {
                if (FullPath.StartsWith(Info.RootDirectory.FullName) && (Drive == null || Info.RootDirectory.FullName.Length > Drive.RootDirectory.FullName.Length))
                    Drive = Info;
            }
            if (Drive == null || Drive.TotalSize == 0) return 0;
            long Used = Drive.TotalSize - Drive.TotalFreeSpace;
            if (Unit == "%") return Used * 100 / Drive.TotalSize;
            return Used;
        }

        /// <summary>
        /// A listed unit fixes the scale: 2048 with KB gives 2 KB. Any other unit divides by 1024
        /// until the value is below 1024 or GB is reached, so 3500000 gives 3.34 MB. At most two
        /// decimals are shown.
        /// </summary>
        public static string FormatDiscSpace(long Bytes, string Unit)
        {
            string[] Units = { "Bytes", "KB", "MB", "GB" };
            int Index = Array.IndexOf(Units, Unit);
            double Size = Bytes;
            if (Index < 0)
            {
                for (Index = 0; Size >= 1024 && Index < Units.Length - 1; Index++) Size /= 1024;
            }
            else Size = Bytes / Math.Pow(1024, Index);
            return Size.ToString("0.##") + " " + Units[Index];
        }

        public static string GetEXEMemorySize()
        {
            // The process's private memory, scaled automatically because the unit given matches
            // none in the list.
            return FormatDiscSpace(Process.GetCurrentProcess().PrivateMemorySize64, "");
        }

        public static void GCCollect()
        {
            GC.Collect();
            // Blocks until the finalizers queued by that collection have run.
            GC.WaitForPendingFinalizers();
        }

        public static string GetOSName()
        {
            OperatingSystem OS = Environment.OSVersion;
            if (OS.Platform != PlatformID.Win32NT) return OS.Platform.ToString();
            // Combines major and minor versions into one number, so 6.1 becomes 61 and returns
            // Win7. Any major version of 10 or more gives Win10, and non-NT platforms return the
            // platform's name.
            switch (OS.Version.Major * 10 + OS.Version.Minor)
            {
                case 51: return "WinXP";
                case 52: return "Win2003";
                case 60: return "WinVista";
                case 61: return "Win7";
                case 62: return "Win8";
                case 63: return "Win8.1";
                default: return OS.Version.Major >= 10 ? "Win10" : "Windows";
            }
        }

        public static string GetFullOSName()
        {
            return Environment.OSVersion.VersionString;
        }

        public static string PCOSPlatform()
        {
            return Environment.Is64BitOperatingSystem ? "64 bit" : "32 bit";
        }

        public static string GetNetFrameWork()
        {
            return Environment.Version.ToString();
        }

        public static string GetScreenResolution()
        {
            // Width x height of the primary screen, such as 1920x1080; empty when it cannot be
            // read.
            try { return Screen.PrimaryScreen.Bounds.Width + "x" + Screen.PrimaryScreen.Bounds.Height; }
            catch { return ""; }
        }
        #endregion
    }
}
