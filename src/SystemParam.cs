/*
 * Loads, saves and schedules from a per-device parameter file and a per-device XML data file, both
 * kept under Global.DownloadPath and named by Global.SerialNumber. ParseParamFile reads lines of
 * the form stamp|name=value into Global.SysParam and stores each stamp with an updated flag in
 * Global.SysParamInfo. SaveParamFile writes changed in-memory values back with fresh stamps
 * through AppCryptography.EncryptFileData. ParseSystemData copies the data file's Data elements
 * into Global.SysData, and SaveSystemData writes one element to both. InstallParamFile runs the
 * install step, then SetConnectionTime, which reads and clears updated flags and recomputes the
 * standard and advertisement connection times held in Global, and then SetBufferLimit, which
 * derives Global.BufferLimitInSeconds.
 */
using System;
using System.Xml;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;

namespace SolvoRix
{
    /// <summary>
    /// Every member is static, and state is shared only through Global. The ".param" and ".dat"
    /// paths are rebuilt the same way in several methods, so a change to the naming has to be made
    /// in each of them.
    /// </summary>
    class SystemParam
    {
        /// <summary>
        /// Merges the device's parameter file into Global.SysParam. For each name it also records
        /// "stamp|flag" in Global.SysParamInfo, where the flag is 1 only if this file's stamp is
        /// newer than the one stored before.
        /// </summary>
        public static void ParseParamFile()
        {
            string ParamFilePath = GetParamFilePath();
            // With no parameter file, neither SysParam nor the log-file flag is touched.
            if (ParamFilePath == "")  return;

            string[] ParamContents = Global.ReadAllLines(ParamFilePath);
            for (int x = 0; x < ParamContents.Length; x++)
            {
                string ParamContent = ParamContents[x];
                // Lines starting with "#" and empty lines are skipped. Lines that lack either "|"
                // or "=" are ignored by the next test.
                if (!ParamContent.StartsWith("#") && ParamContent != "" && ParamContent != null)
                {
                    if(ParamContent.IndexOf("|")>-1 && ParamContent.IndexOf("=")>-1)
                    {
                        // The stamp is the text before the first "|". MakeDateString turns its
                        // first ':' into a space, giving the form that is stored in SysParamInfo
                        // and later compared by IsUpdatedParam.
                        string TimeStamp = ParamContent.Substring(0, ParamContent.IndexOf("|"));
                        TimeStamp = MakeDateString(TimeStamp);

                        ParamContent = ParamContent.Remove(0, ParamContent.IndexOf("|") + 1);
                        ParamContent = ParamContent.Trim();
                        // The name is the text between the first "|" and the first "=" after it.
                        // The value is everything after that "=", so a value may itself contain
                        // "=": "S|Mode = a=b" gives name "Mode" and value "a=b".
                        string ParamName = ParamContent.Substring(0, ParamContent.IndexOf("=")).Trim();

                        ParamContent = ParamContent.Remove(0, ParamContent.IndexOf("=") + 1);
                        string ParamValue = ParamContent.Trim();

                        string OldParamValue = "";
                        // For a name seen for the first time, the old value is set equal to the
                        // new one, so the FailoverPlaylist check further down cannot fire on first
                        // load.
                        if (Global.SysParam[ParamName] == null)
                        {
                            OldParamValue = ParamValue;
                            Global.SysParam.Add(ParamName, ParamValue);
                        }
                        else
                        {
                            OldParamValue = Global.SysParam[ParamName];
                            Global.SysParam.Set(ParamName, ParamValue);
                        }

                        int UpdatedFlag = 0;
                        // A flag can only become 1 when an earlier stamp is already stored for the
                        // name. A new name, or one whose stamp is not strictly later, is stored
                        // with flag 0.
                        if (Global.SysParamInfo[ParamName] != null)
                        {
                            string TempOldTimeStamp = Global.SysParamInfo[ParamName];
                            TempOldTimeStamp = TempOldTimeStamp.Substring(0, TempOldTimeStamp.IndexOf("|"));
                            UpdatedFlag = IsUpdatedParam(TempOldTimeStamp, TimeStamp);
                            if (UpdatedFlag == 1)
                            {
                                // Only FailoverPlaylist gets extra handling. When its stamp is
                                // newer and its value changed, the previous value is kept in the
                                // data file under OldFailOverFile and the change is logged.
                                if (ParamName == "FailoverPlaylist" && OldParamValue != ParamValue)
                                {
                                    // Save 이전 FailOver File
                                    SaveSystemData("OldFailOverFile", OldParamValue);
                                    Global.WriteLine("SystemParam|Updated Param: " + ParamName + " (Old Value=" + OldParamValue + ", New Value=" + ParamValue + ")");
                                }                               
                            }
                        }
                        // The stored entry is "<stamp with space>|<flag>". SetConnectionTime reads
                        // this flag through InstallUpdates.GetParamUpdateStatus.
                        if (Global.SysParamInfo[ParamName] == null) Global.SysParamInfo.Add(ParamName, TimeStamp + "|" + UpdatedFlag.ToString());
                        else Global.SysParamInfo.Set(ParamName, TimeStamp + "|" + UpdatedFlag.ToString());
                    }
                }
            }

            // After all lines are merged, IsWriteLogFile is taken from the LogFileType value now
            // in SysParam.
            SetWriteLogFileFlag(false);
        }

        public static int GetCrossFadeValue()
        {
            int CrossFade = 0;
            // int.TryParse writes 0 on failure, so a missing or non-numeric CrossFade gives 0.
            if (Global.SysParam["CrossFade"] != null) int.TryParse(Global.SysParam["CrossFade"], out CrossFade);

            return CrossFade;
        }

        /// <summary>
        /// Reads the PlayerSerialNumber entry straight from the given file instead of from
        /// SysParam, so it works before ParseParamFile has run.
        /// </summary>
        public static string GetMACAddress(string ParamFile)
        {
            return GetParamValue(ParamFile, "PlayerSerialNumber");
        }
        public static string GetStartInStartupValue(string ParamFile)
        {
            return GetParamValue(ParamFile, "StartInStartup");
        }
        /// <summary>
        /// Returns the value of the first non-comment line that has both "|" and "=" and contains
        /// ParamName anywhere in the line, or "" when no line matches.
        /// </summary>
        private static string GetParamValue(string ParamFile, string ParamName)
        {
            string[] ParamContents = Global.ReadAllLines(ParamFile);
            for (int x = 0; x < ParamContents.Length; x++)
            {
                string ParamContent = ParamContents[x];
                if (!ParamContent.StartsWith("#") && ParamContent != "" && ParamContent != null)
                {
                    // The name test is a substring test over the whole line, not an exact match on
                    // the name part.
                    if (ParamContent.IndexOf("|")>-1 && ParamContent.IndexOf("=")>-1 && ParamContent.IndexOf(ParamName)>-1)
                    {
                        ParamContent = ParamContent.Remove(0, ParamContent.IndexOf("|") + 1);
                        ParamContent = ParamContent.Trim();

                        ParamContent = ParamContent.Remove(0, ParamContent.IndexOf("=") + 1);
                        // The value is everything after the first "=" that follows the first "|",
                        // trimmed.
                        return ParamContent.Trim();
                    }
                }
            }
            return "";
        }

