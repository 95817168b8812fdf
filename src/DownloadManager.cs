/*
 * Runs one synchronization session between the player and its server. The session waits for
 * connectivity, uploads logs to validate the security key, and may replace the updater and the
 * application. It then downloads the param, event-list and download-list files, and finally the
 * media. MakeConnection drives the sequence, and the helpers fetch files through WebConnect, which
 * decides from Last-Modified and Content-Length whether a file needs fetching, then returns a
 * status string or writes the body to a temp file. Downloaded system files must contain "#End"
 * before they are moved into the download path, and DownloadedFilePrcess then reparses parameters
 * or raises channel-restart flags. State is shared through static fields and Global, notably the
 * calling thread's name, which selects the advanced-update rules, and IsConnectionStart, which
 * keeps a second session from starting while one runs.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Management;
using System.Windows.Forms;
using System.Diagnostics;

namespace SolvoRix
{
	/// <summary>
	/// Every member is static, so CurrentDownloadThreadname and DownloadAvailableFlag are shared by
	/// all threads that enter MakeConnection.
	/// </summary>
	class DownloadManager
	{
        /// <summary>
        /// Set by DownloadedFilePrcess: true after a new download list is installed, false when the
        /// list was not newer or failed; MakeConnection passes it to DownloadMedia.DownloadFiles.
        /// </summary>
        static bool DownloadAvailableFlag = false;
        /// <summary>
        /// Name of the thread that last entered MakeConnection. "Manually" bypasses every advanced
        /// restriction, "AdvUpdatetime" marks the advanced sync window, and any other name is
        /// treated as a regular scheduled run.
        /// </summary>
        static string CurrentDownloadThreadname = "";
        /// <summary>
        /// Returns true only when ApplyAdvUpdateControl and RestrictAllTraffic are both "1" and the
        /// thread is neither "Manually" nor "AdvUpdatetime"; MakeConnection then returns before
        /// logging in or uploading anything.
        /// </summary>
        private static bool IsAdvRestictAllTraffic()
        {
            if (CurrentDownloadThreadname == "Manually") return false;
            bool flag = false;
            if (Global.SysParam["ApplyAdvUpdateControl"] == "1")
            {
                // The advanced sync thread is never restricted, so flag stays false whatever
                // RestrictAllTraffic holds.
                if (CurrentDownloadThreadname == "AdvUpdatetime")
                {
                    if (Global.SysParam["RestrictAllTraffic"] == "1") flag = false;
                }
                else
                {
                    if (Global.SysParam["RestrictAllTraffic"] == "1")
                    {
                        Global.WriteLine("MakeConnection|ApplyAdvUpdateControl=1 and RestrictAllTraffic=1. Nothing download & upload in " + Thread.CurrentThread.Name + " thread.");
                        flag = true;
                    }
                }
            }
            return flag;
        }
        /// <summary>
        /// With advanced control on, every thread other than "Manually" and "AdvUpdatetime" is
        /// restricted, whatever RestrictAllTraffic says; that value only appears in the log line.
        /// True makes MakeConnection skip the event lists, download list, buffering and media.
        /// </summary>
        private static bool IsAdvRestictMinTraffic()
        {
            if (CurrentDownloadThreadname == "Manually") return false;
            bool flag = false;
            if (Global.SysParam["ApplyAdvUpdateControl"] == "1")
            {
                if (CurrentDownloadThreadname == "AdvUpdatetime")
                {
                    flag = false;
                }
                else
                {
                    Global.WriteLine("MakeConnection|ApplyAdvUpdateControl=1 and RestrictAllTraffic=" + Global.SysParam["RestrictAllTraffic"] + ". Not download EVT, DNLD and Media in " + Thread.CurrentThread.Name + " thread.");
                    flag = true;
                }
            }
            return flag;
        }
        /// <summary>
        /// Same pattern keyed on RestrictAppUpdate; true makes MakeConnection skip both the updater
        /// download and the application download.
        /// </summary>
        private static bool IsAdvRestictAppUpdate()
        {
            if (CurrentDownloadThreadname == "Manually") return false;
            bool flag = false;
            if (Global.SysParam["ApplyAdvUpdateControl"] == "1")
            {
                if (CurrentDownloadThreadname == "AdvUpdatetime")
                {
                    if (Global.SysParam["RestrictAppUpdate"] == "1") flag = false;
                }
                else
                {
                    if (Global.SysParam["RestrictAppUpdate"] == "1")
                    {
                        Global.WriteLine("MakeConnection|ApplyAdvUpdateControl=1 and RestrictAppUpdate=" + Global.SysParam["RestrictAppUpdate"] + ". Not download OS in " + Thread.CurrentThread.Name + " thread.");
                        flag = true;
                    }
                }
            }
            return flag;
        }

        #region "Method(Private) -----------------------------------------"

        /// <summary>
        /// Runs the whole session in a fixed order: connectivity loop, log upload as key check,
        /// updater and application update, param file, event and download lists, failover cleanup,
        /// log upload, media, close. Any exception is logged and rethrown to the thread that called
        /// it.
        /// </summary>
        public static void MakeConnection()
        {
            try
            {
                // Must be recorded first, because the restriction helpers and
                // SetEndTimeOfConnection all read CurrentDownloadThreadname.
                CurrentDownloadThreadname = Thread.CurrentThread.Name;
                Global.WriteLine("MakeConnection|CurrentDownloadThreadname = " + CurrentDownloadThreadname);
                if (IsAdvRestictAllTraffic()) return;
                // IsConnectionStart is set by ConnectionAttempt and cleared by ConnectionFailed
                // and ConnectionClosed, so a caller arriving while a session is under way returns
                // at once.
                if (Global.IsConnectionStart) return;

                // URLs are built from Global.SerialNumber, so a mismatch with the serial in the
                // param file makes it re-read the serial before any request.
                if (Global.ParamFileSerialNumber != Global.SerialNumber)
                {
                    Global.WriteLine("MakeConnection|Get SerialNumber (Param: " + Global.ParamFileSerialNumber + " AND LAN: " + Global.SerialNumber + ") not matched.");
                    Global.SerialNumber = Global.GetSerialNumber();
                }

                // MenuLog appends to this builder, so it must be created before ConnectionAttempt
                // writes its first line.
                Global.MakeConnectionLogString = new StringBuilder();
                SetEndTimeOfConnection();

                // Retries without limit: each failed test clears IsConnectionStart, waits five
                // minutes, and the next ConnectionAttempt sets it again.
                while (true)
                {
                    Global.GCCollect();

                    #region Menu Code - (7)
                    ConnectionAttempt();
                    /* test internet connection*/
                    bool chkTestCon = TestInternetConnection();
                    if (chkTestCon)
                    {
                        break;
                    }
                    else
                    {
                        ConnectionFailed();
                        Thread.Sleep(new TimeSpan(0, 5, 0));
                    }
                    /* continue connection process from here */
                    #endregion Menu Code - (7)
                }
                #region Menu Code - (8)
                ConnectionSuccess();
                Global.InvalidSecurityKey = false;
                //download param file and choice no UpdateStatus.
                while (true)
                {
                    // The first log upload doubles as the security-key check. Success continues,
                    // an "error:" reply sets InvalidSecurityKey and retries every five seconds,
                    // and any other failure closes the session without downloading anything.
                    bool PLStatus = PrepareAndUploadLogs(true);
                    if (PLStatus)
                    {
                        break;
                    }
                    else if (Global.InvalidSecurityKey)
                    {
                        Thread.Sleep(new TimeSpan(0, 0, 5));
                    }
                    else
                    {
                        ConnectionClosed();
                        return;
                    }
                }
                #endregion Menu Code - (8)

                if (IsAdvRestictAppUpdate())
                {
                    Global.WriteLine("MakeConnection|Advance SyncTime Defined and Restricted App Update.");
                }
                else
                {
                    try
                    {
                        #region Menu Code - (9)
                        /* Check & Update Required OS Version */
                        bool DwnldOSStatus = DownloadUpdateApplication();
                        if (DwnldOSStatus)
                        {
                            Global.WriteLine("MakeConnection|Start UpdateApp.exe -normal");
                            Process.Start(Global.DefaultPath + "UpdateApp.exe", "-normal");
                        }
                        #endregion Menu Code - (9)
                        //Download Application
                        bool CheckUpdate = DownloadApplication();
                        // True means a new application package was installed, so the updater is
                        // started with the startup path and serial and this process shuts down.
                        if (CheckUpdate)
                        {
                            #region Menu Code - (10)
                            if (File.Exists(Global.DefaultPath + "UpdateApp.exe"))
                            {
                                // The buffer thread is stopped before the updater starts.
                                Global.StopBufferThread(true);

                                Global.WriteLine("MakeConnection|Start UpdateApp.exe -osupdate -ospath\"" + Application.StartupPath + "\" -sn\"" + Global.SerialNumber + "\"");
                                Process.Start(Global.DefaultPath + "UpdateApp.exe", "-osupdate -ospath\"" + Application.StartupPath + "\" -sn\"" + Global.SerialNumber + "\"");
                                Global.WriteLine("MakeConnection|Stop OS - Exit");
                                // Application.Exit is invoked on the first open form's thread
                                // because this code runs on a worker thread; the return skips the
                                // rest of the sync, so IsConnectionStart is not cleared on this
                                // path.
                                Application.OpenForms[0].Invoke(new MethodInvoker(Application.Exit));
                                return;
                            }
                            else
                            {
                                Global.WriteLine("MakeConnection|UpdateApp.exe not found");
                            }
                            #endregion Menu Code - (10)
                        }
                    }
                    catch (Exception ex)
                    {
                        // Update failures are only logged; the session goes on to the system
                        // files.
                        Global.WriteLine("MakeConnection|AppDownload MAIN Error: " + ex.Message);
                    }
                }

                // Cleared before the event lists are fetched so it reflects only this session;
                // DownloadedFilePrcess sets it when a new EventListA is installed.
                Global.ChannelAEventListUpdated = false;
                // The param file is fetched even under minimal-traffic restriction, and its result
                // is not checked here.
                DownloadSystemFiles(".param", "Sysparam");

                if (!IsAdvRestictMinTraffic())
                {
                    bool aSU = DownloadSystemFiles("_A.evt", "EventListA");
                    bool bSU = DownloadSystemFiles("_B.evt", "EventListB");
                    // For .evt files DownloadSystemFiles also returns true when the server copy is
                    // not newer, so "Event lists updated." is logged when each list is either new
                    // or unchanged.
                    if (aSU & bSU) { MenuLog("\tEvent lists updated."); }
                    else { MenuLog("\tUpdate event lists FAILED"); }

                    DownloadSystemFiles(".dnld", "Downloadlist");

                    // Buffering starts only after the new download list is in place.
                    BufferEventManager.StartBuffering();
                }

                // Runs after the .dnld step so it compares the old failover playlist against the
                // latest download list.
                ValidateFailOverPlaylist();
                
                // Uploads the log lines produced by the downloads; the result is ignored.
                PrepareAndUploadLogs(false);

                if (!IsAdvRestictMinTraffic())
                {
                    // Waits four seconds, then downloads media using the flag from the .dnld step;
                    // a third log upload follows only when the media download reports completion.
                    System.Threading.Thread.Sleep(4000);
                    bool UpdManagerComp = DownloadMedia.DownloadFiles(DownloadAvailableFlag);
                    if (UpdManagerComp)
                    {
                        Global.WriteLine("MakeConnection|Update Manager thread completed");

                        PrepareAndUploadLogs(false);
                    }
                }

                #region Menu Code - (16)
                // Clears IsConnectionStart so the next scheduled or manual session can start.
                ForceConnectionClosed();
                #endregion Menu Code - (16)
            }
            catch (Exception ex)
            {
                Global.WriteLine("MakeConnection|Crashing Error (MakeConnection) - " + ex.Message);
                throw ex;
            }
        }

        private static void SetEndTimeOfConnection()
        {
            // The advanced thread uses AdvMaxDownloadTime instead of DownloadTimeLimit.
            string ConnectionDuration = Global.SysParam["DownloadTimeLimit"];
            if (CurrentDownloadThreadname == "AdvUpdatetime")
                ConnectionDuration = Global.SysParam["AdvMaxDownloadTime"];
            // The value is expected as a number followed by a space and a unit, and everything
            // from the last space is dropped. For example, "120 Minutes" gives CD = 120; a value
            // with no space makes Substring throw.
            ConnectionDuration = ConnectionDuration.Substring(0, ConnectionDuration.LastIndexOf(" "));
            int CD = int.Parse(ConnectionDuration);

            // If ConnectionInterval is absent the default stays 24 as is, while a present value is
            // read in hours and converted to minutes, e.g. "0.5" gives 30.
            int ConnectionInterval = 24;
            if (Global.SysParam["ConnectionInterval"] != null)
            {
                decimal CI = decimal.Parse(Global.SysParam["ConnectionInterval"]);
                ConnectionInterval = (int)(CI * 60);
            }
            if (CurrentDownloadThreadname == "AdvUpdatetime")
            {
                // For the advanced thread AdvSyncInterval replaces ConnectionInterval, with a
                // default of 24 hours, i.e. 1440 minutes.
                decimal CI = 24;
                if (Global.SysParam["AdvSyncInterval"] != null) CI = decimal.Parse(Global.SysParam["AdvSyncInterval"]);
                ConnectionInterval = (int)(CI * 60);
            }
            // When the limit equals the interval, one minute is removed, e.g. limit 60 with
            // interval 1 hour gives an end time 59 minutes from now.
            if (CD == ConnectionInterval) CD = CD - 1;

            DateTime d = Global.GetDateTimeInDate();
            if (CurrentDownloadThreadname == "AdvUpdatetime")
            {
                // A preset advanced end time is kept for this run and the flag is consumed, so the
                // next advanced run recomputes the end time.
                if (!Global.IsAlreadySetAdvEndTime)
                {
                    Global.AdvAutoConnectionEndTime = d.AddMinutes(CD);
                    Global.WriteLine("AdvConnectionTime|Start from " + CurrentDownloadThreadname + " (Adv End Time: " + Global.AdvAutoConnectionEndTime.ToString("MM-dd-yyyy:HH:mm:ss") + " )");
                }
                else
                {
                    Global.IsAlreadySetAdvEndTime = false;
                }
            }
            else
            {
                Global.ConnectionEndTime = d.AddMinutes(CD);
                Global.WriteLine("StdConnectionTime|Start from " + CurrentDownloadThreadname + " (Connection End Time: " + Global.ConnectionEndTime.ToString("MM-dd-yyyy:HH:mm:ss") + " )");
            }
        }

        public static bool TestInternetConnection()
        {
            // Trailing slashes are trimmed from ServerURL before the page name is appended. Any
            // body containing "success" in any case counts as connected, and request failures come
            // back as "ERROR: ..." text, which counts as not connected.
            string URL = Global.SysParam["ServerURL"].Trim(new char[] { '/' }) + "/testconnection.html";
            string s = WebConnect(URL);

            if (s.ToLower().IndexOf("success") >= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private static bool DownloadUpdateApplication()
        {
            bool DwnldOSStatus = false;

            // Check Updated Updt exe exist first - if so, start and switch exit..
            string UpdtApp = WebUpdateApp();
            // An empty reply from WebUpdateApp means no updater update or a failed query;
            // otherwise the reply is the zip's base name.
            if (UpdtApp == "") return DwnldOSStatus;

            string fileName = UpdtApp + ".zip";

            string URLUpdateApp = Global.GenerateHardURL(".zip", UpdtApp);
            string ZipUpdatedExe_Path = Global.TempPath + fileName;
            // The newer-version check is on, so a "no newer than local file" reply also leaves the
            // result false.
            string s = WebConnect(URLUpdateApp, ZipUpdatedExe_Path, true);

            if (s == "Success")
            {
                Global.WriteLine("MakeConnection|Downloaded UpdateApp.exe");
                // True only when the zip was saved and InstallUpdates accepts it.
                if (InstallUpdates.UpdateApplicationFile(UpdtApp, ZipUpdatedExe_Path))
                {
                    DwnldOSStatus = true;
                }
            }
            return DwnldOSStatus;
        }
        private static bool DownloadApplication()
        {
            bool UpdateStatus = false;
            Global.WriteLine("MakeConnection|Downloading SolvoRix");

            /* define url path to file*/
            string fileName = Global.SerialNumber + ".zip";
            // The application package is named after the serial number, fetched into the temp path
            // with the newer-version check on.
            string URL = Global.GenerateHardURL(".zip", Global.SerialNumber);
            string AppDwld_Path = Global.TempPath + fileName;

            /* call web connect method to download file*/
            string s = WebConnect(URL, AppDwld_Path, true);

            #region Menu Code - (11,12,13,14)
            /* process updates for success update, no update or connection fault*/
            StringBuilder lSB = new StringBuilder();
            if (s == "Success")
            {
                Global.WriteLine("MakeConnection|Downloaded SolvoRix.exe");
                lSB.AppendLine(SystemLogs.UpdateRoutine_LogString("SUCCESS:" + fileName + " File Download"));
                // The return value is true only when this install reports success; every other
                // path leaves it false.
                UpdateStatus = InstallUpdates.ApplicationFile(AppDwld_Path);
            }
            else
            {
                if (s.IndexOf("no newer than local file") >= 0)
                {
                    lSB.AppendLine(SystemLogs.UpdateRoutine_LogString("SUCCESS:" + fileName + " File not newer"));
                    Global.WriteLine("MakeConnection|SolvoRix not newer");
                }
                else
                {
                    // Any other result, including a 404 or a connection error, is logged as not
                    // assigned.
                    lSB.AppendLine(SystemLogs.UpdateRoutine_LogString("N/A:" + fileName + " File not assigned"));
                    Global.WriteLine("MakeConnection|SolvoRix not assigned");
                }
            }

            SystemLogs.WriteUpdateLogs(lSB.ToString());
            lSB = null;
            #endregion Menu Code - (11,12,13,14)

            return UpdateStatus;
        }
        /// <summary>
        /// Downloads SerialNumber+FileExtension into the temp path, checks it for "#End", and moves
        /// it into DownloadPath. The return is true when a new file was installed, and for .evt
        /// files also when the server copy was not newer. Example: a server _A.evt older than the
        /// local one and of the same size returns true without restarting channel A.
        /// </summary>
        private static bool DownloadSystemFiles(string FileExtension, string FileType)
        {
            bool RtnBool = false;

            Global.WriteLine("MakeConnection|Downloading " + FileType + " file");

            /* define url path to file*/
            string fileName = Global.SerialNumber + FileExtension;
            string URL = Global.GenerateHardURL(FileExtension, Global.SerialNumber);
            string FileDwld_Path = Global.TempPath + fileName;

            /* call web connect method to download file*/
            string s = WebConnect(URL, FileDwld_Path, true);

            #region Menu Code - (17)
            /* process updates for success update, no update or connection fault*/
            bool UpdateFlag = false;
            StringBuilder lSB = new StringBuilder();
            if (s == "Success")
            {
                RtnBool = true;
                Global.WriteLine("MakeConnection|Downloaded " + FileType + " file");
                lSB.AppendLine(SystemLogs.UpdateRoutine_LogString("SUCCESS:" + fileName + " File Download"));

                // The provisional true is replaced by the integrity result; a file lacking "#End"
                // stays in the temp path and counts as failed.
                RtnBool = CheckFileIntegrity(FileDwld_Path);
                if (RtnBool)
                {
                    UpdateFlag = true;

                    // Runs only when the target already exists, and then removes every file in
                    // DownloadPath ending with the extension, e.g. "*_A.evt" removes only A lists
                    // but "*.param" removes every param file.
                    if (File.Exists(Global.DownloadPath + fileName)) DeleteFiles(Global.DownloadPath, FileExtension);
                    Global.MoveFile(FileDwld_Path, Global.DownloadPath + fileName);

                    // Param files get an extra copy in the download folder under the startup path.
                    if (fileName.IndexOf(".param") >= 0) Global.CopyFile(Global.DownloadPath + fileName, Application.StartupPath + @"\download\" + fileName);

                    Global.WriteLine("MakeConnection|Installed " + FileType + " file");
                    lSB.AppendLine(SystemLogs.UpdateRoutine_LogString("SUCCESS:" + fileName + " File Installation"));
                }
                else
                {
                    lSB.AppendLine(SystemLogs.UpdateRoutine_LogString("ERROR:" + fileName + " File Integrity"));
                }
            }
            else
            {
                if (s.IndexOf("no newer than local file") >= 0)
                {
                    // An unchanged file still counts as up to date for logging and for the .evt
                    // return value, but not as a new install.
                    UpdateFlag = true;
                    lSB.AppendLine(SystemLogs.UpdateRoutine_LogString("SUCCESS:" + fileName + " File not newer"));
                    Global.WriteLine("MakeConnection|" + FileType + " not newer");
                }
                else
                {
                    // Only 404 replies, which WebConnect rewrites to "Not present on server", get
                    // a log line in the update log; other errors go only to the trace.
                    if (s.IndexOf("Not present on server") >= 0) lSB.AppendLine(SystemLogs.UpdateRoutine_LogString("ERROR:" + fileName + " File not present"));
                    Global.WriteLine("MakeConnection|" + FileType + " Error: " + s);
                }
                RtnBool = false;
            }

            SystemLogs.WriteUpdateLogs(lSB.ToString());
            lSB = null;
            // Called before the .evt override below, so restart flags and parsing respond only to
            // a genuinely new file.
            DownloadedFilePrcess(RtnBool, UpdateFlag, FileType);

            if (FileExtension.IndexOf(".evt") >= 0 & UpdateFlag) RtnBool = UpdateFlag;
            #endregion Menu Code - (17)

            return RtnBool;
        }
        /// <summary>
        /// Acts on the outcome of DownloadSystemFiles. A new file reparses and installs parameters,
        /// flags a channel restart, or marks the download list available. Without a new file only
        /// menu lines are written, and DownloadAvailableFlag is cleared; event lists do nothing in
        /// that case.
        /// </summary>
        private static void DownloadedFilePrcess(bool RtnBool, bool UpdtFlag, string FileType)
        {
            if (RtnBool)
            {
                #region Menu Code - (17_1)

                switch (FileType)
                {
                    case "Sysparam":
                        MenuLog("\tParam file updated.");
                        // ParseParamFile runs before InstallParamFile(false).
                        SystemParam.ParseParamFile();
                        SystemParam.InstallParamFile(false);
                        break;
                    case "EventListA":
                        Global.WriteLine("MakeConnection|New EventListA - Restart Channel A");
                        Global.RestartChannelA = true;
                        // Also marks channel A's list as changed for this session, which
                        // MakeConnection reset before the downloads.
                        Global.ChannelAEventListUpdated = true;
                        Global.WriteLine_Temp("Buffering|New EventListA Detected");
                        break;
                    case "EventListB":
                        Global.WriteLine("MakeConnection|New EventListB - Restart Channel B");
                        Global.RestartChannelB = true;
                        break;
                    case "Downloadlist":
                        DownloadAvailableFlag = true;
                        MenuLog("\tDownload list updated.");
                        break;
                }

                #endregion Menu Code - (17_1)
            }
            else
            {
                #region Menu Code - (17_2)

                switch (FileType)
                {
                    case "Sysparam":
                        // UpdtFlag distinguishes an unchanged file, still reported as updated,
                        // from a real failure.
                        if (UpdtFlag) MenuLog("\tParam file updated."); else MenuLog("\tUpdate param file FAILED.");
                        break;
                    case "EventListA":
                        break;
                    case "EventListB":
                        break;
                    case "Downloadlist":
                        DownloadAvailableFlag = false;
                        if (UpdtFlag) MenuLog("\tDownload list updated."); else MenuLog("\tUpdate download list FAILED");
                        break;
                }

                #endregion Menu Code - (17_2)
            }
        }

        private static bool CheckFileIntegrity(string FilePath)
        {
            string s = Global.ReadAllText(FilePath);
            // The file counts as complete if "#End" appears anywhere in it.
            if (s.LastIndexOf("#End") > -1) return true;
            else
            {
                Global.WriteLine("MakeConnection|Error in File Integrity " + FilePath);
                return false;
            }
        }
        private static void ConnectionAttempt()
        {
            Global.WriteLine("MakeConnection|Attempting Connection");
            MenuLog("Attempting connection to server:");
            Global.IsConnectionStart = true;
            // The attempt time is saved before the connectivity test, so it is recorded even when
            // the test fails.
            SystemParam.SaveSystemData("LastConnectionAttempt", Global.GetDateTime("MM-dd-yyyy hh:mm:ss tt"));
        }
        private static void ConnectionSuccess()
        {
            MenuLog("\tConnection made successfully to " + Global.SysParam["ServerURL"] + ".");
            // Saved on connectivity success, before the security key has been validated.
            SystemParam.SaveSystemData("LastSuccessUpdate", Global.GetDateTime("MM-dd-yyyy hh:mm:ss tt"));
            MenuLog("\nValidating security key:");
        }
        private static void ConnectionFailed()
        {
            MenuLog("\tConnection FAILED (System will automatically retry after five minutes)");
            Global.WriteLine("MakeConnection|No Network, Retry after 5 minutes");
            // Cleared so another session can start during the five-minute wait.
            Global.IsConnectionStart = false;
            SystemLogs.WriteUpdateRoutine_LogFile("Connection Failed");
        }
        private static void ConnectionClosed()
        {
            Global.WriteLine("MakeConnection|Stop");
            Global.IsConnectionStart = false;
        }
        /// <summary>
        /// Public entry used at the end of MakeConnection: writes the completion line and then
        /// clears IsConnectionStart.
        /// </summary>
        public static void ForceConnectionClosed()
        {
            MenuLog("\tSync Completed Successfully!");
            ConnectionClosed();
        }
        private static void SyncSystemTime()
        {
            InstallUpdates.SynchronousSysTime();
        }
        /// <summary>
        /// Sets the system time, then uploads the prepared logs. The reply is matched
        /// case-insensitively: "success" clears the logs and returns true, "error:" returns false
        /// and, when validating, marks the key invalid, and "connection error:" returns false. Any
        /// other reply reaches the final return true without clearing the logs.
        /// </summary>
        public static bool PrepareAndUploadLogs(bool IsValidateKey)
        {
            /* Write end connection in log, set system time and */
            /* upload the logs.*/
            #region Menu Code - (18)
            SyncSystemTime();
            StringBuilder lSB = SystemLogs.PrepareSystemLogs();
            string s = SystemLogs.UploadSystemLogs(lSB);
            if (s.ToLower() == "success")
            {
                Global.InvalidSecurityKey = false;
                if (IsValidateKey)
                {
                    // These two menu lines appear only on the validating call, marking the move
                    // from key check to updates.
                    MenuLog("\tSystem security key validated.");
                    MenuLog("\nGetting system updates:");
                }
                MenuLog("\tLog file uploaded.");
                Global.WriteLine("MakeConnection|Player Log uploaded");
                SystemLogs.ClearSystemLogs();

                if (Global.IsWriteLogFile)
                {
                    // The application output logs are uploaded only when log-file writing is
                    // enabled.
                    AppOutputLogs.PrepareAndUploadLogs();
                }
            }
            else if (s.ToLower().StartsWith("error:"))
            {
                if (IsValidateKey)
                {
                    Global.WriteLine_Temp("MakeConnection|Invalid Security Key. Retry after 5 sec to reconnect.");
                    // Written only on the first failure, so the five-second retry loop in
                    // MakeConnection does not repeat the menu line.
                    if (!Global.InvalidSecurityKey)
                        MenuLog("\tInvalid security key.");
                    Global.InvalidSecurityKey = true;
                }
                Global.WriteLine("MakeConnection|Player Log upload " + s);
                return false;
            }
            else if (s.ToLower().StartsWith("connection error:"))
            {
                // "connection error:" does not start with "error:", so it reaches this branch and
                // does not mark the key invalid; MakeConnection then closes the session.
                Global.InvalidSecurityKey = false;
                MenuLog("\tUpload log file FAILED (Connection broken)");
                Global.WriteLine("MakeConnection|Player Log upload " + s);
                return false;
            }
            #endregion Menu Code - (18)
            return true;
        }

        /// <summary>
        /// Requires Global.MakeConnectionLogString to be non-null; MakeConnection creates a fresh
        /// one at the start of each session.
        /// </summary>
        public static void MenuLog(string LogString)
        {
            Global.MakeConnectionLogString.AppendLine(LogString);
        }
        #endregion "Method----------------------------------------"

        /*for httpWeb*/
        #region "Method(Public) -----------------------------------------"
        public static string WebConnect(string URL)
        {
            // Text overload: the body is returned as a string, with no file and no newer-version
            // check.
            return WebConnect(URL, "", false);
        }

        /// <summary>
        /// Returns "Success" when the body was saved, the body itself when no path is given,
        /// "Server file X no newer than local file" when the download is skipped, "Invalid File"
        /// from WriteStreamInFile, or "ERROR: ..." on failure. A 404 becomes "Not present on
        /// server", which DownloadSystemFiles looks for.
        /// </summary>
        public static string WebConnect(string URL, string SaveFilePath, bool CheckNewerVersion)
        {
            /* method to connect to web to get file or just string data *
             * if savefilepath is blank , method returns string         *
             * if savefilepath is not blank, web method will            *
             *      save the web response in file                       */
            /* the method will check for existence of newer file in web *
             * before download or explicit download                     */

            /* web connect and get data*/
            string rtnString = "Success";

            /* build request*/
            WebRequest w = WebRequest.Create(URL);

            /* check and change for LAN Proxy IP and Port settings*/
            if ((Global.SysParam["ProxyIP"] != null) && (Global.SysParam["ProxyIP"] != ""))
            {
                // Port 3128 is used when ProxyPort is empty or "0".
                int Proxyport = 3128;
                if (!string.IsNullOrEmpty(Global.SysParam["ProxyPort"]) && Global.SysParam["ProxyPort"] != "0")
                    Proxyport = int.Parse(Global.SysParam["ProxyPort"]);

                WebProxy myproxy = new WebProxy(Global.SysParam["ProxyIP"], Proxyport);

                /*-- When using proxy network,
                 * the error (407 Proxy Authentication required) is generated.
                 * The Internet connection works only after entering the username and password in the proxy server.
                 * These codes are for solving this problem.The Internet connection works only after entering the
                 * username and password in the proxy server.*/
                if ((Global.SysParam["ProxyUserName"] != null) && (Global.SysParam["ProxyUserName"] != "") &&
                    (Global.SysParam["ProxyPassword"] != null) && (Global.SysParam["ProxyPassword"] != ""))
                {
                    // Credentials are attached only when both the user name and the password are
                    // non-empty.
                    myproxy.Credentials = new NetworkCredential(Global.SysParam["ProxyUserName"], Global.SysParam["ProxyPassword"]);
                }
                /*-----------------------------------------------------*/
                w.Proxy = myproxy;
            }

            /* get response*/
            Stream r = null;
            try
            {
                string UpdateCheck = "";
                WebResponse wr = w.GetResponse();
                r = wr.GetResponseStream();

                // The comparison runs only when requested, when the server sends Last-Modified,
                // and when saving to a file. The local copy is looked up by file name in
                // DownloadPath, or in M3uPath for .m3u and .s3u names.
                if (CheckNewerVersion && wr.Headers["Last-Modified"] != null && SaveFilePath != "")
                {
                    string UpdateSrcFilepath = Global.DownloadPath;
                    if (SaveFilePath.IndexOf(".m3u") >= 0 || SaveFilePath.IndexOf(".s3u") >= 0) UpdateSrcFilepath = Global.M3uPath;
                    UpdateSrcFilepath = UpdateSrcFilepath + SaveFilePath.Substring(SaveFilePath.LastIndexOf(@"\") + 1);

                    if (File.Exists(UpdateSrcFilepath))
                    {
                        string UpdtStr = wr.Headers["Last-Modified"];
                        // Last-Modified is parsed with the pattern "M/d/yyyy h:m:s tt" through
                        // Global.DateTimeParse and converted to local time before the comparison.
                        DateTime UpdtDFU = TimeZone.CurrentTimeZone.ToLocalTime(Global.DateTimeParse(UpdtStr, "M/d/yyyy h:m:s tt"));

                        FileInfo objFl = new FileInfo(UpdateSrcFilepath);

                        // A local .evt holding the default playlist line is always re-downloaded,
                        // with no date or size check.
                        if (CheckEvtFileDefault(objFl))
                        {
                            objFl = null;
                        }
                        else
                        {
                            TimeSpan UpdSpan = UpdtDFU.Subtract(objFl.LastWriteTime);

                            Global.WriteLine("MakeConnection|LocalFileDate: " + objFl.LastWriteTime.ToString() + " - ServerDate: " + UpdtDFU.ToString() + " = DiffInSec: " + UpdSpan.TotalSeconds);
                            bool ChckSize = false;
                            // A server time equal to or after the local write time means download.
                            // An older server time means skip, unless Content-Length is present
                            // and differs. Example: a local file of 1000 bytes with an older
                            // server file of 1200 bytes is fetched again, while 1000 bytes on both
                            // sides is skipped.
                            if (UpdSpan.TotalSeconds < 0)
                            {
                                UpdateCheck = "Server file " + Path.GetFileName(UpdateSrcFilepath) + " no newer than local file";
                            }
                            else
                                ChckSize = true;

                            if (!ChckSize && wr.Headers["Content-Length"] != null)
                            {
                                Global.WriteLine("MakeConnection|LocalFileSize: " + objFl.Length + " - ServerFilSize:" + wr.Headers["Content-Length"]);
                                if (objFl.Length == long.Parse(wr.Headers["Content-Length"]))
                                {
                                    UpdateCheck = "Server file " + Path.GetFileName(UpdateSrcFilepath) + " no newer than local file";
                                }
                                else
                                {
                                    UpdateCheck = "";//Re-Download File Again
                                }
                            }
                            objFl = null;
                        }
                    }
                }
                wr = null;

                // The StreamReader wraps the same response stream, which is read either as text or
                // copied to the file.
                if (UpdateCheck == "")
                {
                    StreamReader sr = new StreamReader(r);
                    if (SaveFilePath == "")
                    {
                        /* stream string data back*/
                        rtnString = sr.ReadToEnd();
                    }
                    else
                    {
                        /* save web response in file*/
                        rtnString = WriteStreamInFile(r, SaveFilePath);
                    }
                    /* close web response*/
                    sr.Close();
                    sr.Dispose();
                }
                else
                {
                    rtnString = UpdateCheck;
                }
                r.Close();
                r.Dispose();
            }
            catch (Exception lError)
            {
                if (r != null) r.Close();
                // A 404 found in the exception message is rewritten to the "Not present on server"
                // form; other messages pass through after "ERROR: ".
                if (rtnString.IndexOf("(404) Not Found") > -1)
                    rtnString = "ERROR: " + URL + " Not present on server";
                else if (lError.Message.IndexOf("(404) Not Found") > -1)
                    rtnString = "ERROR: " + URL + " Not present on server";
                else
                    rtnString = "ERROR: " + lError.Message;
            }
            /* return data*/
            return rtnString;
        }

        /// <summary>
        /// Sends the request through the same proxy settings and only checks that a response
        /// arrives, closing it unread; it returns "Success" or "ERROR: " plus the message.
        /// </summary>
        public static string CheckRemoteFileExist(string URL)
        {
            string rtnString = "Success";
            WebRequest w = WebRequest.Create(URL);
            WebResponse wr;
            if ((Global.SysParam["ProxyIP"] != null) && (Global.SysParam["ProxyIP"] != ""))
            {
                int Proxyport = 3128;
                if (!string.IsNullOrEmpty(Global.SysParam["ProxyPort"]) && Global.SysParam["ProxyPort"] != "0")
                    Proxyport = int.Parse(Global.SysParam["ProxyPort"]);
                WebProxy myproxy = new WebProxy(Global.SysParam["ProxyIP"], Proxyport);
                if ((Global.SysParam["ProxyUserName"] != null) && (Global.SysParam["ProxyUserName"] != "") &&
                    (Global.SysParam["ProxyPassword"] != null) && (Global.SysParam["ProxyPassword"] != ""))
                    myproxy.Credentials = new NetworkCredential(Global.SysParam["ProxyUserName"], Global.SysParam["ProxyPassword"]);
                w.Proxy = myproxy;
            }

            try
            {
                wr = w.GetResponse();
                wr.Close();
                wr = null;
            }
            catch (Exception lError)
            {
                wr = null;
                w = null;
                return "ERROR: " + lError.Message;
            }
            w = null;
            /* return data*/
            return rtnString;
        }

        private static string WebUpdateApp()
        {
            string UpdateAppVersion = "";
            string UpdStr = "";
            try
            {
                // "0.0" is sent when no local updater exists.
                string LocalUpdateAppVer = "0.0";
                if (File.Exists(Global.DefaultPath + "UpdateApp.exe"))
                {
                    FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(Global.DefaultPath + "UpdateApp.exe");
                    LocalUpdateAppVer = myFileVersionInfo.ProductVersion.ToString();
                    LocalUpdateAppVer = LocalUpdateAppVer.Substring(0, LocalUpdateAppVer.LastIndexOf("."));
                    LocalUpdateAppVer = LocalUpdateAppVer.Substring(0, LocalUpdateAppVer.LastIndexOf("."));
                    myFileVersionInfo = null;
                }

                System.Net.WebClient Client = new System.Net.WebClient();
                if ((Global.SysParam["ProxyIP"] != null) && (Global.SysParam["ProxyIP"] != ""))
                {
                    int Proxyport = 3128;
                    if (!string.IsNullOrEmpty(Global.SysParam["ProxyPort"]) && Global.SysParam["ProxyPort"] != "0")
                        Proxyport = int.Parse(Global.SysParam["ProxyPort"]);

                    WebProxy myproxy = new WebProxy(Global.SysParam["ProxyIP"], Proxyport);
                    if ((Global.SysParam["ProxyUserName"] != null) && (Global.SysParam["ProxyUserName"] != "") &&
                        (Global.SysParam["ProxyPassword"] != null) && (Global.SysParam["ProxyPassword"] != ""))
                        myproxy.Credentials = new NetworkCredential(Global.SysParam["ProxyUserName"], Global.SysParam["ProxyPassword"]);
                    Client.Proxy = myproxy;
                }

                Client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                Byte[] byteArray = System.Text.Encoding.ASCII.GetBytes("curversion=" + LocalUpdateAppVer);

                string URL = Global.SysParam["ServerURL"].Trim(new char[] { '/' }) + "/updateapp.aspx";

                UpdStr = "URL: " + URL + "?curversion=" + LocalUpdateAppVer + "&sn=" + Global.SerialNumber + "";
                // Posts curversion as a form body to updateapp.aspx, and the ASCII reply is
                // returned as the updater package name; an empty reply or any exception returns
                // "".
                byte[] response = Client.UploadData(URL, "POST", byteArray);
                UpdateAppVersion = System.Text.Encoding.ASCII.GetString(response);
                UpdStr += ", Response: " + UpdateAppVersion;
                byteArray = null;
                response = null;
                Client = null;
            }
            catch (Exception lError)
            {
                UpdStr = "Error: " + lError.Message;
            }
            Global.WriteLine("WebUpdateApp|" + UpdStr);
            return UpdateAppVersion;
        }

        /// <summary>
        /// Writes the response body to FilePath and returns "Success", "Invalid File" or "ERROR:
        /// ...". Callers compare only against "Success", so any other value counts as a failed
        /// download.
        /// </summary>
        private static string WriteStreamInFile(Stream readStream, string FilePath)
        {
            // Existing temp copies of system files are deleted first; if deletion fails it is
            // logged, and FileMode.Create still truncates the file.
            if (FilePath.EndsWith(".param") || FilePath.EndsWith(".evt") || FilePath.EndsWith(".dnld"))
            {
                if (File.Exists(FilePath))
                {
                    try
                    {
                        File.Delete(FilePath);
                        Global.WriteLine("MakeConnection|Delete file (" + FilePath + ") due to file exist.");
                    }
                    catch (Exception wEx)
                    {
                        Global.WriteLine("MakeConnection|Error on delete file (" + FilePath + "): " + wEx.Message);
                    }
                }
            }

            /* write to file*/
            FileStream writeStream = null;
            try
            {
                writeStream = new FileStream(FilePath, FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None, 4096, System.IO.FileOptions.WriteThrough);
                int Length = 256;
                Byte[] buffer = new Byte[Length];
                // Copies in 256-byte chunks with write-through, and the read stream is closed once
                // the copy finishes.
                int bytesRead = readStream.Read(buffer, 0, Length);
                // write the required bytes
                while (bytesRead > 0)
                {
                    writeStream.Write(buffer, 0, bytesRead);
                    bytesRead = readStream.Read(buffer, 0, Length);
                }
                readStream.Close();
                writeStream.Close();
                writeStream.Dispose();
                writeStream = null;
                // Chk file is from local server or not on update file.
                string Check = File.ReadAllText(FilePath);
                if (Check.Contains("The page you requested is either unavailable or invalid") ||
                    Check.Contains("</script>") ||
                    Check.Contains("UMix Media Networked Music Player System"))
                {
                    return "Invalid File";
                }
            }
            catch (ThreadAbortException lError)
            {
                Global.WriteLine("MakeConnection|Error on write downloaded data In file (" + FilePath + "): " + lError.Message + " - " + lError.InnerException);
                return "ERROR: " + lError.Message;
            }
            catch (Exception lError)
            {
                // Abort messages are not traced, but the error string is still returned.
                if (lError.Message.ToLower().IndexOf("thread was being aborted") < 0)
                    Global.WriteLine("MakeConnection|Error on write downloaded data In file (" + FilePath + "): " + lError.Message + " - " + lError.InnerException);
                return "ERROR: " + lError.Message;
            }
            finally
            {
                if (writeStream != null) writeStream.Close();
            }

            /* return success*/
            return "Success";
        }

        /// <summary>
        /// Non-recursive: deletes files in FilePath whose names end with Extension, and does
        /// nothing if the folder is missing.
        /// </summary>
        private static void DeleteFiles(string FilePath, string Extension)
        {
            if (Directory.Exists(FilePath))
            {
                string[] filenames = Directory.GetFiles(FilePath, "*" + Extension);
                foreach (string i in filenames)
                {
                    Global.DeleteFileByCheckingExist(i);
                }
            }
        }

        /// <summary>
        /// True only for a .evt file whose text contains the default playlist line with a 23:59:59
        /// time; WebConnect then always re-downloads that file.
        /// </summary>
        private static bool CheckEvtFileDefault(FileInfo ObjFl)
        {
            if (ObjFl.Extension != ".evt") return false;
            else
            {
                string lStr = Global.ReadAllText(ObjFl.FullName);
                if (lStr.IndexOf("\"default.m3u\" -d -t \"23:59:59\"") >= 0)
                {
                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// When the failover playlist saved from an earlier session (not empty and not default.m3u)
        /// differs from the current FailoverPlaylist, and the current .dnld does not mention it,
        /// the cleanup runs. It deletes that playlist's tracks that are absent from the .dnld, then
        /// its .m3u and .s3u files, and finally clears the saved name.
        /// </summary>
        private static bool ValidateFailOverPlaylist()
        {
            bool FolChng = false;
            string PrevFailOver = SystemParam.GetSystemDataValue("OldFailOverFile");
            if (PrevFailOver != "" && PrevFailOver != "default.m3u")
            {
                string CurFailOver = Global.SysParam["FailoverPlaylist"];
                if (PrevFailOver != CurFailOver)
                {
                    Global.WriteLine("MakeConnection|Failover Changed. Old Failover File = " + PrevFailOver + ", New Failover File = " + CurFailOver);

                    string FullDnldPath = Global.DownloadPath + Global.SerialNumber + ".dnld";
                    // Without a .dnld nothing is deleted and the saved name stays, so the check
                    // repeats next session.
                    if (!File.Exists(FullDnldPath)) return FolChng;

                    bool ChkDnldFile = false;
                    string DwnldStr = Global.ReadAllText(FullDnldPath);
                    if (DwnldStr.IndexOf(PrevFailOver) < 0) ChkDnldFile = true;

                    if (ChkDnldFile)
                    {
                        string PlayFilePath = Global.M3uPath + PrevFailOver;
                        // A missing playlist file also leaves the saved name in place.
                        if (!File.Exists(PlayFilePath)) return FolChng;

                        string[] Lines = Global.ReadAllLines(PlayFilePath);
                        for (int i = 0; i < Lines.Length; i++)
                        {
                            string SongFL = Lines[i];
                            // Comment lines starting with "#" and blank lines are skipped.
                            if (!SongFL.StartsWith("#") && SongFL != "" && SongFL != null)
                            {
                                // Matching is by substring, so a track name appearing anywhere in
                                // the .dnld text keeps its file.
                                if (DwnldStr.IndexOf(SongFL) < 0)
                                {
                                    Global.WriteLine("FailoverChanged|Deleted Song - " + SongFL);
                                    Global.DeleteFileByCheckingExist(Global.Mp3Path + SongFL);
                                }
                            }
                        }
                        Global.DeleteFileByCheckingExist(PlayFilePath);
                        Global.WriteLine("FailoverChanged|Deleted Playlist - " + PrevFailOver);
                        string S3UPlayFilePath = PlayFilePath.Replace(".m3u", ".s3u");
                        Global.DeleteFileByCheckingExist(S3UPlayFilePath);
                        Global.WriteLine("FailoverChanged|Deleted S3U - " + PrevFailOver.Replace(".m3u", ".s3u"));

                        // Cleared only after a full cleanup, so later sessions skip it until a new
                        // failover name is recorded.
                        SystemParam.SaveSystemData("OldFailOverFile", "");
                    }
                }
            }
            return FolChng;
        }


        #endregion "Method-----------------------------------------"

    }
}
