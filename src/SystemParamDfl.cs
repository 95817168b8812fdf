/*
 * Fills the shared Global.SysParam table with a default string value for each system parameter the
 * player uses. It also gives each parameter a matching Global.SysParamInfo entry, reset to a fixed
 * stamp with flag 0. InitSystemParameters calls SetSysParam once per name, and SetSysParam
 * overwrites any existing entry, so running the initializer again wipes earlier settings back to
 * these defaults. Both tables on Global must already exist before the call.
 */
using System.Windows.Forms;
using System.Media;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace SolvoRix
{
   /// <summary>
   /// Holds no state of its own; everything it writes lands in the two tables on Global.
   /// </summary>
   static class SystemParamDfl
   {
      /// <summary>
      /// Names are written in the order listed, but each call replaces by name, so order only
      /// matters if a name were listed twice, in which case the later value would win.
      /// </summary>
      static public void InitSystemParameters()
      {
         // zone volume
         SetSysParam("MessageVolumeZoneA", "80");
         SetSysParam("MessageVolumeZoneB", "70");
         SetSysParam("MusicVolumeZoneA", "80");
         SetSysParam("MusicVolumeZoneB", "70");

         // network
         SetSysParam("ConnectionType", "network");
         SetSysParam("NetworkType", "DHCP");
         SetSysParam("DialUpNumber1", "");
         SetSysParam("DialUpNumber2", "");
         SetSysParam("DialUpNumber3", "");
         SetSysParam("DialUpNumber4", "");
         SetSysParam("DialUpUserName", "");
         SetSysParam("DialUpPassword", "");
         SetSysParam("ModemBaudRate", "115200");
         SetSysParam("ModemParity", "1");
         SetSysParam("ModemStopBits", "1");
         SetSysParam("PlayerStaticIP", "");
         SetSysParam("PlayerSubNetMask", "");
         SetSysParam("Gateway", "");
         SetSysParam("DNSIP", "");
         SetSysParam("SecondaryDNSIP", "");
         SetSysParam("ProxyIP", "");
         SetSysParam("ProxyPort", "");
         SetSysParam("ProxyUserName", "");
         SetSysParam("ProxyPassword", "");
         // Unlike the other entries, this value is read from ApplicationSettings when the call
         // runs rather than taken from a literal, so it follows whatever base URL the settings
         // report at initialization.
         SetSysParam("ServerURL", ApplicationSettings.GetBaseUrl());
         SetSysParam("ServerIP", "203.0.113.10");
         SetSysParam("DefaultPrimaryDNSIP", "8.8.4.4");
         SetSysParam("DefaultSecondaryDNSIP", "208.67.222.222");
         SetSysParam("ServerUserName", "");
         SetSysParam("ServerPassword", "");
         SetSysParam("ServerPort", "80");

         // CROS
         SetSysParam("PlayerSerialNumber", "");
         SetSysParam("PlayerCROSVersion", "6.1");
         SetSysParam("LogFileType", "normal");  // normal/advanced
         SetSysParam("IncludePlaylistFiles", "1");
         SetSysParam("IncludeSongFiles", "1");
         SetSysParam("IncludeAllFiles", "1");  // default TRUE

         SetSysParam("PlayerMode", "InService");   // InService/OutOfService/Dummy
         SetSysParam("PlayerStatus", "In Service");    // Playing/In Service/Out Of Service/Dummy
         SetSysParam("EventListRestartFlag", "0");
         SetSysParam("PlaylistPointerA", "0");
         SetSysParam("PlaylistPointerB", "0");
         SetSysParam("PlayerSongFileLimit", "90");   // 90%

         SetSysParam("SupportPhoneNumber", "");
         SetSysParam("SubscriberName", "");
         SetSysParam("LocationName", "");
         SetSysParam("SubscriberCopyrightCountries", "");
         SetSysParam("SubscriberNonCopyrightCountries", "");
         // These clock values are fixed literals, not read from the system clock, so anything
         // reading them sees the same time and date after every reset until something else sets
         // them.
         SetSysParam("GMTTime", "10:51:00 AM");
         SetSysParam("GMTDate", "05/05/2009");
         SetSysParam("PlayerTimeZoneAdder", "-4:00");
         SetSysParam("PlayerTimeZone", "");

         SetSysParam("ServerMusicFolder", "/master");
         SetSysParam("ServerPlaylistFolder", "/master");

         // support Visual tree Modification
         SetSysParam("EnableVisual", "0");
         SetSysParam("ServerVisualFolder", "");
         SetSysParam("ServerVisuallistFolder", "/vmaster");
         SetSysParam("PlaylistPointerV", "0");

         SetSysParam("OSPlatForm", "Windows");
         SetSysParam("OSPlatFormVersion", "XP");

         SetSysParam("DownloadType", "Download");  // Download/Streaming
         SetSysParam("AllottedDiskSpace", "25");
         SetSysParam("ShowAlbumArt", "0");  // 0/1-Shouw/2-No Album Art

         SetSysParam("StartInStartup", "1");
         SetSysParam("FailoverPlaylist", "default.m3u");
         SetSysParam("CrossFade", "0");
         SetSysParam("HideMusicPlayer", "0");

         SetSysParam("FadeInDuration", "4");
         SetSysParam("FadeOutDuration", "4");
         SetSysParam("UpdateTime", "00:01");
         SetSysParam("ConnectionInterval", "24");
         // Units are kept inside the string, so code reading these limits has to strip the minutes
         // or Kbps suffix before parsing a number.
         SetSysParam("DownloadTimelimit", "1439 minutes");
         SetSysParam("DownloadRateLimit", "100 Kbps");
         SetSysParam("DownloadPriority", "Alternate");
         SetSysParam("StreamingSize", "100");

         SetSysParam("ApplyAdvUpdateControl", "0");
         SetSysParam("AdvSyncTime", "01:15");
         SetSysParam("AdvSyncInterval", "24");
         SetSysParam("AdvMaxDownloadTime", "180 minutes");
         SetSysParam("AdvDownloadRateLimit", "0 Kbps");
         SetSysParam("AdvDownloadPriority", "Alternate");
         SetSysParam("AdvStreamingSize", "500");

         SetSysParam("RestrictAllTraffic", "0");
         SetSysParam("RestrictAppUpdate", "0");

         SetSysParam("AndroidStorageLocation", "0");  // 0 - Local Storage, 1 - SD card

      }
      /// <summary>
      /// Each parameter lives in two tables keyed by the same name: SysParam holds the value, and
      /// SysParamInfo holds a stamp and a flag joined by a pipe. A null lookup is treated as absent
      /// and leads to Add; otherwise Set replaces the stored value, so repeated calls replace an
      /// entry rather than adding a second one. Both tables are written on every call, so after a
      /// reset each parameter's info reverts to flag 0 whatever its earlier state was.
      /// </summary>
      private static void SetSysParam(string namefield, string valuefield)
      {

         // system parameters
         if (Global.SysParam[namefield] == null)
            Global.SysParam.Add(namefield, valuefield);
         else
            Global.SysParam.Set(namefield, valuefield);

         // system parameters information, last sent to server time, and flag of last sent information
         if (Global.SysParamInfo[namefield] == null)
            Global.SysParamInfo.Add(namefield, "06-01-2010 17:00:14|0");
         else
            Global.SysParamInfo.Set(namefield, "06-01-2010 17:00:14|0");
      }
   }
}