        private static string GetParamFilePath()
        {
            // GetParamFilePath returns "" when the file is absent; ParseParamFile and
            // SaveParamFile test for "" to skip their work.
            string ParamFilePath = Global.DownloadPath + Global.SerialNumber + ".param";
            if (!File.Exists(ParamFilePath)) ParamFilePath = "";
            return ParamFilePath;
        }

        /// <summary>
        /// Writes in-memory parameter values back into the file. Every line whose value differs
        /// from Global.SysParam gets a fresh stamp and is flagged as updated in SysParamInfo.
        /// </summary>
        public static void SaveParamFile()
        {
            string ParamFilePath = GetParamFilePath();
            if (ParamFilePath == "") return;
            
            string[] ParamContents = Global.ReadAllLines(ParamFilePath);
            if (ParamContents.Length > 0)
            {
                for (int x = 0; x < ParamContents.Length; x++)
                {
                    // A trimmed copy is parsed, and the original line is kept unless its value
                    // changed.
                    string ParamContent = ParamContents[x].Trim();
                    if (!ParamContent.StartsWith("#") && ParamContent != "" && ParamContent != null)
                    {
                        if(ParamContent.IndexOf("|")>-1 && ParamContent.IndexOf("=")>-1)
                        {
                            ParamContent = ParamContent.Remove(0, ParamContent.IndexOf("|") + 1);
                            ParamContent = ParamContent.Trim();
                            string ParamName = ParamContent.Substring(0, ParamContent.IndexOf("=")).Trim();

                            ParamContent = ParamContent.Remove(0, ParamContent.IndexOf("=") + 1);

                            string ParamValue = ParamContent.Trim();                            
                            // If the name is missing from SysParam, the indexer gives null, which
                            // differs from any parsed value. The line is then rewritten with an
                            // empty value, because concatenating null gives "".
                            if (ParamValue != Global.SysParam[ParamName])
                            {
                                ParamValue = Global.SysParam[ParamName];

                                string TimeStamp = Global.GetDateTime();
                                // The file keeps the raw stamp from Global.GetDateTime, while
                                // SysParamInfo gets the MakeDateString form from the next line.
                                ParamContents[x] = TimeStamp + "|" + ParamName + "=" + ParamValue;
                                TimeStamp = MakeDateString(TimeStamp);

                                // Flag 1 marks the change, so that a later SetConnectionTime logs
                                // it and reschedules.
                                if (Global.SysParamInfo[ParamName] == null) Global.SysParamInfo.Add(ParamName, TimeStamp + "|1");
                                else Global.SysParamInfo.Set(ParamName, TimeStamp + "|1");
                            }
                        }
                    }
                }

                // The whole file is re-encrypted and rewritten with "\n" line breaks whenever it
                // has any lines, even when no line changed.
                AppCryptography.EncryptFileData(string.Join("\n", ParamContents), ParamFilePath);
            }
        }

        /// <summary>
        /// Sets PlayerSerialNumber to SerialNumber in the given file with a fresh stamp and
        /// rewrites the file. Other lines are left as they are.
        /// </summary>
        public static void UpdateSerialNumberInParam(string ParamFilePath, string SerialNumber)
        {
            if (!File.Exists(ParamFilePath))  return;

            char[] delemiters = new char[] { '|', '=' };
            string[] ParamContents = Global.ReadAllLines(ParamFilePath);
            for (int x = 0; x < ParamContents.Length; x++)
            {
                string ParamContent = ParamContents[x];
                if (!ParamContent.StartsWith("#") && ParamContent != "" && ParamContent != null)
                {
                    if (ParamContent.IndexOf("|") > -1 && ParamContent.IndexOf("=") > -1)
                    {
                        // Splitting on both separators puts the name at index 1 when the stamp
                        // contains neither: "S|PlayerSerialNumber=X" gives {"S",
                        // "PlayerSerialNumber", "X"}.
                        string[] Tokens = ParamContent.Split(delemiters);
                        string TimeStamp = Global.GetDateTime();
                        if (Tokens[1] == "PlayerSerialNumber")
                        {
                            ParamContents[x] = TimeStamp + "|" + Tokens[1] + "=" + SerialNumber;
                        }
                    }
                }
            }
            // The file is rewritten even when it has no PlayerSerialNumber line.
            AppCryptography.EncryptFileData(string.Join("\n", ParamContents), ParamFilePath);            
        }

        /// <summary>
        /// IsAppStart only decides whether the start message goes to the OS routine log.
        /// </summary>
        public static void InstallParamFile(bool IsAppStart)
        {
            Global.WriteLine("InstallUpdates|System parameters");

            if (IsAppStart)
            {
                // Save SolvoRix Started message
                SystemLogs.WriteOSRoutine_LogFile("SUCCESS:SolvoRix Started");
            }
            // SetConnectionTime and SetBufferLimit read SysParam and SysParamInfo, so they run
            // after this install step.
            InstallUpdates.ParamFile();

            SetConnectionTime();
            SetBufferLimit();
        }

