/*
 * Starts a tray form as a single-instance Windows Forms application and keeps the encrypted log
 * files that are later bundled and posted to a server. Program.Main wires
 * SingleInstanceApplication to the startup events; the nested class reads the command line and may
 * exit before anything is shown. Otherwise it sets the folder paths and hands control to the
 * framework's message loop. SystemLogs appends tagged lines, each encrypted separately under one
 * shared key, to fixed files under Global.LogPath. Before upload, PrepareSystemLogs merges
 * per-channel event files and filters them, and ClearSystemLogs resets them afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.IO;
using System.Text;
using Microsoft.VisualBasic.ApplicationServices;
using System.Linq;

namespace SolvoRix
{
    static class Program
    {
        /// <summary>
        /// Created before app.Run and handed to it, which makes it the application's main form.
        /// </summary>
        private static Form mainForm;

        /// <summary>
        /// Windows Forms requires a single-threaded apartment on the UI thread, because clipboard,
        /// drag-and-drop and common dialogs use COM.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // Both handlers must be attached before Run, because the framework raises these events
            // from inside Run.
            SingleInstanceApplication app = new SingleInstanceApplication();
            app.Startup += OnAppStartup;
            app.StartupNextInstance += OnAppStartupNextInstance;
            mainForm = new FRM_Tray();
            app.Run(mainForm);
        }
        /// <summary>
        /// This is called when the first instance is loaded.
        /// You can use e.CommandLine to get the command line arguments
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnAppStartup(object sender, StartupEventArgs e)
        {
        }
        /// <summary>
        /// This is called when the first instance has been loaded and an
        /// attempt to instantiate a subsequent instance of the application was made.
        /// You can use e.CommandLine to get to command line arguments.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnAppStartupNextInstance(object sender, StartupNextInstanceEventArgs e)
        {
            // With IsSingleInstance set, a later launch hands over to the running process, and the
            // framework raises this event there, so the message appears in the first instance.
            MessageBox.Show("RenvoLor Audio Player is already running.");
        }
        /// <summary>
        /// Helper class to make a single instance application with the "sub-ordinate" instances (i.e. each subsequent attempt to start the first instance)
        /// passing their command line arguments back ot the first instance (in the form of an string array) before killing themselves.
        /// </summary>
        public class SingleInstanceApplication : WindowsFormsApplicationBase
        {
            /// <summary>
            /// Sets both options in the constructor, before Run, because the framework reads them
            /// when it starts.
            /// </summary>
            public SingleInstanceApplication()
            {
                base.IsSingleInstance = true;
                base.EnableVisualStyles = false;
            }

            /// <summary>
            /// base.CommandLineArgs excludes the executable's own path, so a plain launch reaches
            /// the private overload with an empty collection.
            /// </summary>
            public virtual void Run(Form mainForm)
            {
                base.MainForm = mainForm;

                Run(base.CommandLineArgs);
            }

            /// <summary>
            /// Scans the arguments in order and may return without calling RunApplication, in which
            /// case no form is shown. Any argument other than the two switches is passed through
            /// unchanged. For example, with "-startup" and a parameter file whose value is "0", the
            /// method returns and the app stays closed.
            /// </summary>
            private void Run(ReadOnlyCollection<string> commandLineArgs)
            {
                //get command line args as string array
                string[] Args = commandLineArgs.ToArray();

                if (Args.Length > 0)
                {
                    foreach (string s in Args)
                    {
                        if (s == "-verify")
                        {
                            // The fixed string is written to standard output for whatever process
                            // launched the executable. The method then returns before the
                            // framework runs.
                            Console.Write("gL9ApOKXqYIl87zl4Vyn0zc9qFqEMc40W/hYS/LRPCQ=");
                            Application.Exit();
                            return;
                        }
                        else if (s == "-startup")
                        {
                            string CommonAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\UMix Media\RenvoLor Media Player\download";

                            if (!Directory.Exists(CommonAppDataFolder))
                                CommonAppDataFolder = Application.StartupPath + @"\download";

                            if (Directory.Exists(CommonAppDataFolder))
                            {
                                // GetFiles does not guarantee any order, so with several .param
                                // files the one read as files[0] is not fixed.
                                string[] files = Directory.GetFiles(CommonAppDataFolder, "*.param");
                                if (files.Length > 0)
                                {
                                    string StartInStartupValue = SystemParam.GetStartInStartupValue(files[0]);

                                    // Only the value "0" suppresses the launch; any other value
                                    // falls through to the break and starts the app.
                                    if (StartInStartupValue.ToLower() == "0")
                                        return;
                                }
                            }
                            // Leaves the loop at the first "-startup", so any later "-verify" is
                            // not checked.
                            break;
                        }
                    }

                    RunApplication(Args);
                }
                else
                    RunApplication(Args);
            }

            /// <summary>
            /// SetApplicationFolderPaths must run before base.Run, because the form that Run shows
            /// may depend on those paths.
            /// </summary>
            private void RunApplication(String[] commandLine)
            {
                Global.SetApplicationFolderPaths();
                base.Run(commandLine);
            }
        }
    }

    class SystemLogs
    {
        /// <summary>
        /// The same key encrypts every header, footer and log line and decrypts lines during
        /// filtering. Changing it means lines written earlier can no longer be matched by
        /// PrintEventLog.
        /// </summary>
        public static string UniqueKeyForLogFiles = "<LOG_FILE_KEY16>";

        /// <summary>
        /// Encrypts each header line on its own, matching the one-encrypted-line-per-row layout of
        /// the log files. The last line uses Append, so the caller's AppendLine ends it without a
        /// blank row.
        /// </summary>
        private static string LogFileHeader()
        {
            StringBuilder SbHeader = new StringBuilder();

            SbHeader.AppendLine(AppCryptography.EncryptInString(UniqueKeyForLogFiles, "#PlayerSerialNumber=" + Global.SerialNumber));
            SbHeader.AppendLine(AppCryptography.EncryptInString(UniqueKeyForLogFiles, "#LogFileType=" + Global.SysParam["LogFileType"]));
            SbHeader.AppendLine(AppCryptography.EncryptInString(UniqueKeyForLogFiles, "#" + Global.GetDateTime() + "|SolvoRix Version=" + Global.AppVersion));
            SbHeader.AppendLine(AppCryptography.EncryptInString(UniqueKeyForLogFiles, "#" + Global.GetDateTime() + "|PCOS Platform=" + Global.PCOSPlatform() + " (" + Global.GetOSName() + ")"));
            SbHeader.AppendLine(AppCryptography.EncryptInString(UniqueKeyForLogFiles, "#" + Global.GetDateTime() + "|PC OS Name=" + Global.GetFullOSName()));
            SbHeader.AppendLine(AppCryptography.EncryptInString(UniqueKeyForLogFiles, "#" + Global.GetDateTime() + "|.Net FrameWork=" + Global.GetNetFrameWork()));
            SbHeader.Append(AppCryptography.EncryptInString(UniqueKeyForLogFiles, "#" + Global.GetDateTime() + "|Screen Resolution=" + Global.GetScreenResolution()));

            string LogTextData = SbHeader.ToString();
            SbHeader = null;
            return LogTextData;
        }

        private static string LogFileFooter()
        {
            return AppCryptography.EncryptInString(UniqueKeyForLogFiles, Global.GetDateTime() + "|Player log file successfully prepared");
        }

        /// <summary>
        /// Only builds the text and writes nothing. The caller decides where it goes, for example
        /// WriteSyncParamLogs.
        /// </summary>
        public static string Syncpara_LogString(string ParameterName, string ParameterValue)
        {
            return Global.GetDateTime() + "|SYNCPARA|Update Param Routine|" + ParameterName + "=" + ParameterValue;
        }

        public static string UpdateRoutine_LogString(string msg)
        {
            return Global.GetDateTime() + "|UPDT|Update Routine|" + msg;
        }
        public static void WriteUpdateRoutine_LogFile(string msg)
        {
            WriteUpdateLogs(Global.GetDateTime() + "|UPDT|Update Routine|" + msg + Environment.NewLine);
        }

        public static void WriteDownloadRoutine_LogFile(string msg)
        {
            WriteDownloadLogs(Global.GetDateTime() + "|DNLD|Download Routine|" + msg + Environment.NewLine);
        }

        public static void WriteParamRoutine_LogFile(string msg)
        {
            WriteParamLogs(Global.GetDateTime() + "|PARA|Parser Routine|" + msg + Environment.NewLine);
        }

        /// <summary>
        /// Goes to the same SysParam.log as parser messages and keeps the PARA tag; only the
        /// routine name tells the two apart.
        /// </summary>
        public static void WriteOSRoutine_LogFile(string msg)
        {
            WriteParamLogs(Global.GetDateTime() + "|PARA|CROS Routine|" + msg + Environment.NewLine);
        }

        public static void WriteUpdateLogs(string Logs)
        {
            string FilePath = Global.LogPath + "UpdtLst.log";
            WriteEncryptedLog(FilePath, Logs);
        }

        public static void WriteDownloadLogs(string Logs)
        {
            string FilePath = Global.LogPath + "DwnldLst.log";
            WriteEncryptedLog(FilePath, Logs);
        }

        public static void WriteParamLogs(string Logs)
        {
            string FilePath = Global.LogPath + "SysParam.log";
            WriteEncryptedLog(FilePath, Logs);
        }

        public static void WriteSyncParamLogs(string Logs)
        {
            string FilePath = Global.LogPath + "MenuSyncParam.log";
            WriteEncryptedLog(FilePath, Logs);
        }
        /// <summary>
        /// Song and message events for a channel share one EventLst file and differ only by the SNG
        /// or PMP tag. For example, channel 'A', "x.mp3" and "Played" give
        /// "time|SNGA|x.mp3|Played".
        /// </summary>
        public static void WriteSongLogs(char Channel, string MP3File, string Message)
        {
            string LogString = Global.GetDateTime() + "|SNG" + Channel.ToString() + "|" + MP3File + "|" + Message + Environment.NewLine;
            string FilePath = Global.LogPath + "EventLst_" + Channel.ToString() + ".log";
            WriteEncryptedLog(FilePath, LogString);
        }

        public static void WriteMessageLogs(char Channel, string MP3File, string Message)
        {
            string LogString = Global.GetDateTime() + "|PMP" + Channel.ToString() + "|" + MP3File + "|" + Message + Environment.NewLine;
            string FilePath = Global.LogPath + "EventLst_" + Channel.ToString() + ".log";
            WriteEncryptedLog(FilePath, LogString);
        }

        /// <summary>
        /// Leading and trailing CR/LF are trimmed first. The split then treats \r and \n as
        /// separate delimiters, so "a\r\nb" gives "a", "" and "b". Empty and whitespace-only pieces
        /// are dropped, which leaves two encrypted output lines. If every piece is blank, an empty
        /// string is appended.
        /// </summary>
        private static void WriteEncryptedLog(string FilePath, string LogContents)
        {
            LogContents = LogContents.Trim(Environment.NewLine.ToCharArray());

            StringBuilder sb = new StringBuilder();
            string[] SplitLines = LogContents.Split(Environment.NewLine.ToCharArray());
            for (int i = 0; i < SplitLines.Length; i++)
            {
                string Line = SplitLines[i].Trim(Environment.NewLine.ToCharArray());
                Line = Line.Trim();
                if (Line != "")
                {
                    string EncryptString = AppCryptography.EncryptInString(UniqueKeyForLogFiles, Line);
                    sb.AppendLine(EncryptString);
                }
            }

            Global.AppendFile(FilePath, sb.ToString());

            sb = null;
        }

        /// <summary>
        /// Reverses WriteEncryptedLog line by line; each stored line is decrypted on its own, with
        /// the same key.
        /// </summary>
        private static string ReadEncryptedLog(string FilePath)
        {
            StringBuilder sb = new StringBuilder();
            string[] SplitLines = File.ReadAllLines(FilePath);
            for (int i = 0; i < SplitLines.Length; i++)
            {
                string Line = SplitLines[i].Trim(Environment.NewLine.ToCharArray());

                string DecryptString = AppCryptography.DecryptInString(UniqueKeyForLogFiles, Line);
                sb.AppendLine(DecryptString);
            }

            return sb.ToString();
        }

        /// <summary>
        /// The order matters. The header comes first, then the four service logs in a fixed order,
        /// appended as already-encrypted text. EventListLog then moves each channel's recent events
        /// into its Channel file, before PrintEventLog reads those files, so the newest events are
        /// included. The footer comes last.
        /// </summary>
        public static StringBuilder PrepareSystemLogs()
        {
            Global.WriteLine("MakeConnection|Preparing Player Log");

            StringBuilder SbLogContent = new StringBuilder();
            // Header with System Parameters
            SbLogContent.AppendLine(LogFileHeader());
            //Paramerter & service log
            string LogFileNames = "MenuSyncParam.log,SysParam.log,UpdtLst.log,DwnldLst.log";
            string[] LogFiles = LogFileNames.Split(',');
            for (int i = 0; i < LogFiles.Length; i++)
            {
                string FilePath = Global.LogPath + LogFiles[i];
                if (File.Exists(FilePath))
                {
                    string LogContents = File.ReadAllText(FilePath);
                    if (LogContents != "")
                    {
                        // Trailing line breaks are trimmed because AppendLine adds its own, which
                        // avoids blank rows between the files.
                        LogContents = LogContents.TrimEnd(Environment.NewLine.ToCharArray());
                        SbLogContent.AppendLine(LogContents);
                    }
                }
            }

            ///Combine A, B log into one
            EventListLog('A', "Append");
            EventListLog('B', "Append");

            //Songs & Message Log - base on System Parameter
            if (Global.SysParam["IncludeAllFiles"] == "1")
            {
                // When IncludeAllFiles is "1", the playlist and song switches are ignored and
                // every channel line is included.
                PrintEventLog("All", SbLogContent);
            }
            else
            {
                if (Global.SysParam["IncludePlaylistFiles"] == "1")
                {
                    PrintEventLog(".m3u", SbLogContent);
                }
                if (Global.SysParam["IncludeSongFiles"] == "1")
                {
                    PrintEventLog(".mp3", SbLogContent);
                }
            }
            //End of log file
            SbLogContent.AppendLine(LogFileFooter());

            return SbLogContent;
        }

        public static string UploadSystemLogs(StringBuilder LogContent)
        {
            Global.WriteLine("MakeConnection|Uploading Player Log");

            string FinalResult = "";
            // Turning off Expect100Continue makes the POST send its body at once instead of first
            // waiting for a 100-Continue reply from the server.
            System.Net.ServicePointManager.Expect100Continue = false;

            System.Net.WebClient webClient = new System.Net.WebClient();
            if (Global.SysParam["ProxyIP"] != null && Global.SysParam["ProxyIP"] != "")
            {
                // The port 3128 is used when ProxyPort is empty or "0"; any other value is parsed
                // as an integer.
                int ProxyPort = 3128;
                if (!string.IsNullOrEmpty(Global.SysParam["ProxyPort"]) && Global.SysParam["ProxyPort"] != "0")
                    ProxyPort = int.Parse(Global.SysParam["ProxyPort"]);
                var proxy = new System.Net.WebProxy(Global.SysParam["ProxyIP"], ProxyPort);
                // Credentials are attached only when both the user name and the password are
                // non-empty.
                if (Global.SysParam["ProxyUserName"] != null && Global.SysParam["ProxyUserName"] != "" && Global.SysParam["ProxyPassword"] != null && Global.SysParam["ProxyPassword"] != "")
                {
                    proxy.Credentials = new System.Net.NetworkCredential(Global.SysParam["ProxyUserName"], Global.SysParam["ProxyPassword"]);
                }
                webClient.Proxy = proxy;
            }

            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

            String URI = Global.SysParam["ServerURL"].Trim('/') + "/postcrpl_logs/index.aspx";

            try
            {
                byte[] requestHTML = System.Text.Encoding.ASCII.GetBytes(LogContent.ToString());
                byte[] responseArray = webClient.UploadData(URI, "POST", requestHTML);
                if (responseArray != null)
                    FinalResult = System.Text.Encoding.ASCII.GetString(responseArray);
                responseArray = null;
                requestHTML = null;
            }
            catch (Exception ex)
            {
                // Failures do not throw to the caller; they come back as a string starting with
                // "Connection Error:". Callers must therefore inspect the text to tell success
                // from failure.
                FinalResult = "Connection Error: Upload Log file Connection - " + ex.Message;
                Global.WriteLine("MakeConnection|" + FinalResult);
            }

            webClient = null;

            return FinalResult;
        }

        /// <summary>
        /// Empties only the service logs that already exist. Copy mode then overwrites each Channel
        /// file with the current EventLst contents, so events already gathered into Channel files
        /// by PrepareSystemLogs are dropped.
        /// </summary>
        public static void ClearSystemLogs()
        {
            string LogFileNames = "MenuSyncParam.log,SysParam.log,UpdtLst.log,DwnldLst.log";
            string[] LogFiles = LogFileNames.Split(',');
            for (int i = 0; i < LogFiles.Length; i++)
            {
                string FilePath = Global.LogPath + LogFiles[i];
                if (File.Exists(FilePath))
                {
                    Global.WriteFile(FilePath, "");
                }
            }

            EventListLog('A', "Copy");
            EventListLog('B', "Copy");

            Global.WriteLine("MakeConnection|Clear all log files");
        }

        /// <summary>
        /// Append mode adds EventLst to the accumulated Channel file, and Copy mode replaces the
        /// Channel file. In both modes EventLst is then written empty. Exceptions are swallowed, so
        /// a failed move leaves the files as they were without telling the caller.
        /// </summary>
        private static void EventListLog(char Channel, string Mode)
        {
            try
            {
                string EventLogPath = Global.LogPath + "EventLst_" + Channel.ToString() + ".log";

                if (Mode == "Copy")
                {
                    if (File.Exists(EventLogPath))
                        File.Copy(EventLogPath, Global.LogPath + "Channel_" + Channel.ToString() + ".log", true);

                    Global.WriteFile(EventLogPath, "");
                }
                else
                {
                    if (File.Exists(EventLogPath))
                    {
                        Global.AppendFile(Global.LogPath + "Channel_" + Channel.ToString() + ".log", File.ReadAllText(EventLogPath));
                    }

                    Global.WriteFile(EventLogPath, "");
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Reads channel A, then channel B. "All" copies each Channel file whole; any other value
        /// keeps only the lines whose decrypted text contains it.
        /// </summary>
        private static void PrintEventLog(string LogFor, StringBuilder SbLogContent)
        {
            char[] Channels = { 'A', 'B' };
            for (int j = 0; j < Channels.Length; j++)
            {
                if (LogFor == "All")
                {
                    if (File.Exists(Global.LogPath + "Channel_" + Channels[j].ToString() + ".log"))
                    {
                        string LogContents = File.ReadAllText(Global.LogPath + "Channel_" + Channels[j].ToString() + ".log");
                        if (LogContents != "")
                        {
                            LogContents = LogContents.TrimEnd(Environment.NewLine.ToCharArray());
                            SbLogContent.AppendLine(LogContents);
                        }
                    }
                }
                else
                {
                    if (File.Exists(Global.LogPath + "Channel_" + Channels[j].ToString() + ".log"))
                    {
                        string[] SplitLine = File.ReadAllLines(Global.LogPath + "Channel_" + Channels[j].ToString() + ".log");

                        for (int i = 0; i < SplitLine.Length; i++)
                        {
                            string LogContent = SplitLine[i];
                            // A line is kept if its decrypted text contains ".m3u" or ".mp3"
                            // anywhere; the stored line is sent as it is.
                            if (AppCryptography.DecryptInString(UniqueKeyForLogFiles, LogContent).IndexOf(LogFor) > -1)
                                SbLogContent.AppendLine(LogContent);
                        }

                        SplitLine = null;
                    }
                }
            }
        }
    }
}
