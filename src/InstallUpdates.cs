/*
 * Applies downloaded parameter and application updates. Parameter entries in Global.SysParamInfo
 * hold "value|flag" strings. ParamFile walks the parameter groups, logs each group whose flag is 1
 * and resets most flags to 0. SynchronousSysTime fetches the time from the server and sets the
 * local clock. UpdateApplicationFile and ApplicationFile extract a downloaded zip into a temp
 * folder and move one known executable into place. ApplicationFile also checks the executable's
 * version and signature before accepting it. Both delete the zip and the extracted folder
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace SolvoRix
{
    class InstallUpdates
    {
        public static void ParamFile()
        {
            // The groups run in this order and do not depend on each other. VolumeSettings also
            // loads the fade durations into Global.
            LogFileType();
            VolumeSettings();
            ConnectionInfo();
            ProxyInfo();
            DownloadParams();
        }

        private static void LogFileType()
        {
            // This routine only logs the change and clears the flag.
            if (GetParamUpdateStatus("LogFileType") == 1)
            {
                SystemLogs.WriteParamRoutine_LogFile("Log File Type Changed");
                SaveUpdatedFlagValue("LogFileType", 0);
                
            }
        }


        private static void VolumeSettings()
        {
            // Only the two music volume entries must exist. The message volume flags read as 0
            // when absent, and SaveUpdatedFlagValue skips missing entries.
            if (Global.SysParamInfo["MusicVolumeZoneA"] != null && Global.SysParamInfo["MusicVolumeZoneB"] != null)
            {
                if( GetParamUpdateStatus("MusicVolumeZoneA") == 1 ||
                    GetParamUpdateStatus("MessageVolumeZoneA") == 1 || 
                    GetParamUpdateStatus("MusicVolumeZoneB") == 1 || 
                    GetParamUpdateStatus("MessageVolumeZoneB") == 1)
                {                    
                    SystemLogs.WriteParamRoutine_LogFile("SUCCESS:Volume Set");
                    SaveUpdatedFlagValue("MusicVolumeZoneA", 0);
                    SaveUpdatedFlagValue("MessageVolumeZoneA", 0);
                    SaveUpdatedFlagValue("MusicVolumeZoneB", 0);
                    SaveUpdatedFlagValue("MessageVolumeZoneB", 0);
                    
                }
            }
            else
            {
                SystemLogs.WriteParamRoutine_LogFile("ERROR:Volume Setting");
            }


            if (Global.SysParam["FadeInDuration"] != null)
            {
                // int.TryParse stores 0 when parsing fails. So "1500" gives 1500, "abc" gives 0,
                // and a missing entry gives -1 through the else branch.
                int.TryParse(Global.SysParam["FadeInDuration"], out Global.VideoFadeInDuration);
            }
            else Global.VideoFadeInDuration = -1;


            if (Global.SysParam["FadeOutDuration"] != null)
            {
                int.TryParse(Global.SysParam["FadeOutDuration"], out Global.VideoFadeOutDuration);
            }
            else Global.VideoFadeOutDuration = -1;

            Global.WriteLine("InstallUpdates|FadeInDuration:" + Global.VideoFadeInDuration.ToString());
            Global.WriteLine("InstallUpdates|FadeOutDuration:" + Global.VideoFadeOutDuration.ToString());

        }

        private static void ConnectionInfo()
        {
            // Without a parameter file, the current network settings are read instead of applied.
            if (!SystemParam.IsParamExist())
            {
                NetworkSettings.ReadNetworkParamByWMIObject();
            }
            else
            {
                bool dialup = false;
                // ConnectionType is compared without regard to case, while NetworkType must match
                // "STATICIP" exactly. Dial-up connections skip network configuration entirely.
                if (Global.SysParam["ConnectionType"].ToLower() == "dialup")
                {
                    dialup = true;
                }

                if (!dialup)
                {
                    if (Global.SysParam["NetworkType"] == "STATICIP")
                        NetworkSettings.ConfigureStatic();
                    else
                    {
                        // DHCP is configured only when it is not already running.
                        if (!NetworkSettings.IsDHCPRunning())
                            NetworkSettings.ConfigureDHCP();
                    }
                }
            }
        }

        private static void ProxyInfo()
        {
            // All four proxy entries must exist in SysParamInfo. Otherwise only an error line is
            // logged and no flags change.
            if (Global.SysParamInfo["ProxyPassword"] != null && Global.SysParamInfo["ProxyIP"] != null && Global.SysParamInfo["ProxyPort"] != null && Global.SysParamInfo["ProxyUserName"] != null)
            {
                if (GetParamUpdateStatus("ProxyIP") == 1 || GetParamUpdateStatus("ProxyPort") == 1 || GetParamUpdateStatus("ProxyUserName") == 1 || GetParamUpdateStatus("ProxyPassword") == 1)
                {
                    SystemLogs.WriteParamRoutine_LogFile("SUCCESS:ProxySet");
                    SaveUpdatedFlagValue("ProxyIP", 0);
                    SaveUpdatedFlagValue("ProxyPort", 0);
                    SaveUpdatedFlagValue("ProxyUserName", 0);
                    SaveUpdatedFlagValue("ProxyPassword", 0);
                    
                }
            }
            else
            {
                SystemLogs.WriteParamRoutine_LogFile("ERROR:No Proxy Info");
            }
        }
        /// <summary>
        /// Returns true when there is no parameter file, or when the time zone flag was set and has
        /// been handled. Returns false when the entry is missing or its flag is 0.
        /// </summary>
        private static bool PlayerTimeZone()
        {
            if (!SystemParam.IsParamExist()) return true;
            if (Global.SysParamInfo["PlayerTimeZoneAdder"] != null)
            {
                if (GetParamUpdateStatus("PlayerTimeZoneAdder") == 1)
                {
                    SaveUpdatedFlagValue("PlayerTimeZoneAdder", 0);
                    // Seconds are forced to zero, so a current time of 14:37:52 becomes a start
                    // time of 14:37:00.
                    string strdt = Global.GetDateTimeInDate().ToString("MM-dd-yyyy HH:mm:00");
                    Global.IntervalConnectionStartTime = Global.DateTimeParse(strdt);
                    SystemParam.SetIntervalConnectionStartTime();
                    return true;
                }
            }
            return false;

        }

        private static void DownloadParams()
        {
            // Presence is checked in SysParam, but flags are read from SysParamInfo. This routine
            // only writes log lines, and the flags keep their values.
            if (Global.SysParam["UpdateTime"] != null)
            {
                if (GetParamUpdateStatus("UpdateTime") == 1)
                {
                    SystemLogs.WriteParamRoutine_LogFile("SUCCESS:Update time");
                }
            }
            else
            {
                SystemLogs.WriteParamRoutine_LogFile("ERROR:Update time");
            }

            if (Global.SysParam["DownloadTimeLimit"] != null)
            {
                if (GetParamUpdateStatus("DownloadTimeLimit") == 1)
                {
                    SystemLogs.WriteParamRoutine_LogFile("SUCCESS:Download time limit");
                }
            }
            else
            {
                SystemLogs.WriteParamRoutine_LogFile("ERROR:Download time limit");
            }

            if (Global.SysParam["ConnectionInterval"] != null)
            {
                if (GetParamUpdateStatus("ConnectionInterval") == 1)
                {
                    SystemLogs.WriteParamRoutine_LogFile("SUCCESS:Update Sync Interval");
                }
            }
            else
            {
                SystemLogs.WriteParamRoutine_LogFile("ERROR:Update Sync Interval");
            }

            if (Global.SysParam["StreamingSize"] != null)
            {
                if (GetParamUpdateStatus("StreamingSize") == 1)
                {
                    SystemLogs.WriteParamRoutine_LogFile("SUCCESS:Streaming Size");
                }
            }
            else
            {
                SystemLogs.WriteParamRoutine_LogFile("ERROR:Streaming Size");
            }
            ////-----------ADVANCE UPDATE CONTROL-----------

            if (Global.SysParam["ApplyAdvUpdateControl"] != null)
            {
                // These sub-flags are examined only when ApplyAdvUpdateControl exists. Each one is
                // logged on its own.
                if (GetParamUpdateStatus("ApplyAdvUpdateControl") == 1)
                {
                    SystemLogs.WriteParamRoutine_LogFile("SUCCESS:Advanced Update Control");
                }
                if (GetParamUpdateStatus("AdvSyncTime") == 1)
                {
                    SystemLogs.WriteParamRoutine_LogFile("SUCCESS:Advanced Update Sync time");
                }
                if (GetParamUpdateStatus("AdvSyncInterval") == 1)
                {
                    SystemLogs.WriteParamRoutine_LogFile("SUCCESS:Advanced Sync Interval");
                }
                if (GetParamUpdateStatus("AdvMaxDownloadTime") == 1)
                {
                    SystemLogs.WriteParamRoutine_LogFile("SUCCESS:Advanced Download time limit");
                }
                if (GetParamUpdateStatus("AdvStreamingSize") == 1)
                {
                    SystemLogs.WriteParamRoutine_LogFile("SUCCESS:Advanced Streaming Size");
                }
                if (GetParamUpdateStatus("RestrictAllTraffic") == 1)
                {
                    SystemLogs.WriteParamRoutine_LogFile("SUCCESS:Restrict All Traffic");
                }
                if (GetParamUpdateStatus("RestrictAppUpdate") == 1)
                {
                    SystemLogs.WriteParamRoutine_LogFile("SUCCESS:Restrict App Update");
                }
            }
        }


        public static void SynchronousSysTime()
        {
            if (!SystemParam.IsParamExist()) return;
            // Both the time zone adder and the server URL are required. Without either, the clock
            // is left alone.
            if (Global.SysParam["PlayerTimeZoneAdder"] != null && Global.SysParam["ServerURL"] != null)
            {
                string TimeStamp = "";

                System.Net.WebClient client = new System.Net.WebClient();
                // Any network or proxy error is swallowed and leaves TimeStamp empty, which skips
                // the clock update. The client is disposed in every case.
                try
                {

                    if (Global.SysParam["ProxyIP"] != null && Global.SysParam["ProxyIP"] != "")
                    {
                        int proxyPort = 3128;
                        // Port 3128 is used when ProxyPort is empty or "0". Credentials are
                        // attached only when both the user name and the password are non-empty.
                        if (!string.IsNullOrEmpty(Global.SysParam["ProxyPort"]) && Global.SysParam["ProxyPort"] != "0") proxyPort = int.Parse(Global.SysParam["ProxyPort"]);
                        System.Net.WebProxy myProxy = new System.Net.WebProxy(Global.SysParam["ProxyIP"], proxyPort);
                        if (Global.SysParam["ProxyUserName"] != null && Global.SysParam["ProxyUserName"] != "" && Global.SysParam["ProxyPassword"] != null && Global.SysParam["ProxyPassword"] != "")
                            myProxy.Credentials = new System.Net.NetworkCredential(Global.SysParam["ProxyUserName"], Global.SysParam["ProxyPassword"]);
                        client.Proxy = myProxy;
                    }

                    client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");//for sending information to server
                    // The body is a form-encoded "gmtadder=<value>" pair. The server's reply is
                    // read as ASCII text.
                    byte[] bresponse = System.Text.Encoding.ASCII.GetBytes("gmtadder=" + Global.SysParam["PlayerTimeZoneAdder"]);

                    string URL = Global.SysParam["ServerURL"] + "/datetime/index.aspx";
                    byte[] bbyte = client.UploadData(URL, "POST", bresponse);
                    TimeStamp = System.Text.Encoding.ASCII.GetString(bbyte);
                    bresponse = null;
                    bbyte = null;
                }
                catch 
                {
                }
                finally { client.Dispose(); }
                if (TimeStamp != "")
                {
                    // This step is outside the try block, so a malformed reply throws out of this
                    // method.
                    TimeStamp = MakeDateString(TimeStamp);
                    System.DateTime oldTime = DateTime.Now;
                    System.DateTime currentTime = Global.DateTimeParse(TimeStamp);
                    // Fields are copied one by one. wDayOfWeek stays 0, which SetLocalTime
                    // ignores.
                    SystemDateTime.SystemTime MyTime = new SystemDateTime.SystemTime();
                    MyTime.wYear = (short)currentTime.Year;
                    MyTime.wMonth = (short)currentTime.Month;
                    MyTime.wDay = (short)currentTime.Day;
                    MyTime.wHour = (short)currentTime.Hour;
                    MyTime.wMinute = (short)currentTime.Minute;
                    MyTime.wSecond = (short)currentTime.Second;
                    MyTime.wMilliseconds = (short)currentTime.Millisecond;
                    SystemDateTime.SetLocalTime(ref MyTime);
                    // The clock is set either way; this only picks the log line. For example,
                    // local 10:00:20 against server 10:00:50 is 0.5 minutes apart and is logged as
                    // no update.
                    if (Math.Abs(oldTime.Subtract(currentTime).TotalMinutes) < 1)
                    {
                        SystemLogs.WriteUpdateRoutine_LogFile("Synchronous system time but no update found");
                    }
                    else
                    {
                        SystemLogs.WriteUpdateRoutine_LogFile("Synchronous system time and system time updated successfully");
                    }
                    
                }
                else
                {
                }
            }
            
        }
        private static string MakeDateString(string TimeStamp)
        {
            // Drops everything from the first '|' and then turns the first ':' into a space. For
            // example, "d:hh:mm:ss|x" becomes "d hh:mm:ss". A reply with no ':' makes Substring
            // throw ArgumentOutOfRangeException.
            if (TimeStamp.IndexOf("|") >= 0) TimeStamp = TimeStamp.Substring(0, TimeStamp.IndexOf("|"));
            return TimeStamp.Substring(0, TimeStamp.IndexOf(":")) + " " + TimeStamp.Substring(TimeStamp.IndexOf(":") + 1);
        }
        /// <summary>
        /// 0:no change, 1:changed
        /// </summary>
        public static int GetParamUpdateStatus(string ParamName)
        {
            int UpdateStatus = 0;
            // Reads the part after the first '|' as the flag, so "75|1" gives 1. An entry with no
            // '|' throws IndexOutOfRangeException, and a non-numeric flag throws FormatException.
            if (Global.SysParamInfo[ParamName] != null) UpdateStatus = int.Parse(Global.SysParamInfo[ParamName].Split('|')[1]);
            return UpdateStatus;
        }

        public static void SaveUpdatedFlagValue(string ParamName, int Value)
        {
            // Keeps the part before the first '|' and replaces the flag. Saving 0 over "75|1"
            // gives "75|0". Missing entries are left unchanged.
            if (Global.SysParamInfo[ParamName] != null) Global.SysParamInfo.Set(ParamName, Global.SysParamInfo[ParamName].Split('|')[0] + "|" + Value.ToString());
        }

        public static bool UpdateApplicationFile(string updtfilename, string SaveFilePath)
        {
            bool UpdateApplication = false;

            string fldrpath;
            ZipStorer zip = null;
            try
            {
                // Entries are flattened to their file names inside TempPath + updtfilename. Files
                // with the same name in different zip folders overwrite each other.
                zip = ZipStorer.Open(SaveFilePath, FileAccess.Read);

                List<ZipStorer.ZipFileEntry> dir = zip.ReadCentralDir();
                String Path;
                foreach (ZipStorer.ZipFileEntry entry in dir)
                {
                    Path = System.IO.Path.Combine(Global.TempPath + updtfilename, System.IO.Path.GetFileName(entry.FilenameInZip));
                    zip.ExtractFile(entry, Path);
                }
                zip.Close();
            }
            catch (Exception er)
            {
                // On any extraction error the zip is closed and deleted, and the method returns
                // false.
                if (zip != null) zip.Close();
                Global.WriteLine("InstallUpdates|UpdateApp.zip was not extracted. " + er.Message);
                Global.DeleteFileByCheckingExist(SaveFilePath);
                return UpdateApplication;
            }
            Global.WriteLine("InstallUpdates|" + SaveFilePath + " file extracted successfully");

            Global.DeleteFileByCheckingExist(SaveFilePath);
            fldrpath = SaveFilePath.Replace(".zip","");
           
            // The executable is looked for at the zip path with ".zip" replaced. It is found only
            // when SaveFilePath equals TempPath + updtfilename + ".zip", matching the extraction
            // folder.
            SaveFilePath = SaveFilePath.Replace(".zip", "\\UpdateApp.exe");
            if (File.Exists(SaveFilePath))
            {
                Global.DeleteFileByCheckingExist(Global.DefaultPath + "UpdateApp.exe");
                // The old copy is deleted first so the move has a free target. Only a successful
                // move returns true.
                bool movefilestatus = Global.MoveFile(SaveFilePath, Global.DefaultPath + "UpdateApp.exe");
                if (movefilestatus)
                {
                    UpdateApplication = true;
                    Global.WriteLine("InstallUpdates|UpdateApp.exe copied successfully");
                    
                    // A second copy goes under the startup folder's "default" subfolder.
                    Global.CopyFile(Global.DefaultPath + "UpdateApp.exe", Application.StartupPath + @"\default\UpdateApp.exe");
                }
                else
                {
                    Global.WriteLine("InstallUpdates|UpdateApp.exe Failed to copy.");
                }
            }
            else Global.WriteLine("InstallUpdates|UpdateApp.exe not found in extracted folder");
            // The recursive delete runs only on a folder whose path ends with the update name.
            if (fldrpath.EndsWith(updtfilename) && Directory.Exists(fldrpath))
                Directory.Delete(fldrpath, true);

            return UpdateApplication;
        }

        public static bool ApplicationFile(string SaveFilePath)
        {
            bool UpdateApplication = false;

            string fldrpath;
            ZipStorer zip = null;
            try
            {
                zip = ZipStorer.Open(SaveFilePath, FileAccess.Read);
            
                List<ZipStorer.ZipFileEntry> dir = zip.ReadCentralDir();
                String Path;
                foreach (ZipStorer.ZipFileEntry entry in dir)
                {
                    // The extraction folder is named after Global.SerialNumber. This works like
                    // UpdateApplicationFile, with the same requirement that SaveFilePath be that
                    // folder's path plus ".zip".
                    Path = System.IO.Path.Combine(Global.TempPath + Global.SerialNumber, System.IO.Path.GetFileName(entry.FilenameInZip));
                    zip.ExtractFile(entry, Path);
                }
                zip.Close();
            }
            catch (Exception er)
            {
                if (zip != null) zip.Close();
                // The size lookup has its own try, since the file may be missing or unreadable.
                // Its failure is logged and does not stop the cleanup.
                try
                {
                    FileInfo fi = new FileInfo(SaveFilePath);
                    Global.WriteLine("InstallUpdates|SolvoRix.Zip was not extracted. (size=" + fi.Length.ToString() + ") " + er.Message);
                    fi = null;
                }
                catch ( Exception er2) 
                {
                    Global.WriteLine("InstallUpdates|Can't get zip file size. Error: " + er2.Message);
                }
                Global.DeleteFileByCheckingExist(SaveFilePath);
                return UpdateApplication;
            }
            Global.WriteLine("InstallUpdates|" + SaveFilePath + " file extracted");

            
            Global.DeleteFileByCheckingExist(SaveFilePath);
            fldrpath = SaveFilePath.Replace(".zip","");

            SaveFilePath = SaveFilePath.Replace(".zip", "\\SolvoRix.exe");
            if (File.Exists(SaveFilePath))
            {
                System.Text.StringBuilder SB = new System.Text.StringBuilder();
                string version = Global.AppVersion;
                
                // IsUpdatedVersion always overwrites version through its out parameter, so the
                // AppVersion value set above is never used.
                bool IsNewVersion = IsUpdatedVersion(SaveFilePath, out version);
                // Thanks to the short-circuit, the file is moved only after the version check and
                // signature check both pass. Otherwise it is deleted along with the folder.
                if (IsNewVersion && Global.MoveFile(SaveFilePath, Global.DownloadPath + "SolvoRix.exe"))
                {
                    SB.AppendLine(SystemLogs.UpdateRoutine_LogString("SUCCESS:'SolvoRix' New Version"));
                    Global.WriteLine("InstallUpdates|SolvoRix.exe New Version");


                    //UMIX Version Upgrades
                    SystemLogs.WriteUpdateLogs(SB.ToString());
                    SB = null;

                    try
                    {
                        decimal OsVersion = 0;
                        if (Global.SysParam["ConnectionInterval"] != null)
                        {
                            OsVersion = decimal.Parse(version);
                            decimal ConnectionInterval = decimal.Parse(Global.SysParam["ConnectionInterval"]);
                            // When the incoming version is below 3.7, ConnectionInterval is saved
                            // with its decimals cut off. For example, 12.5 formats as "12.50" and
                            // is stored as "12".
                            if (OsVersion < decimal.Parse("3.7"))
                            {
                                string Val = ConnectionInterval.ToString("N2");
                                Val = Val.Substring(0, Val.LastIndexOf("."));
                                Global.SysParam["ConnectionInterval"] = Val;
                                SystemParam.SaveParamFile();
                                Global.WriteLine("InstallUpdates|Reset ConnectionInterval Param - Old (" + ConnectionInterval.ToString() + "), New (" + Val + ") - OS = Old (" + Global.AppVersion + "), New (" + OsVersion.ToString() + ")");
                            }
                        }
                    } catch (Exception er) {
                        // A parse or save failure is only logged. The update is still reported as
                        // applied.
                        Global.WriteLine("InstallUpdates|Error: Reset ConnectionInterval Param - " + er.Message);
                    }

                    UpdateApplication = true;
                }
            }
            else Global.WriteLine("InstallUpdates|SolvoRix.exe not found in extracted folder");

            // Deletion errors are logged and do not change the result.
            if (fldrpath.EndsWith(Global.SerialNumber) && Directory.Exists(fldrpath))
            {
                try
                {
                    Directory.Delete(fldrpath, true);
                }
                catch (Exception e)
                {
                    Global.WriteLine("ApplicationFile|Error: " + e.Message);
                }
            }

            return UpdateApplication;
        }

        private static bool IsUpdatedVersion(string SaveFilePath, out string Version)
        {
            bool UpdateVerion = false;
            Version = "";

            System.Diagnostics.FileVersionInfo v = System.Diagnostics.FileVersionInfo.GetVersionInfo(SaveFilePath);
            try
            {
                Version = v.ProductVersion.ToString();
                Global.WriteLine("IsUpdatedVersion|Version: " + Version);
                Version = Version.Substring(0, Version.LastIndexOf("."));
                Version = Version.Substring(0, Version.LastIndexOf("."));
            }
            catch (Exception er)
            {
                Global.WriteLine("IsUpdatedVersion|Error: " + er.Message + " - FilePath: " + SaveFilePath);
            }
            v = null;

            // Any version that differs from the running one counts as an update, whether it is
            // newer or older. It must then pass IsValidApplication.
            if (Version != "" && Version != Global.AppVersion)
            {
                UpdateVerion = true;
            }
            
            if (!UpdateVerion) {
                Global.WriteLine("InstallUpdates|SolvoRix.exe is not newer");
                SystemLogs.WriteUpdateRoutine_LogFile("SUCCESS:'SolvoRix' Version checked but not newer");
            }
            else
            {
                UpdateVerion = IsValidApplication(SaveFilePath, Version);
                if (!UpdateVerion)
                {
                    Global.WriteLine("InstallUpdates|Downloaded SolvoRix.exe signature is not verified");
                    SystemLogs.WriteUpdateRoutine_LogFile("Error:Downloaded 'SolvoRix' application signature is not verified");
                }
            }
            return UpdateVerion;
        }

        private static bool IsValidApplication(string ApplicationFilePath, string Version)
        {
            if (Version == "1.0" || Version == "1.1") return true; // exists still working without parameter passing fluently in the field

            bool IsvalidApp = false;
            try
            {
                // Runs the downloaded executable hidden with "-verify" and captures its standard
                // output. After it exits, all of the output is read.
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
                psi.FileName = ApplicationFilePath;
                psi.Arguments = "-verify";
                psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                psi.RedirectStandardOutput = true;
                psi.UseShellExecute = false;
                System.Diagnostics.Process list = new System.Diagnostics.Process();
                list.StartInfo = psi;
                list.Start();

                list.WaitForExit();
                string output = list.StandardOutput.ReadToEnd();
                string Sig = "SolvoRix_" + Version;
                // The expected value is a fixed prefix joined to Version and passed through
                // AppCryptography.EncryptInString. It must match the process output exactly.
                Sig = AppCryptography.EncryptInString("", Sig);
                Global.WriteLine("InstallUpdates|Downloaded exe signature (" + output + ") = verified signature (" + Sig + ")");
                if (output == Sig)
                    IsvalidApp = true;
                
                list.Close();
                list.Dispose();

                psi = null;
                list = null;
            }
            catch (Exception e)
            {
                // Any failure to start or read the process leaves the result false.
                Global.WriteLine("InstallUpdates|Error: " + e.Message + " - Version: " + Version);
            }
            return IsvalidApp;
        }

    }
}