        /// <summary>
        /// Copies every child element of the first Data element in the ".data" file into
        /// Global.SysData, element name to inner text. If the file is missing, it is first created
        /// with defaults.
        /// </summary>
        public static void ParseSystemData()
        {
            string SystemDataFilePath = Global.DownloadPath + Global.SerialNumber + ".dat";
            if (!File.Exists(SystemDataFilePath)) CreateDataFile();

            string DataFileContent = Global.ReadAllText(SystemDataFilePath);
            if(DataFileContent!="")
            {
                try
                {
                    XmlDocument objXmlDoc = new XmlDocument();
                    objXmlDoc.LoadXml(DataFileContent);
                    // "//Data" selects the first Data element anywhere in the document. For two
                    // children with the same name, the later one wins through Set.
                    XmlNode objXmlNode = objXmlDoc.SelectSingleNode("//Data");
                    if (objXmlNode != null)
                    {
                        for (int x=0; x<objXmlNode.ChildNodes.Count; x++)
                        {
                            XmlNode objXmlNode2 = objXmlNode.ChildNodes[x];
                            if (Global.SysData[objXmlNode2.Name] == null) Global.SysData.Add(objXmlNode2.Name, objXmlNode2.InnerText);
                            else Global.SysData.Set(objXmlNode2.Name, objXmlNode2.InnerText);
                        }
                    }
                    objXmlDoc = null;
                }
                catch (Exception e)
                {
                    // A parse failure is only logged, and SysData keeps whatever it held before.
                    Global.WriteLine("ParseSystemData|Error: " + e.Message);                    
                }
            }
        }
        /// <summary>
        /// Writes one element of the data file and mirrors it into Global.SysData. The element is
        /// created when missing, but only if both name and value are non-empty.
        /// </summary>
        public static void SaveSystemData(string DataName, string Value)
        {
            string SystemDataFilePath = Global.DownloadPath + Global.SerialNumber + ".dat";
            if (!File.Exists(SystemDataFilePath)) CreateDataFile();

            string DataFileContent = Global.ReadAllText(SystemDataFilePath);
            if (DataFileContent != "")
            {
                try
                {
                    XmlDocument objXmlDoc = new XmlDocument();
                    try
                    {
                        objXmlDoc.LoadXml(DataFileContent);
                    }
                    catch (Exception Ex0)
                    {
                        // Only the "root element is missing" message deletes the file. The next
                        // call then recreates it from defaults through CreateDataFile. Any other
                        // parse error leaves the file in place.
                        if (Ex0.Message.ToLower().IndexOf("root element is missing") > -1)
                        {
                            Global.DeleteFileByCheckingExist(SystemDataFilePath);
                        }
                        Global.WriteLine("SaveSystemData|Error: " + Ex0.Message + " - " + SystemDataFilePath);
                        objXmlDoc = null;
                    }

                    if (objXmlDoc != null)
                    {
                        // Upadte Data File
                        XmlNode objXmlNode = objXmlDoc.SelectSingleNode("//Data/" + DataName);
                        // An existing element is updated even to "", while a missing element is
                        // added only for a non-empty name and value.
                        if (objXmlNode != null) objXmlNode.InnerText = Value;
                        else if (DataName != "" && Value != "")
                        {
                            XmlNode objXmlNode2 = objXmlDoc.SelectSingleNode("//Data");
                            XmlNode objXmlNode3 = objXmlDoc.CreateElement(DataName);
                            objXmlNode3.InnerText = Value;
                            objXmlNode2.AppendChild(objXmlNode3);
                            objXmlNode3 = null;
                        }
                        // The full document is re-encrypted and rewritten after every update.
                        AppCryptography.EncryptFileData(objXmlDoc.InnerXml, SystemDataFilePath);
                    }
                    objXmlDoc = null;
                }
                catch (Exception e)
                {
                    Global.WriteLine("SaveSystemData|Error: " + e.Message);
                }
            }
            else
            {
                // Blank content is deleted and replaced by the default file, then the value is
                // written into the new file.
                Global.WriteLine("SaveSystemData|Data File Exist but content is blank so delete and recreate");
                Global.DeleteFileByCheckingExist(SystemDataFilePath);
                CreateDataFile();
                // The recursive call sees non-empty content and takes the update branch, so it
                // recurses at most once. If the recreated file reads as empty, the value reaches
                // only SysData.
                if (Global.ReadAllText(SystemDataFilePath) != "") SaveSystemData(DataName, Value);
            }

            // SysData is updated on every path, including parse failures, so memory can hold a
            // value that the file does not.
            if (Global.SysData[DataName] == null) Global.SysData.Add(DataName, Value);
            else Global.SysData.Set(DataName, Value);
        }
        /// <summary>
        /// Writes the default data document with three empty elements, replacing any existing file
        /// at that path.
        /// </summary>
        private static void CreateDataFile()
        {
            string SystemDataFilePath = Global.DownloadPath + Global.SerialNumber + ".dat";

            StringBuilder EmptyData = new StringBuilder();
            EmptyData.AppendLine("<Data>");
            EmptyData.AppendLine("<LastConnectionAttempt></LastConnectionAttempt>");
            EmptyData.AppendLine("<LastSuccessUpdate></LastSuccessUpdate>");
            EmptyData.AppendLine("<OldFailOverFile></OldFailOverFile>");            
            EmptyData.AppendLine("</Data>");

            AppCryptography.EncryptFileData(EmptyData.ToString(), SystemDataFilePath);
            EmptyData = null;
        }

        /// <summary>
        /// Returns "" when SysData is null, or when the name is missing or empty.
        /// </summary>
        public static string GetSystemDataValue(string ParamName)
        {
            string Value = "";
            if (Global.SysData != null)
            {
                if (Global.SysData[ParamName] != null)
                {
                    if (Global.SysData[ParamName] != "")
                    {
                        Value = Global.SysData[ParamName];
                    }
                }
            }
            return Value;
        }

