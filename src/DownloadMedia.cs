/*
 * Brings local media in line with a serial-numbered download list, then runs the downloads. First
 * it records every local mp3, jpg, m3u and s3u file as an archive candidate. It then reads the
 * .dnld list and marks each valid entry as downloadable or up to date, and up-to-date entries
 * leave the archive. Each downloadable file is fetched into the temp folder and moved into place,
 * and failures from timeouts or files in use are retried after later files. Before each mp3 or
 * jpg, disk usage is checked and unlisted archive files are deleted to make room. Playlist counts
 * decide when the buffer thread restarts.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using System.Management;

namespace SolvoRix
{
    class DownloadMedia
    {
        static string VerifyMode = "";
        static int TotalDownloadedSongs = 0;
        /// <summary>
        /// Set when an mp3 fails while no mp3 has yet succeeded in this run, and cleared by any
        /// later mp3 success; drives the server error message.
        /// </summary>
        static bool IsAllSongDownloadFail = false;
        static int TotalM3UDownloaded = 0;
        /// <summary>
        /// Number of listed .m3u entries not starting with "Msglist_"; once TotalM3UDownloaded
        /// matches it, the playlists are treated as complete.
        /// </summary>
        static int NeedM3UDownloaded = 0;
        public static string CurrentDownloadingSong = "";
        /// <summary>
        /// Local file name to state: "0" means present and removable by FreeMemory, "1" means
        /// deleted in the current FreeMemory pass.
        /// </summary>
        static NameValueCollection ArchiveFiles;
        /// <summary>
        /// File name to the date taken from the entry's -d option; an empty string when there was
        /// none.
        /// </summary>
        static NameValueCollection DownloadableFiles;
        /// <summary>
        /// Files whose download hit a retryable error: "0" waits for a retry, "1" has already been
        /// retried once.
        /// </summary>
        static NameValueCollection ErrorFiles;
        static int TotalCountDuringAdvUpdate = 0;
        #region "Main Start Of Class"
        /// <summary>
        /// The order matters: the archive must be complete before the list is parsed, because
        /// parsing removes every listed, still-needed file from it. The result is always true.
        /// </summary>
        public static bool DownloadFiles(bool DownloadAvailableFlag)
        {
            ArchiveFiles = new NameValueCollection();
            DownloadableFiles = new NameValueCollection();
            ErrorFiles = new NameValueCollection();
            // Reset so that IsAllPlayListsDownloaded can restart buffering at most once in this
            // run.
            Global.PlayListUpdated = false;

            NeedM3UDownloaded = 0;
            TotalM3UDownloaded = 0;

            PrepareGetList();

            // With no counted playlists needed, nothing in the download loop calls
            // IsAllPlayListsDownloaded, so it is checked here; a channel event list change can
            // still restart buffering.
            if (NeedM3UDownloaded == 0) IsAllPlayListsDownloaded();

            DownloadFromGetList();

            ReleaseMemory();

            return true;
        }

        private static void ReleaseMemory()
        {
            // The collections are static, so they are emptied and dropped after each run, and the
            // next DownloadFiles call rebuilds them.
            if (ArchiveFiles != null) ArchiveFiles.Clear(); ArchiveFiles = null;
            if (DownloadableFiles != null) DownloadableFiles.Clear(); DownloadableFiles = null;
            if (ErrorFiles != null) ErrorFiles.Clear(); ErrorFiles = null;
            Global.GCCollect();
        }

        private static void PrepareGetList()
        {
            // mp3 and jpg files are scanned in Mp3Path, and m3u and s3u files in M3uPath;
            // FreeMemory uses the same mapping when it deletes.
            SetArchive("mp3");
            SetArchive("m3u");
            SetArchive("s3u");
            SetArchive("jpg");

            GetDownloadFileList();
        }

        private static void SetArchive(string Extension)
        {
            string path = Global.Mp3Path; if (Extension == "m3u" || Extension=="s3u") path = Global.M3uPath;
            string[] archive = Directory.GetFiles(path, "*." + Extension);
            foreach (string file in archive)
            {
                string FileName = Path.GetFileName(file);
                // The same name seen twice is recorded only once, keeping the value "0".
                if (ArchiveFiles[FileName] == null) ArchiveFiles.Add(FileName, "0");
            }
        }

        private static void GetDownloadFileList()
        {
            // Build the path as DownloadPath + SerialNumber + ".dnld". A missing list leaves
            // DownloadableFiles empty, which leads to the "already downloaded" branch.
            string getFilePath = Global.DownloadPath + Global.SerialNumber + ".dnld";
            if (!File.Exists(getFilePath)) return;
            string[] lines = Global.ReadAllLines(getFilePath);
            #region "Loop To Find File Size & Dates"
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                if (line.StartsWith("#") || line=="" || line == null) continue;

                // Substring(5) skips "mode" and one separator, then the quotes are stripped, so
                // mode "abc" yields abc.
                if (line.StartsWith("mode")) { VerifyMode = line.Substring(5).Trim('"'); continue; }
                
                if (ParseDNLDLine(line))
                {
                    // The extension is matched anywhere in the line, in the order m3u, s3u, mp3,
                    // jpg, and the first match decides the type.
                    if (line.IndexOf(".m3u") >= 0) 
                    {
                        // Msglist_ playlists are still downloaded but do not count toward playlist
                        // completion.
                        if(!line.StartsWith("Msglist_"))NeedM3UDownloaded++;
                        AddFileNameInGetList(line, "m3u");
                    }
                    else if (line.IndexOf(".s3u") >= 0)
                    {
                        AddFileNameInGetList(line, "s3u");
                    }
                    else if (line.IndexOf(".mp3") >= 0) AddFileNameInGetList(line, "mp3");
                    else if (line.IndexOf(".jpg") >= 0) AddFileNameInGetList(line, "jpg");
                    else SystemLogs.WriteDownloadRoutine_LogFile("ERROR:" + line);
                }
            }
            #endregion

            lines = null;
        }

        /// <summary>
        /// The line is split on single spaces. Which token holds the date depends on the extension:
        /// it is the fourth token for mp3 and most other files, and the third for playlists and
        /// t_albumart files. For example, in name.m3u x "MM-dd-yyyy" the token at index 2 is the
        /// date. Lines with fewer than three tokens are accepted only when they start with "Msg_"
        /// and contain a dot.
        /// </summary>
        private static bool ParseDNLDLine(string CommandLine)
        {
            bool Valid = false;
            string[] sArr = CommandLine.Split(' ');
            if (sArr.Length >= 3)
            {
                #region "Get Filename"
                string FileName = sArr[0];
                // A name without a dot is rejected here, before Substring depends on LastIndexOf
                // finding one.
                if (FileName.IndexOf(".") < 0) return false;

                int startArr = 3;
                string fileExt = sArr[0].Substring(FileName.LastIndexOf('.'));
                switch(fileExt.ToLower())
                {
                    case ".mp3": startArr = 3; break;
                    case ".m3u": case ".s3u": startArr = 2; break;
                    default:
                        if (FileName.ToLower().StartsWith("t_albumart")) startArr = 2;
                        else startArr = 3;
                        break;
                }
                #endregion

                // After its quotes are removed, the date token must be exactly 10 characters long,
                // the length of MM-dd-yyyy.
                if (startArr > 0 && sArr.Length >= startArr + 1 && sArr[startArr].Trim('"').Length == 10)
                {
                    string sForCompare = sArr[startArr].Trim('"') + " 00:00:00";
                    // A midnight time is appended to fit the parse format. A result equal to
                    // DateTime.MinValue is treated as a failed parse, and the line is then
                    // rejected.
                    DateTime ListDate = Global.DateTimeParse(sForCompare, "MM-dd-yyyy HH:mm:ss");

                    if (ListDate != DateTime.MinValue) Valid = true;
                }
            } else {
                if (CommandLine.StartsWith("Msg_") && CommandLine.IndexOf(".") > 0) Valid = true;
            }

            return Valid;
        }

        /// <summary>
        /// The file name runs up to and including ".ext", found case-insensitively; the +4 covers
        /// the dot and a three-letter extension. For example, Song.mp3 -d "MM-dd-yyyy" gives the
        /// name Song.mp3 and the rest -d "MM-dd-yyyy".
        /// </summary>
        private static void AddFileNameInGetList(string line, string FileType)
        {
            string fileName = line.Substring(0, line.ToLower().IndexOf("." + FileType) + 4);
            // A name with characters illegal in file names is logged and skipped, so it never
            // reaches a path.
            if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                SystemLogs.WriteDownloadRoutine_LogFile("ERROR:" + line);
                return;
            }
            line = line.Substring(fileName.Length).Trim(' ');

            string determine_date = "";
            if (line.IndexOf("-d") >= 0)
            {
                // Take 11 characters after -d, which are the opening quote and the 10-character
                // date; trimming the quotes then leaves MM-dd-yyyy. At least 11 characters must
                // follow -d.
                determine_date = line.Substring(line.IndexOf("-d") + 2).Trim(' ');
                determine_date = determine_date.Substring(0, 11);
                determine_date = determine_date.Trim('"');
            }

            string local_file_path = "";
            if (FileType == "mp3" || FileType == "jpg") local_file_path = Global.Mp3Path + fileName;
            else if (FileType == "m3u" || FileType == "s3u") local_file_path = Global.M3uPath + fileName; 
            else return;

            // A file missing locally is always downloaded, whatever its date.
            if (!File.Exists(local_file_path))
                AddInDownloadable(fileName, determine_date);
            else
            {
                // An existing Msg_ file listed without a date is left as it is.
                if (determine_date == "" && fileName.StartsWith("Msg_")) return;

                // Existing playlists are always requested again; DownloadPlaylistFile treats a "no
                // newer than local file" response as success.
                if (FileType == "m3u" || FileType=="s3u") AddInDownloadable(fileName, determine_date);
                else
                {
                    FileInfo fi = new FileInfo(local_file_path);
                    // Dates are compared by day only: the local write time is cut to its date, so
                    // a file is fetched again only when the list date is strictly later.
                    string local_AccessDate = fi.LastWriteTime.ToString("MM-dd-yyyy");
                    DateTime dt_local = Global.DateTimeParse(local_AccessDate, "MM-dd-yyyy");
                    DateTime dt_download = Global.DateTimeParse(determine_date, "MM-dd-yyyy");

                    if (dt_download > dt_local)
                    {
                        AddInDownloadable(fileName, determine_date);
                    }
                    else
                    {
                        // The file is up to date and still listed, so it is taken out of the
                        // archive and FreeMemory can never delete it.
                        if (ArchiveFiles[fileName] != null) ArchiveFiles.Remove(fileName);
                    }

                    fi = null;
                }
            }
        }

        private static void AddInDownloadable(string FileName, string Date)
        {
            // A duplicate list entry overwrites the stored date, so the last occurrence wins.
            if (DownloadableFiles[FileName] == null) DownloadableFiles.Add(FileName, Date);
            else DownloadableFiles.Set(FileName, Date);

            if (ArchiveFiles[FileName] != null) ArchiveFiles.Remove(FileName); //if file is downloadable then it should not be in archive
        }

        /// <summary>
        /// Downloadable files are processed in insertion order. After each one, every error entry
        /// still at "0" other than the current file is retried once. Retries are marked "1"
        /// whatever their outcome, so each queued file is retried at most once.
        /// </summary>
        private static void DownloadFromGetList()
        {
            if (DownloadableFiles.Count == 0)
            {
                DownloadManager.MenuLog("\tNo new mp3 files are required.");
                DownloadManager.MenuLog("\tAll mp3 files are already downloaded.");

                SystemLogs.WriteDownloadRoutine_LogFile("SUCCESS:No new mp3 files are required");
                Global.WriteLine("MakeConnection|All files are already downloaded");
            }
            else
            {
                TotalDownloadedSongs = 0;
                IsAllSongDownloadFail = false;
                TotalM3UDownloaded = 0;

                bool continueDownload = true;
                foreach (string DF in DownloadableFiles.AllKeys)
                {
                    // False only when CheckMemory cannot free enough disk space; a failed download
                    // does not stop the loop.
                    continueDownload = CheckMemory_Download(DF,false);
                    if (!continueDownload) break;

                    if (ErrorFiles.Count > 0)
                    {
                        foreach (string EF in ErrorFiles.AllKeys)
                        {
                            if (ErrorFiles[EF] == "0" && DF != EF)
                            {
                                continueDownload = CheckMemory_Download(EF,true);
                                if (!continueDownload) break;
                            }
                        }
                    }
                }

                if (TotalDownloadedSongs > 0) DownloadManager.MenuLog("\t" + TotalDownloadedSongs.ToString() + " mp3 are downloaded.");
                else
                {
                    // When overnight control is on and the advanced connection has not started,
                    // DownloadFile skipped every mp3, so the log says when downloading resumes.
                    if (!Global.IsAdvConnectionStart && Global.SysParam["ApplyAdvUpdateControl"] == "1")
                    {
                        // Today's date is combined with the AdvSyncTime parameter only to show the
                        // resume time.
                        DateTime dt = Global.DateTimeParse(Global.GetDate() + " " + Global.SysParam["AdvSyncTime"], "MM-dd-yyyy HH:mm");
                        DownloadManager.MenuLog("\tOvernight Download is Enabled. Downloading Mp3s will resume after " + dt.ToString("hh:mm tt") + ".");
                    }
                    else
                    {

                        DownloadManager.MenuLog("\tNo mp3 files are downloaded.");
                    }
                }

                if (IsAllSongDownloadFail) DownloadManager.MenuLog("\tMp3 download error from the server.");

                if (!continueDownload) DownloadManager.MenuLog("\tInsufficient memory in disk.");

                // Handles partial playlist success. For example, if 3 playlists were needed and 2
                // arrived, the need is lowered to 2 so that IsAllPlayListsDownloaded sees equal
                // counts and restarts buffering with what arrived.
                if (!Global.PlayListUpdated && (TotalM3UDownloaded != NeedM3UDownloaded) && TotalM3UDownloaded > 0)
                {
                    Global.WriteLine("Buffering|Not downloaded all M3Us but get some of them downloaded then restart");
                    NeedM3UDownloaded = TotalM3UDownloaded;
                    IsAllPlayListsDownloaded();
                }
            }
        }

        /// <summary>
        /// Only mp3 and jpg files need free disk space. The download result is ignored here, and
        /// the return value reports only whether there was space.
        /// </summary>
        private static bool CheckMemory_Download(string FileName, bool IsError)
        {
            if (FileName.IndexOf(".mp3") >= 0 || FileName.IndexOf(".jpg") >= 0)
            {
                bool canDownload = CheckMemory();
                if (!canDownload) return false;
            }
            
            DownloadFile(FileName);

            // Marking a retry "1" keeps DownloadFromGetList from retrying the same error entry
            // again.
            if (IsError) ErrorFiles[FileName] = "1";
            return true;
        }

        private static bool DownloadFile(string FileName)
        {
            #region "Mp3 Songs"
            if (FileName.IndexOf(".mp3") >= 0)
            {
                // In streaming mode only Msg_ mp3s are downloaded; any other mp3 is reported as
                // done without being fetched.
                if (Global.IsDownloadTypeStreaming())
                {
                    if(!FileName.StartsWith("Msg_"))
                        return true;    //Pop songs will not be downloded. This is required because of url generation for pop song may left.

                }

                CurrentDownloadingSong = FileName;

                string tempPath = Global.TempPath + FileName;
                Global.DeleteFileByCheckingExist(tempPath);

                // Msg_ files come from the Master folder and all other mp3s from EMaster. The URL
                // uses the name up to its first dot.
                string sourceFolder = "Master";
                if (!FileName.StartsWith("Msg_"))
                {
                    sourceFolder = "E" + sourceFolder;//because of revision of mp3 with same name 
                }
                string url = Global.GenerateHardURL(".mp3", sourceFolder+"\\" + FileName.Split('.')[0]);
                Global.WriteLine("MakeConnection|Downloading " + FileName);

                // With overnight control on and no advanced connection started, the mp3 is skipped
                // after its "Downloading" line and reported as done.
                if(!Global.IsAdvConnectionStart && Global.SysParam["ApplyAdvUpdateControl"] == "1")
                {
                    CurrentDownloadingSong = "";
                    return true;
                }

                // The file downloads into the temp folder and is moved into Mp3Path only when the
                // response contains "success", replacing any older copy.
                string response = DownloadManager.WebConnect(url, tempPath,false);
                if (response.ToLower().IndexOf("success") >= 0)
                {
                    Global.DeleteFileByCheckingExist(Global.Mp3Path + FileName);
                    Global.MoveFile(tempPath, Global.Mp3Path + FileName);
                    CurrentDownloadingSong = "";
                    
                    IsAllSongDownloadFail = false;
                    TotalDownloadedSongs++;
                    // The "being downloaded" notice is logged only once per run, on the first
                    // success.
                    if(TotalDownloadedSongs == 1) DownloadManager.MenuLog("\tMp3s are being downloaded.");

                    Global.WriteLine("MakeConnection|Downloaded " + FileName);
                    SystemLogs.WriteDownloadRoutine_LogFile("SUCCESS:Downloaded " + FileName);
                    return true;
                }
                else
                {
                    CurrentDownloadingSong = "";
                    // In-use and timeout errors go to the retry queue; any other error counts
                    // toward the server error state.
                    if (NeedToSetInErrorQueue(response))
                    {
                        FillInQueueDueError(FileName);
                        return false; //Stop
                    }
                    else
                    {
                        if (TotalDownloadedSongs == 0 || IsAllSongDownloadFail) IsAllSongDownloadFail = true;
                        Global.WriteLine("MakeConnection|Error in Downloading " + FileName + ": " + response);
                        SystemLogs.WriteDownloadRoutine_LogFile("ERROR:Downloading " + FileName);
                        return false;
                    }
                }
            }
            #endregion
            #region "M3u Playlists"
            else if (FileName.IndexOf(".m3u") >= 0 || FileName.IndexOf(".s3u") >= 0)
            {
                // Counted only for non-Msglist .m3u files. A "no newer" response also returns
                // true, so it is counted too. Completion is checked after each one, so buffering
                // restarts as soon as the last needed playlist arrives.
                bool retFlag = DownloadPlaylistFile(FileName);
                if (!FileName.StartsWith("Msglist_") && FileName.IndexOf(".m3u") >= 0 && retFlag)
                {
                    TotalM3UDownloaded++;
                    if (TotalM3UDownloaded == 1) DownloadManager.MenuLog("\tNew Playlist(s) being downloaded.");
                    Global.WriteLine("Buffering|TotalM3UDownloaded = " + TotalM3UDownloaded.ToString());
                    IsAllPlayListsDownloaded();
                }
                return retFlag;
            }
            #endregion
            #region "Jpg Songs"
            else if(FileName.IndexOf(".jpg") >= 0)
            {
                string tempPath = Global.TempPath + FileName;
                Global.DeleteFileByCheckingExist(tempPath);

                // Images come from Songs_Images, with the name up to its last dot. They are stored
                // in Mp3Path beside the songs.
                string url = Global.GenerateHardURL(".jpg", "Songs_Images\\" + FileName.Substring(0, FileName.LastIndexOf('.'))); 
                string response = DownloadManager.WebConnect(url, tempPath,false);
                if (response.ToLower().IndexOf("success") >= 0)
                {
                    Global.DeleteFileByCheckingExist(Global.Mp3Path + FileName);
                    Global.MoveFile(tempPath, Global.Mp3Path + FileName);
                    Global.WriteLine("MakeConnection|Downloaded " + FileName);
                    return true;
                }
                else
                {
                    if (NeedToSetInErrorQueue(response))
                    {
                        FillInQueueDueError(FileName);
                        return false; //Stop
                    }
                    else
                    {
                        Global.WriteLine("MakeConnection|Error in Downloading " + FileName + ": " + response);
                        return false;
                    }
                }
            }
            #endregion
            // A name with none of the handled extensions is not downloaded and reports failure.
            return false;
        }

        /// <summary>
        /// Downloads one m3u or s3u file into the temp folder, then replaces the copy in M3uPath. A
        /// response saying the server copy is no newer counts as success and leaves the local file
        /// alone. Each changed non-Msglist .m3u is recorded once in Global.UpdatedPlaylists, which
        /// IsAllPlayListsDownloaded uses to decide whether playlists changed.
        /// </summary>
        private static bool DownloadPlaylistFile(string FileName)
        {
            bool IsM3U = true;
            if (FileName.IndexOf(".s3u") >= 0) IsM3U = false;

            string tempPath = Global.TempPath + FileName;
            Global.DeleteFileByCheckingExist(tempPath);

            // For List.m3u the URL gets the extension ".m3u" and the name List.
            string url = Global.GenerateHardURL("." + FileName.Split('.')[1], FileName.Split('.')[0]);
            Global.WriteLine("MakeConnection|Downloading " + FileName);
            string response = DownloadManager.WebConnect(url, tempPath,true);
            if (response.ToLower().IndexOf("success") >= 0)
            {
                Global.DeleteFileByCheckingExist(Global.M3uPath + FileName);
                Global.MoveFile(tempPath, Global.M3uPath + FileName);
                Global.WriteLine("MakeConnection|Downloaded " + FileName);

                // Only m3u results are written to the download routine log; s3u successes and
                // errors are not.
                if (IsM3U) SystemLogs.WriteDownloadRoutine_LogFile("SUCCESS:Downloaded " + FileName);

                if (!FileName.StartsWith("Msglist_") && tempPath.EndsWith(".m3u")) {
                    string fileName = System.IO.Path.GetFileName(tempPath);
                    if (Global.UpdatedPlaylists[fileName] == null)
                    {
                        Global.WriteLine_Temp("Download|Playlist is changed [" + fileName + "]");
                        Global.UpdatedPlaylists.Add(fileName, "1");
                    }
                }

                return true;
            }
            else
            {
                if (response.IndexOf("no newer than local file") >= 0)
                {
                    return true;
                }
                else if (NeedToSetInErrorQueue(response))
                {
                    FillInQueueDueError(FileName);
                    return false; //Stop
                }
                else
                {
                    Global.WriteLine("MakeConnection|Error in Downloading " + FileName + ": " + response);
                    if (IsM3U) SystemLogs.WriteDownloadRoutine_LogFile("ERROR:Downloading " + FileName);
                    return false;
                }
            }
            
        }
        #endregion

        #region "Functions"

        private static string ImageFileTypeExtensionList()
        {
            return ",.jpeg,.jpg,.jpe,.gif,.bmp,.png,.dib,.jfif,.tif,.tiff,";
        }

        /// <summary>
        /// PlayerSongFileLimit is a percentage of disk use. At or above the limit, FreeMemory runs
        /// once and usage is measured again. For example, with a limit of 90 and 92 in use, freeing
        /// files down to 89 allows the download, but 91 stops it.
        /// </summary>
        private static bool CheckMemory()
        {
            int SpaceAllowed = Int32.Parse(Global.SysParam["PlayerSongFileLimit"]);
            long SpaceUsedNow = Global.UsedDiskSpace("%");

            if (SpaceAllowed <= SpaceUsedNow)
            {
                Global.WriteLine("MakeConnection|No disk space: Limit-" + SpaceAllowed.ToString() + "%, Used-" + SpaceUsedNow.ToString() + "%");
                FreeMemory();
                SpaceUsedNow = Global.UsedDiskSpace("%");

                if (SpaceAllowed <= SpaceUsedNow)
                {
                    Global.WriteLine("MakeConnection|No songs to remove");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Deletes up to five archive files, taken in collection order. Candidates are only local
        /// files that are no longer needed, since listed files that are current or downloadable
        /// were already removed from the archive. Deleted entries are marked "1" during the loop
        /// and removed from the collection afterwards using the gathered names.
        /// </summary>
        private static void FreeMemory()
        {
            if (ArchiveFiles.Count == 0) return;

            // Starting at 1 with the test MaxRemove <= 5 allows exactly five deletions per call.
            int MaxRemove = 1;
            string RemoveFiles = "";
            foreach (string AF in ArchiveFiles.AllKeys)
            {
                if (ArchiveFiles[AF] == "0")
                {
                    if (MaxRemove <= 5)
                    {
                        if (AF.IndexOf(".mp3") >= 0 || AF.IndexOf(".jpg") >= 0) Global.DeleteFileByCheckingExist(Global.Mp3Path + AF);
                        else if (AF.IndexOf(".m3u") >= 0 || AF.IndexOf(".s3u") >= 0) Global.DeleteFileByCheckingExist(Global.M3uPath + AF);
                        ArchiveFiles[AF] = "1";
                        RemoveFiles = RemoveFiles + "," + AF;
                        MaxRemove++;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            if (RemoveFiles != "")
            {
                RemoveFiles = RemoveFiles.Trim(',');
                string[] rmf = RemoveFiles.Split(',');
                for (int i = 0; i < rmf.Length; i++)
                {
                    if (ArchiveFiles[rmf[i]] == "1") ArchiveFiles.Remove(rmf[i]);
                }
                Global.WriteLine("MakeConnection|Remove Songs: " + RemoveFiles);
            }
        }

        private static void FillInQueueDueError(string FileName)
        {
            // Only the first retryable failure adds the file. An entry already marked "1" stays
            // "1", so a file that fails again on its retry is not queued again.
            if (ErrorFiles[FileName] == null) ErrorFiles.Add(FileName, "0");
        }

        private static bool NeedToSetInErrorQueue(string Response)
        {
            // Retryable errors are found by matching fixed text in the response message.
            if (Response.IndexOf("it is being used") >= 0 || Response.IndexOf("operation has timed out") >= 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Reports the mp3 count gathered so far, for use when the connection closes before
        /// DownloadFromGetList writes its own summary.
        /// </summary>
        public static void ForceConnectionClosed()
        {
            if (TotalDownloadedSongs > 0) DownloadManager.MenuLog("\t" + TotalDownloadedSongs.ToString() + " mp3s are downloaded.");
            else DownloadManager.MenuLog("\tNo mp3 files are downloaded.");
        }

        /// <summary>
        /// Acts only when the needed and downloaded playlist counts match and no restart has
        /// happened in this run. With nothing needed, it acts only if the channel event list
        /// changed. Setting PlayListUpdated blocks later calls in the same run from restarting
        /// again.
        /// </summary>
        private static void IsAllPlayListsDownloaded()
        {
            Global.WriteLine("MakeConnection|NeedM3UDownloaded=" + NeedM3UDownloaded.ToString() + ", TotalM3UDownloaded=" + TotalM3UDownloaded.ToString() + ", PlayListUpdated=" + Global.PlayListUpdated.ToString());
            if (NeedM3UDownloaded == TotalM3UDownloaded && !Global.PlayListUpdated)
            {
                if (NeedM3UDownloaded == 0 && !Global.ChannelAEventListUpdated) return;

                if (Global.UpdatedPlaylists.Count > 0) Global.PlayListUpdated = true;
                
                if (Global.ChannelAEventListUpdated || Global.PlayListUpdated)
                {
                    if (Global.ObjBufferThread != null)
                    {
                        // A running buffer thread is stopped and flagged for restart; a thread
                        // that has already stopped is left as it is.
                        if (Global.ObjBufferThread.ThreadState != System.Threading.ThreadState.Stopped)
                        {
                            Global.WriteLine("Buffering|Need to Kill Buffer Thread on ChannelAEventListUpdated Or PlayListUpdated");
                            Global.StopBufferThread(false);
                            Global.RestartKilledBufferThread = true;
                        }
                    }
                    
                    // Buffering restarts only when the global KillBufferThread flag is not set.
                    if (!Global.KillBufferThread)
                    {
                        Global.WriteLine("Buffering|Restart Buffer Thread on Playlist Change");
                        BufferEventManager.StartBuffering();
                    }
                }
            }
        }
        #endregion
    }    
}
