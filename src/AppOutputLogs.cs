/*
 * Keeps an application log in which each line is encrypted with SystemLogs.UniqueKeyForLogFiles
 * and stored as Base64, and uploads it to the server. WriteAppOutputLogs appends to AppOutput.log;
 * PrepareAndUploadLogs moves that content into AppOutput_temp.log, posts an encrypted header plus
 * the temp file, and clears what was sent only on a "success" reply. Until an upload succeeds the
 * temp file keeps growing, so a failed upload loses no lines.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
namespace SolvoRix
{
    class AppOutputLogs
    {
        private static string LogFileHeader()
        {
            StringBuilder stb = new StringBuilder();

            // Each header line is encrypted on its own, matching the one-Base64-string-per-line
            // format of WriteAppOutputLogs.
            stb.AppendLine(AppCryptography.EncryptInString(SystemLogs.UniqueKeyForLogFiles, "#PlayerSerialNumber=" + Global.SerialNumber));
            stb.AppendLine(AppCryptography.EncryptInString(SystemLogs.UniqueKeyForLogFiles, "#" + Global.GetDateTime() + "|SolvoRix Version=" + Global.AppVersion + ".1"));
            stb.AppendLine(AppCryptography.EncryptInString(SystemLogs.UniqueKeyForLogFiles, "#" + Global.GetDateTime() + "|PCOS Platform=" + Global.PCOSPlatform() + " (" + Global.GetOSName() + ")"));
            stb.AppendLine(AppCryptography.EncryptInString(SystemLogs.UniqueKeyForLogFiles, "#" + Global.GetDateTime() + "|PC OS Name=" + Global.GetFullOSName() + ""));
            stb.AppendLine(AppCryptography.EncryptInString(SystemLogs.UniqueKeyForLogFiles, "#" + Global.GetDateTime() + "|.Net FrameWork=" + Global.GetNetFrameWork() + ""));
            // Append rather than AppendLine, because PrepareAppOutputLogs adds this line break
            // itself.
            stb.Append(AppCryptography.EncryptInString(SystemLogs.UniqueKeyForLogFiles, "#" + Global.GetDateTime() + "|Screen Resolution=" + Global.GetScreenResolution() + ""));

            string logContent = stb.ToString();
            stb = null;
            return logContent;
        }

        private static string LogFileFooter()
        {
            return "";
        }
        public static void PrepareAndUploadLogs()
        {
            var AppOutputLogContent = PrepareAppOutputLogs();
            var resultAppOutput = UploadAppOutputLogs(AppOutputLogContent);
            // Ignores case; any other reply, including the connection error text from
            // UploadAppOutputLogs, keeps the temp file for the next attempt.
            if (resultAppOutput.ToLower() == "success")
            {
                Global.WriteLine("MakeConnection|Uploaded AppOutput Log ");
                ClearAppOutputLogs();
            }
            else
                Global.WriteLine("MakeConnection|AppOutput " + resultAppOutput + "");

            AppOutputLogContent = null;
        }

        private static StringBuilder PrepareAppOutputLogs()
        {
            StringBuilder stb = new StringBuilder();
            stb.AppendLine(LogFileHeader());
            // Must run before the temp file is read: it appends AppOutput.log to
            // AppOutput_temp.log and empties AppOutput.log, so the body holds both unsent older
            // lines and new ones.
            AppendOldAppOutputLogs();
            var strLogTemp = File.Exists(Global.LogPath + "AppOutput_temp.log") ? File.ReadAllText(Global.LogPath + "AppOutput_temp.log") : "";
            if (strLogTemp != "")
            {
                // Trailing line breaks are trimmed so AppendLine leaves exactly one between lines.
                strLogTemp = strLogTemp.TrimEnd(Environment.NewLine.ToCharArray());
                stb.AppendLine(strLogTemp);
            }

            return stb;
        }

        private static string UploadAppOutputLogs(StringBuilder LogContent)
        {
            string strResult = "";
            byte[] encodedLogContent = Encoding.ASCII.GetBytes(LogContent.ToString());
            byte[] responsebytes = null;
            ServicePointManager.Expect100Continue = false;
            var client = new WebClient();
            
            if (Global.SysParam["ProxyIP"] != null && Global.SysParam["ProxyIP"] != "")
            {
                // Falls back to 3128 when ProxyPort is empty or "0"; a non-numeric value throws
                // from int.Parse outside the try and reaches the caller.
                int intProxyPort = 3128;
                if (!string.IsNullOrEmpty(Global.SysParam["ProxyPort"]) && Global.SysParam["ProxyPort"] != "0")
                    intProxyPort = int.Parse(Global.SysParam["ProxyPort"]);
                WebProxy wp = new WebProxy(Global.SysParam["ProxyIP"], intProxyPort);
                if (Global.SysParam["ProxyUserName"] != null && Global.SysParam["ProxyUserName"] != "" && Global.SysParam["ProxyPassword"] != null && Global.SysParam["ProxyPassword"] != "")
                {
                    wp.Credentials = new NetworkCredential(Global.SysParam["ProxyUserName"], Global.SysParam["ProxyPassword"]);
                }
                client.Proxy = wp;
            }
            client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            // Slashes are trimmed from both ends of ServerURL so the appended path never doubles
            // them.
            string url = Global.SysParam["ServerURL"].Trim(new char[] { '/' }) + "/postcrpl_logs/post_appoutput_log.aspx?type=enc";

            try
            {
                responsebytes = client.UploadData(url, "POST", encodedLogContent);

                client = null;
            }
            catch (Exception conex)
            {
                strResult = "Error: Upload AppOutput Log file Connection - " + conex.Message;
            }

            if (responsebytes != null)
                strResult = Encoding.ASCII.GetString(responsebytes);

            encodedLogContent = null;
            responsebytes = null;
            return strResult;
        }

        /// <summary>
        /// AppOutput.log now holds only lines written since AppendOldAppOutputLogs emptied it, so
        /// copying it over the temp file drops the sent lines but keeps those for the next upload.
        /// </summary>
        private static void ClearAppOutputLogs()
        {
            try
            {
                String LogFilePath = Global.LogPath + "AppOutput.log";

                FileInfo FInfo = new FileInfo(LogFilePath);
                if (FInfo.Exists)
                    FInfo.CopyTo(Global.LogPath + "AppOutput_temp.log", true);
                FInfo = null;
                Global.WriteFile(LogFilePath, "");
            }
            catch { }
        }

        private static void AppendOldAppOutputLogs()
        {
            string logFilePath = Global.LogPath + "AppOutput.log";
            try
            {
                if (File.Exists(logFilePath))
                {
                    Global.AppendFile(Global.LogPath + "AppOutput_temp.log", File.ReadAllText(logFilePath));
                }
                Global.WriteFile(logFilePath, "");
            }
            catch { }
        }

        public static void WriteAppOutputLogs(string Line)
        {
            try
            {
                String LogFilePath = Global.LogPath + "AppOutput.log";

                // FileShare.None locks the file per write, so a concurrent write fails and the
                // catch drops that line silently.
                using (FileStream LogStream = new FileStream(LogFilePath, FileMode.Append, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough))
                {
                    using (StreamWriter LogStreamWriter = new StreamWriter(LogStream))
                    {
                        // The timestamp is encrypted with the text, so each stored line is one
                        // Base64 string.
                        Line = AppCryptography.EncryptInString(SystemLogs.UniqueKeyForLogFiles, Global.GetDateTime() + "|" + Line);
                        LogStreamWriter.WriteLine(Line);
                        LogStreamWriter.Close();
                    }
                    LogStream.Close();
                }
            }
            catch { }
        }
    }
}