        /// <summary>
        /// For each watched parameter flagged 1 in SysParamInfo, logs the new value and resets the
        /// flag to 0, so one change is handled once. Changes that affect timing recompute the
        /// schedules.
        /// </summary>
        static void SetConnectionTime()
        {
            // Adv Update
            if (Global.SysParamInfo["ApplyAdvUpdateControl"] != null)
            {
                // 플레이어의 통신 정책을 변경 하면 최초 실행 때에만 Advertisement Policy 변경에 대해서 저장 한다.
                bool IsAdvPolicyUpdate = false;
                // The advertisement group is checked only when SysParamInfo has an
                // ApplyAdvUpdateControl entry.
                if (InstallUpdates.GetParamUpdateStatus("ApplyAdvUpdateControl") == 1)
                {
                    Global.WriteLine("InstallUpdates|ApplyAdvUpdateControl updated. New Value = " + Global.SysParam["ApplyAdvUpdateControl"]);
                    IsAdvPolicyUpdate = true;
                    InstallUpdates.SaveUpdatedFlagValue("ApplyAdvUpdateControl", 0);
                }
                if (InstallUpdates.GetParamUpdateStatus("AdvSyncTime") == 1)
                {
                    Global.WriteLine("InstallUpdates|AdvSyncTime updated. New Value = " + Global.SysParam["AdvSyncTime"]);
                    IsAdvPolicyUpdate = true;
                    InstallUpdates.SaveUpdatedFlagValue("AdvSyncTime", 0);
                }
                if (InstallUpdates.GetParamUpdateStatus("AdvSyncInterval") == 1)
                {
                    Global.WriteLine("InstallUpdates|AdvSyncInterval updated. New Value = " + Global.SysParam["AdvSyncInterval"]);
                    IsAdvPolicyUpdate = true;
                    InstallUpdates.SaveUpdatedFlagValue("AdvSyncInterval", 0);
                }
                if (InstallUpdates.GetParamUpdateStatus("AdvMaxDownloadTime") == 1)
                {
                    Global.WriteLine("InstallUpdates|AdvMaxDownloadTime updated. New Value = " + Global.SysParam["AdvMaxDownloadTime"]);
                    IsAdvPolicyUpdate = true;
                    InstallUpdates.SaveUpdatedFlagValue("AdvMaxDownloadTime", 0);
                }
                if (IsAdvPolicyUpdate)
                {
                    // Adv Connection 시간 계산에 적용 되는 값들이 하나라도 변경 되었으면 새롭게 Auto, Interval 시간 설정한다. 
                    string ThreadName = "";
                    // ThreadName is an output of ValidateAdvTime that this caller discards; only
                    // the Global times it sets matter here.
                    ValidateAdvTime(ref ThreadName);
                }
                // Streaming sizes and restriction flags are only logged and cleared here.
                // SetBufferLimit reads the streaming sizes after this method returns.
                if (InstallUpdates.GetParamUpdateStatus("AdvStreamingSize") == 1)
                {
                    Global.WriteLine("InstallUpdates|AdvStreamingSize updated. New Value = " + Global.SysParam["AdvStreamingSize"]);
                    InstallUpdates.SaveUpdatedFlagValue("AdvStreamingSize", 0);
                }
                if (InstallUpdates.GetParamUpdateStatus("RestrictAllTraffic") == 1)
                {
                    Global.WriteLine("InstallUpdates|RestrictAllTraffic updated. New Value = " + Global.SysParam["RestrictAllTraffic"]);
                    InstallUpdates.SaveUpdatedFlagValue("RestrictAllTraffic", 0);
                }
                if (InstallUpdates.GetParamUpdateStatus("RestrictAppUpdate") == 1)
                {
                    Global.WriteLine("InstallUpdates|RestrictAppUpdate updated. New Value = " + Global.SysParam["RestrictAppUpdate"]);
                    InstallUpdates.SaveUpdatedFlagValue("RestrictAppUpdate", 0);
                }
            }

            // Std Update
            bool IsStdPolicyUpdate = false;
            // Unlike the advertisement group, each standard parameter is checked only when its own
            // SysParamInfo entry exists.
            if (Global.SysParamInfo["UpdateTime"] != null)
            {
                if (InstallUpdates.GetParamUpdateStatus("UpdateTime") == 1)
                {
                    Global.WriteLine("InstallUpdates|UpdateTime updated. New Value = " + Global.SysParam["UpdateTime"]);
                    IsStdPolicyUpdate = true;
                    InstallUpdates.SaveUpdatedFlagValue("UpdateTime", 0);
                }
            }
            if (Global.SysParamInfo["ConnectionInterval"] != null)
            {
                if (InstallUpdates.GetParamUpdateStatus("ConnectionInterval") == 1)
                {
                    Global.WriteLine("InstallUpdates|ConnectionInterval updated. New Value = " + Global.SysParam["ConnectionInterval"]);
                    IsStdPolicyUpdate = true;
                    InstallUpdates.SaveUpdatedFlagValue("ConnectionInterval", 0);
                }
            }
            if (Global.SysParamInfo["DownloadTimelimit"] != null)
            {
                if (InstallUpdates.GetParamUpdateStatus("DownloadTimelimit") == 1)
                {
                    Global.WriteLine("InstallUpdates|DownloadTimelimit updated. New Value = " + Global.SysParam["DownloadTimelimit"]);
                    IsStdPolicyUpdate = true;
                    InstallUpdates.SaveUpdatedFlagValue("DownloadTimelimit", 0);
                }
            }
            if (IsStdPolicyUpdate) // 상기에서 정책 변경이 있으면 true 다
            {
                // Std Connection 시간 계산에 적용 되는 값들이 하나라도 변경 되었으면 새롭게 Auto, Interval 시간 설정한다. 
                ValidateStandardTime();                        
            }
            // StreamingSize is checked whether or not it has a SysParamInfo entry.
            if(InstallUpdates.GetParamUpdateStatus("StreamingSize")==1)
            {
                Global.WriteLine("InstallUpdates|StreamingSize updated. New Value = " + Global.SysParam["StreamingSize"]);
                InstallUpdates.SaveUpdatedFlagValue("StreamingSize", 0);
            }
        }

        /// <summary>
        /// Places the advertisement daily and interval start times relative to now. ThreadName is
        /// set to "AdvUpdatetime" when now falls at the sync time or inside a download window.
        /// </summary>
        public static void ValidateAdvTime(ref string ThreadName)
        {
            // Cheking Current Time is in Adv Time Frame or not
            if (Global.SysParam["ApplyAdvUpdateControl"] == "1")  // Adv Update가 Control 되고 있어야만 Validating 작업을 하겠다
            {
                // UpdateTime is today's date at AdvSyncTime, for example 08:00 today.
                DateTime UpdateTime = Global.DateTimeParse(Global.GetDate() + " " + Global.SysParam["AdvSyncTime"], "MM-dd-yyyy HH:mm");

                TimeSpan ObjDateDiff = Global.GetDateTimeInDate() - UpdateTime;
                // An exact zero difference means now is the sync instant itself, so both starts
                // are set to it.
                if (ObjDateDiff.TotalSeconds == 0)
                {
                    // Start In Adv Time - Allowed Adv Connection
                    ThreadName = "AdvUpdatetime";                    
                    Global.AdvAutoConnectionStartTime = UpdateTime;
                    Global.AdvIntervalConnectionStartTime = UpdateTime;
                    Global.WriteLine("AdvConnectionTime|Change Thread Name to AdvConnectionTime.");
                }
                else if (ObjDateDiff.TotalSeconds > 0)
                {
                    decimal Interval = 24;
                    // A non-numeric AdvSyncInterval makes decimal.Parse throw.
                    if (Global.SysParam["AdvSyncInterval"] != null) Interval = decimal.Parse(Global.SysParam["AdvSyncInterval"]);
                    // The interval is given in hours and may be fractional. For example, 1.5
                    // becomes 90 minutes. Any fraction of a minute is truncated by the int cast;
                    // an interval under a minute means 24 hours.
                    int IntervalInMin = (int)(Interval * 60);
                    if (IntervalInMin <= 0) IntervalInMin = 24 * 60;

                    // AdvMaxDownloadTime holds a number followed by a space and a suffix. Only the
                    // text before the last space is parsed, as minutes, so "60 x" gives 60.
                    string AdvDownPeriod = Global.SysParam["AdvMaxDownloadTime"];
                    AdvDownPeriod = AdvDownPeriod.Substring(0, AdvDownPeriod.LastIndexOf(" "));
                    int nAdvDownPeriod = int.Parse(AdvDownPeriod);     // In Min
                    // A window equal to the interval is cut by one minute, so one window ends
                    // before the next slot starts. For example, 360 with a 6-hour interval becomes
                    // 359.
                    if (nAdvDownPeriod == IntervalInMin) nAdvDownPeriod -= 1; // Subtract 1 Min

                    // The loop steps UpdateTime forward one interval at a time. It stops when now
                    // falls inside [UpdateTime, UpdateTime + window), or when UpdateTime has
                    // passed now.
                    while (true)
                    {
                        // Worked example with AdvSyncTime 08:00, a 6-hour interval, a 60-minute
                        // window and now at 15:30. The 08:00 slot ends at 09:00, so it moves to
                        // 14:00. That slot ends at 15:00, so it moves to 20:00. Now is before
                        // 20:00, so the loop ends with the interval start at 20:00.
                        TimeSpan ObjDateDiff2 = Global.GetDateTimeInDate() - UpdateTime;
                        if (ObjDateDiff2.TotalSeconds <= 0) break;

                        int CurrentTotSec = (int)Math.Round(ObjDateDiff2.TotalSeconds);                    
                        DateTime ConnectionEndTime = UpdateTime.AddMinutes(nAdvDownPeriod);
                        TimeSpan ObjDateDiff3 = Global.GetDateTimeInDate() - ConnectionEndTime;
                        int SubTotSec = (int)Math.Round(ObjDateDiff3.TotalSeconds);
                        
                        // At 14:30 instead, the second slot matches. The interval start becomes
                        // 20:00, the end becomes 15:00, and both connection flags are set.
                        if (CurrentTotSec >= 0 && SubTotSec < 0)
                        {
                            // Start In Adv Time - Allowed Adv Connection
                            ThreadName = "AdvUpdatetime";
                            Global.WriteLine("AdvConnectionTime|Time is in Download Frame. Change Thread Name to AdvConnectionTime.");
                            
                            Global.AdvIntervalConnectionStartTime = UpdateTime.AddMinutes(IntervalInMin);
                            Global.AdvAutoConnectionEndTime = ConnectionEndTime;
                            Global.IsAdvConnectionStart = true;
                            Global.IsAlreadySetAdvEndTime = true;
                            Global.WriteLine("AdvConnectionTime|Time Changed AdvIntervalConnectionStartTime = " + Global.AdvIntervalConnectionStartTime.ToString("MM-dd-yyyy:HH:mm:ss") + ", Adv End Time: " + Global.AdvAutoConnectionEndTime.ToString("MM-dd-yyyy:HH:mm:ss"));
                            
                            break;
                        }
                        else
                        {                            
                            UpdateTime = UpdateTime.AddMinutes(IntervalInMin);
                            Global.AdvIntervalConnectionStartTime = UpdateTime;
                        }
                    }
                    // Once today's sync time has passed, the daily start is tomorrow at
                    // AdvSyncTime, whichever way the loop ended.
                    Global.AdvAutoConnectionStartTime = Global.DateTimeParse(Global.AddInDate(1) + " " + Global.SysParam["AdvSyncTime"], "MM-dd-yyyy HH:mm");
                }
                else
                {                    
                    // Now is before today's sync time, so that time is the next daily and interval
                    // start.
                    Global.AdvAutoConnectionStartTime = UpdateTime;
                    Global.AdvIntervalConnectionStartTime = UpdateTime;
                }
                Global.WriteLine("AdvConnectionTime|Validate AdvAutoConnectionStartTime = " + Global.AdvAutoConnectionStartTime.ToString("MM-dd-yyyy:HH:mm:ss") + ", AdvIntervalConnectionStartTime = " + Global.AdvIntervalConnectionStartTime.ToString("MM-dd-yyyy:HH:mm:ss"));
            }
            else
            {
                // 이전 날짜로 설정해서 실행되지 않게 한다
                string CurDTime = Global.GetDateTimeInDate().ToString("MM-dd-yyyy HH:mm:00");
                // Both starts are put two days before the current minute, so neither is upcoming
                // while control is off.
                Global.AdvIntervalConnectionStartTime = Global.DateTimeParse(CurDTime).AddDays(-2);
                Global.AdvAutoConnectionStartTime = Global.DateTimeParse(CurDTime).AddDays(-2);
            }
        }

        /// <summary>
        /// Sets the next daily and interval standard start times from UpdateTime and
        /// ConnectionInterval. A missing interval, or one under a minute, means 24 hours.
        /// </summary>
        public static void ValidateStandardTime()
        {
            // Interval
            decimal Interval = 24;
            // A non-numeric ConnectionInterval makes decimal.Parse throw.
            if (Global.SysParam["ConnectionInterval"] != null) Interval = decimal.Parse(Global.SysParam["ConnectionInterval"]);
            int IntervalInMin = (int)(Interval * 60);
            if (IntervalInMin <= 0) IntervalInMin = 24 * 60;

            // UpdateTime is today's date at the UpdateTime parameter.
            DateTime UpdateTime = Global.DateTimeParse(Global.GetDate() + " " + Global.SysParam["UpdateTime"], "MM-dd-yyyy HH:mm");
            
            TimeSpan ObjDateDiff = Global.GetDateTimeInDate() - UpdateTime;
            if (ObjDateDiff.TotalSeconds == 0)
            {
                // Start In Std Time - Allowed Std Connection
                Global.AutoConnectionStartTime = UpdateTime;
                Global.IntervalConnectionStartTime = UpdateTime;
                Global.WriteLine("StdConnectionTime|Start Thread Name to Startup.");
            }
            else if (ObjDateDiff.TotalSeconds > 0)
            {
                // The loop has no body. It adds one interval to UpdateTime until UpdateTime is at
                // or after now, which leaves the first interval slot still due.
                for (TimeSpan ObjDateDiff2 = Global.GetDateTimeInDate() - UpdateTime; ObjDateDiff2.TotalSeconds > 0; UpdateTime = UpdateTime.AddMinutes(IntervalInMin), ObjDateDiff2 = Global.GetDateTimeInDate() - UpdateTime);
                // With UpdateTime 02:00, a 4-hour interval and now at 09:10, the loop steps
                // through 02:00, 06:00 and 10:00. The interval start becomes 10:00 and the daily
                // start tomorrow at 02:00.
                Global.AutoConnectionStartTime = Global.DateTimeParse(Global.AddInDate(1) + " " + Global.SysParam["UpdateTime"], "MM-dd-yyyy HH:mm");
                Global.IntervalConnectionStartTime = UpdateTime;
            }
            else
            {
                Global.AutoConnectionStartTime = UpdateTime;
                Global.IntervalConnectionStartTime = UpdateTime;
            }
            // The logged end time is whatever SetStdConnctionEndTime last stored; this method does
            // not change it.
            Global.WriteLine("StdConnectionTime|Startup AutoConnectionStartTime = " + Global.AutoConnectionStartTime.ToString("MM-dd-yyyy:HH:mm:ss") + ", IntervalConnectionStartTime = " + Global.IntervalConnectionStartTime.ToString("MM-dd-yyyy:HH:mm:ss") + ", Connection End Time: " + Global.ConnectionEndTime.ToString("MM-dd-yyyy:HH:mm:ss"));
        }

        /// <summary>
        /// Advances the advertisement daily start to the next AdvSyncTime. The next interval start
        /// is one interval after the previous one, but it is replaced by the daily start when it
        /// would land later on the same day.
        /// </summary>
        public static void SetAdvConnctionStartTime()
        {
            // Nothing changes unless ApplyAdvUpdateControl is "1".
            if (Global.SysParam["AdvSyncTime"] != "" && Global.SysParam["ApplyAdvUpdateControl"] == "1")  
            {
                // Interval
                decimal Interval = 24;
                if (Global.SysParam["AdvSyncInterval"] != null) Interval = decimal.Parse(Global.SysParam["AdvSyncInterval"]);
                string strUpdateTime = Global.SysParam["AdvSyncTime"];

                // Update Start Time
                Global.AdvAutoConnectionStartTime = Global.DateTimeParse(Global.GetDate() + " " + strUpdateTime, "MM-dd-yyyy HH:mm");
                TimeSpan ObjDateDiff = Global.GetDateTimeInDate().Subtract(Global.AdvAutoConnectionStartTime);
                // A sync time already passed today is moved to tomorrow, and ObjDateDiff keeps the
                // sign that the branches below test.
                if (ObjDateDiff.TotalSeconds > 0) Global.AdvAutoConnectionStartTime = Global.DateTimeParse(Global.AddInDate(1) + " " + strUpdateTime, "MM-dd-yyyy HH:mm");

                // Update Next Interval Time
                int IntervalInMin = (int)(Interval * 60);
                // The next slot is counted from the stored interval start, not from now.
                DateTime ObjIntervalUpdateTime = Global.AdvIntervalConnectionStartTime.AddMinutes(IntervalInMin);
                Global.WriteLine("AdvConnectionTime|AdvAutoConnectionStartTime = " +
                                Global.AdvAutoConnectionStartTime.ToString("MM-dd-yyyy:HH:mm:ss") +
                                ", AdvIntervalConnectionStartTime = " +
                                Global.AdvIntervalConnectionStartTime.ToString("MM-dd-yyyy:HH:mm:ss") +
                                ", AdvIntervalConnectionTime = " +
                                ObjIntervalUpdateTime.ToString("MM-dd-yyyy:HH:mm:ss") +
                                ", ObjDateDiff = " + ObjDateDiff.TotalSeconds.ToString());

                // Cond1: the daily start is still ahead today, and the next slot falls on another
                // date, so the daily start is used.
                if (ObjDateDiff.TotalSeconds < 0 && ObjIntervalUpdateTime.Date != Global.AdvAutoConnectionStartTime.Date)
                {
                    Global.WriteLine("AdvConnectionTime|Cond1 = " + ObjDateDiff.TotalSeconds.ToString() + " < 0 and " + ObjIntervalUpdateTime.Date.ToString() + " != " + Global.AdvAutoConnectionStartTime.Date.ToString());
                    Global.AdvIntervalConnectionStartTime = Global.AdvAutoConnectionStartTime;                    
                }
                else if (ObjIntervalUpdateTime.Hour > Global.AdvAutoConnectionStartTime.Hour && ObjIntervalUpdateTime.Date.Day == Global.AdvAutoConnectionStartTime.Date.Day)
                {
                    Global.WriteLine("AdvConnectionTime|Cond2 = " + ObjIntervalUpdateTime.Hour.ToString() + " > " + Global.AdvAutoConnectionStartTime.Hour.ToString() + " and " + ObjIntervalUpdateTime.Date.Day.ToString() + " == " + Global.AdvAutoConnectionStartTime.Date.Day.ToString());
                    Global.AdvIntervalConnectionStartTime = Global.AdvAutoConnectionStartTime;                    
                }
                else if (ObjIntervalUpdateTime.Date.Day == Global.AdvAutoConnectionStartTime.Date.Day && ObjIntervalUpdateTime.Hour == Global.AdvAutoConnectionStartTime.Hour && ObjIntervalUpdateTime.Minute > Global.AdvAutoConnectionStartTime.Minute)
                {
                    Global.WriteLine("AdvConnectionTime|Cond3 = " + ObjIntervalUpdateTime.Date.Day.ToString() + " == " + Global.AdvAutoConnectionStartTime.Date.Day.ToString() + " and " + ObjIntervalUpdateTime.Hour.ToString() + " == " + Global.AdvAutoConnectionStartTime.Hour.ToString() + " and " + ObjIntervalUpdateTime.Minute.ToString() + " > " + Global.AdvAutoConnectionStartTime.Minute.ToString());
                    Global.AdvIntervalConnectionStartTime = Global.AdvAutoConnectionStartTime;                    
                }
                else
                {                    
                    Global.WriteLine("AdvConnectionTime|Cond4");
                    // Cond4: for example, with a daily start at 08:00 tomorrow and a next slot at
                    // 02:00 tomorrow, none of the conditions holds, so 02:00 is kept.
                    Global.AdvIntervalConnectionStartTime = ObjIntervalUpdateTime;
                }
                Global.WriteLine("AdvConnectionTime|AdvConnectionInterval updated. Next AdvInterval ConnectionStartTime = " + Global.AdvIntervalConnectionStartTime.ToString("MM-dd-yyyy:HH:mm:ss"));
            }
        }
        /// <summary>
        /// Sets the advertisement end time to now plus the window from AdvMaxDownloadTime,
        /// shortened by one minute when it equals the interval. For example, 360 with a 6-hour
        /// interval gives now + 359 minutes.
        /// </summary>
        public static void SetAdvConnectionEndTime()
        {
            if (Global.SysParam["AdvSyncTime"] != "" && Global.SysParam["ApplyAdvUpdateControl"] == "1")
            {
                // Adv Update Data Downloading Time Limit In Min.                
                string DownloadTimeLimit = Global.SysParam["AdvMaxDownloadTime"];
                DownloadTimeLimit = DownloadTimeLimit.Substring(0, DownloadTimeLimit.LastIndexOf(" "));
                int nDownloadTimeLimit = int.Parse(DownloadTimeLimit);     // In Min

                // A missing AdvSyncInterval means 24 hours, as in the other methods.
                decimal Interval = 24;
                if (Global.SysParam["AdvSyncInterval"] != null) Interval = decimal.Parse(Global.SysParam["AdvSyncInterval"]);  // In Hour
                int nIntervalMin = (int)(Interval * 60);                                  // In Min


                if (nDownloadTimeLimit == nIntervalMin) nDownloadTimeLimit -= 1; // Subtract 1 Min
                Global.AdvAutoConnectionEndTime = Global.GetDateTimeInDate().AddMinutes(nDownloadTimeLimit);
                Global.WriteLine("AdvConnectionTime|AdvEndTime Updated: " + Global.AdvAutoConnectionEndTime.ToString("MM-dd-yyyy:HH:mm:ss"));
            }
        }
        

        /// <summary>
        /// Standard counterpart of SetAdvConnctionStartTime, using UpdateTime, ConnectionInterval,
        /// AutoConnectionStartTime and IntervalConnectionStartTime, with the same four conditions.
        /// It runs without any control check.
        /// </summary>
        public static void SetStdConnctionStartTime()
        {
            // Std Update
            // Interval
            decimal Interval = 24;
            if (Global.SysParam["ConnectionInterval"] != null) Interval = decimal.Parse(Global.SysParam["ConnectionInterval"]);                        
            // Update Start Time
            string strUpdateTime = Global.SysParam["UpdateTime"];
            Global.AutoConnectionStartTime = Global.DateTimeParse(Global.GetDate() + " " + strUpdateTime, "MM-dd-yyyy HH:mm");
            TimeSpan ObjDateDiff = Global.GetDateTimeInDate().Subtract(Global.AutoConnectionStartTime);
            if (ObjDateDiff.TotalSeconds > 0) Global.AutoConnectionStartTime = Global.DateTimeParse(Global.AddInDate(1) + " " + strUpdateTime, "MM-dd-yyyy HH:mm");
            
            // Update Next Interval Time
            int IntervalInMin = (int)(Interval * 60);
            // The next slot is one interval after the stored IntervalConnectionStartTime.
            DateTime ObjIntervalUpdateTime = Global.IntervalConnectionStartTime.AddMinutes(IntervalInMin);
            Global.WriteLine("StdConnectionTime|AutoConnectionStartTime = " +
                            Global.AutoConnectionStartTime.ToString("MM-dd-yyyy:HH:mm:ss") + 
                            ", IntervalConnectionStartTime = " + 
                            Global.IntervalConnectionStartTime.ToString("MM-dd-yyyy:HH:mm:ss") + 
                            ", IntervalConnectionTime = " + 
                            ObjIntervalUpdateTime.ToString("MM-dd-yyyy:HH:mm:ss") + 
                            ", ObjDateDiff = " + ObjDateDiff.TotalSeconds.ToString());

            if (ObjDateDiff.TotalSeconds < 0 && ObjIntervalUpdateTime.Date != Global.AutoConnectionStartTime.Date)
            {
                Global.WriteLine("StdConnectionTime|Cond1 = " + ObjDateDiff.TotalSeconds.ToString() + " < 0 and " + ObjIntervalUpdateTime.Date.ToString() + " != " + Global.AutoConnectionStartTime.Date.ToString());                
                Global.IntervalConnectionStartTime = Global.AutoConnectionStartTime;                   
            }
            else if (ObjIntervalUpdateTime.Hour > Global.AutoConnectionStartTime.Hour && ObjIntervalUpdateTime.Date.Day == Global.AutoConnectionStartTime.Date.Day)
            {
                Global.WriteLine("StdConnectionTime|Cond2 = " + ObjIntervalUpdateTime.Hour.ToString() + " > " + Global.AutoConnectionStartTime.Hour.ToString() + " and " + ObjIntervalUpdateTime.Date.Day.ToString() + " == " + Global.AutoConnectionStartTime.Date.Day.ToString());                
                Global.IntervalConnectionStartTime = Global.AutoConnectionStartTime;                   
            }
            else if (ObjIntervalUpdateTime.Date.Day == Global.AutoConnectionStartTime.Date.Day && ObjIntervalUpdateTime.Hour == Global.AutoConnectionStartTime.Hour && ObjIntervalUpdateTime.Minute > Global.AutoConnectionStartTime.Minute)
            {
                Global.WriteLine("StdConnectionTime|Cond3 = " + ObjIntervalUpdateTime.Date.Day.ToString() + " == " + Global.AutoConnectionStartTime.Date.Day.ToString() + " and " + ObjIntervalUpdateTime.Hour.ToString() + " == " + Global.AutoConnectionStartTime.Hour.ToString() + " and " + ObjIntervalUpdateTime.Minute.ToString() + " > " + Global.AutoConnectionStartTime.Minute.ToString());                
                Global.IntervalConnectionStartTime = Global.AutoConnectionStartTime;                   
            }
            else
            {
                Global.WriteLine("StdConnectionTime|Cond4");
                Global.IntervalConnectionStartTime = ObjIntervalUpdateTime;
            }
            Global.WriteLine("StdConnectionTime|ConnectionInterval updated. Next Connection Start Time = " + Global.IntervalConnectionStartTime.ToString("MM-dd-yyyy:HH:mm:ss"));
        }
        /// <summary>
        /// Sets Global.ConnectionEndTime to now plus the minutes parsed from the DownloadTimeLimit
        /// text before its last space.
        /// </summary>
        public static void SetStdConnctionEndTime()
        {
            // Std Update Downloading Time Limit In Min.            
            string DownloadTimeLimit = Global.SysParam["DownloadTimeLimit"];
            DownloadTimeLimit = DownloadTimeLimit.Substring(0, DownloadTimeLimit.LastIndexOf(" "));
            int nDownloadTimeLimit = int.Parse(DownloadTimeLimit);     // In Min

            // Without ConnectionInterval, the comparison value stays at the literal 24.
            int nIntervalMin = 24;
            if (Global.SysParam["ConnectionInterval"] != null)
            {
                decimal Interval = decimal.Parse(Global.SysParam["ConnectionInterval"]);  // In Hour
                nIntervalMin = (int)(Interval * 60);     // In Min
            }

            // The window is shortened by one minute when it equals the interval.
            if (nDownloadTimeLimit == nIntervalMin) nDownloadTimeLimit -= 1; // Subtract 1 Min
            DateTime current_time = Global.GetDateTimeInDate();
            Global.ConnectionEndTime = current_time.AddMinutes(nDownloadTimeLimit);
            Global.WriteLine("StdConnectionTime|ConnectionEndTime Updated: " + Global.ConnectionEndTime.ToString("MM-dd-yyyy:HH:mm:ss") + " )");
        }

        /// <summary>
        /// Runs the advertisement scheduling first and then the standard scheduling. The
        /// advertisement part does nothing unless control is "1".
        /// </summary>
        public static void SetIntervalConnectionStartTime()
        {            
            SetAdvConnctionStartTime();
            SetStdConnctionStartTime();
        }

        /// <summary>
        /// Cuts the stamp at any "|" and then replaces its first ':' with a space, so "D:10:30:00"
        /// becomes "D 10:30:00". The stamp must contain a ':'.
        /// </summary>
        private static string MakeDateString(string TimeStamp)
        {
            if (TimeStamp.IndexOf("|") >= 0)
            {                
                TimeStamp = TimeStamp.Substring(0, TimeStamp.IndexOf("|"));
            }
            return TimeStamp.Substring(0, TimeStamp.IndexOf(":")) +  " " + TimeStamp.Substring(TimeStamp.IndexOf(":") + 1);
        }

        /// <summary>
        /// Returns 1 only when the new stamp is strictly later than the old one; equal or earlier
        /// stamps give 0. A stored stamp equal to the fixed literal always gives 0.
        /// </summary>
        private static int IsUpdatedParam(string OldTimeStamp, string NewTimeStamp)
        {
            if (OldTimeStamp == "06-01-2010 17:00:14") return 0;
            DateTime OldDateTime = Global.DateTimeParse(OldTimeStamp);
            TimeSpan ObjDateDiff = Global.DateTimeParse(NewTimeStamp).Subtract(OldDateTime);
            if (ObjDateDiff.TotalSeconds > 0){ return 1; }
            return 0;
        }

        /// <summary>
        /// Uses the same path as GetParamFilePath and only tests that the file exists.
        /// </summary>
        public static bool IsParamExist()
        {
            string ParamFile = Global.DownloadPath + Global.SerialNumber + ".param";
            return File.Exists(ParamFile);
        }

        /// <summary>
        /// Sets the buffer limit from the smaller of the streaming size and half of the free
        /// physical memory in MiB, scaled by 87.
        /// </summary>
        private static void SetBufferLimit()
        {
            // int.TryParse writes 0 on failure, which is why the default is assigned again after
            // it.
            int StreamingSize = 100;
            // A missing or non-numeric StreamingSize keeps the default 100.
            if (!int.TryParse(Global.SysParam["StreamingSize"], out StreamingSize)) StreamingSize = 100;

            if (Global.SysParam["ApplyAdvUpdateControl"] == "1")
            {
                // The advertisement streaming size replaces the standard one only when
                // advertisement control is "1" and the value is a number other than "0".
                int AdvStreamingSize;
                if (int.TryParse(Global.SysParam["AdvStreamingSize"], out AdvStreamingSize) && Global.SysParam["AdvStreamingSize"] != "0")
                {
                    StreamingSize = AdvStreamingSize;
                    Global.WriteLine("Buffering|Adv Streaming Size: " + StreamingSize.ToString());
                }
            }

            Microsoft.VisualBasic.Devices.ComputerInfo objInfo = new Microsoft.VisualBasic.Devices.ComputerInfo();
            // Two divisions by 1024 turn bytes into MiB, and the third step halves the result. For
            // example, 3000 MiB free gives 1500.
            ulong nSize = objInfo.AvailablePhysicalMemory / 1024;
            nSize = nSize / 1024;
            nSize = nSize / 2;
            int BufferSize = (int)nSize;

            // find Smaller value and set
            if (BufferSize > StreamingSize) BufferSize = StreamingSize;

            // With a streaming size of 100 and 1500 MiB, the smaller value is 100, so the limit is
            // 8700.
            Global.BufferLimitInSeconds = BufferSize * 87;            
            Global.WriteLine("Buffering|Buffer Limit In Seconds: " + Global.BufferLimitInSeconds.ToString());
            objInfo = null;
        }

        /// <summary>
        /// At app start, only the first ".param" file found in DownloadPath is read, and it can
        /// only switch logging on. Otherwise SysParam decides, and a missing LogFileType leaves the
        /// current flag unchanged.
        /// </summary>
        public static void SetWriteLogFileFlag(bool IsAppStart)
        {
            if (IsAppStart)
            {                
                if (System.IO.Directory.Exists(Global.DownloadPath))
                {                    
                    string[] paramFiles = Directory.GetFiles(Global.DownloadPath, "*.param");
                    if (paramFiles.Length > 0)
                    {
                        // GetParamValue returns "" when the entry is absent, so ToLower always has
                        // a string to work on.
                        string logFileType = GetParamValue(paramFiles[0], "LogFileType").ToLower();
                        if (logFileType == "full") Global.IsWriteLogFile = true;
                    }
                }
            }
            else
            {
                if (Global.SysParam != null)
                {
                    if (Global.SysParam["LogFileType"] != null)
                    {
                        Global.IsWriteLogFile = false;
                        if (Global.SysParam["LogFileType"].ToLower() == "full")
                        {
                            Global.IsWriteLogFile = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup as GetSystemDataValue but over SysParam; a null collection or a missing or
        /// empty value gives "".
        /// </summary>
        public static string GetSystemParamValue(string ParamName)
        {
            string Value = "";
            if (Global.SysParam != null)
            {
                if (Global.SysParam[ParamName] != null)
                {
                    if (Global.SysParam[ParamName] != "")
                    {
                        Value = Global.SysParam[ParamName];
                    }
                }
            }
            return Value;
        }


    }
}
