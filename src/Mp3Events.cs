/*
 * Plays MP3 files through the Windows MCI string interface, opening one device per channel and
 * song under an alias built from the channel letter and the song ID from Global. PlayMp3 opens the
 * file, limits it to one speaker side, sets volume and starts playback, with notify messages sent
 * to the given form. The other methods pause, resume, query, mute, set volume or close that same
 * alias, so they must get the channel and file used to open it. Pause flags and a song left
 * playing on both sides are shared through Global.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SolvoRix
{
    class Mp3Events
    {
        /// <summary>
        /// mciSendString returns 0 on success and an MCI error code otherwise; status queries write
        /// their reply as text into the StringBuilder.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "mciSendString")]
        private static extern int mciSendString(String strCommand, StringBuilder strReturn, int iReturnLength, IntPtr hwndCallback);

        public static int PlayMp3(string FileName, char Channel,int Volume, string Mp3File, System.Windows.Forms.Form notifyForm)
        {
            // For channel 'A' and song ID 7 this gives "SolvoRix_A_7"; every other method rebuilds
            // the same string to reach this device.
            string Alias = "SolvoRix_" + Channel.ToString() + "_" + Global.GetSongID(Mp3File);
            int iReturn;

            string strLeftRightOFF;
            // Channel A silences the right side so it plays on the left only; any other letter is
            // treated as B and silences the left.
            if (Channel == 'A') { strLeftRightOFF = "right off"; } else { strLeftRightOFF = "left off"; }
            
            // While either zone is paused the new song keeps both sides.
            if (Global.IsZoneBPause || Global.IsZoneAPause)
            {
                strLeftRightOFF = "";
            }

            iReturn = mciSendString("open \"" + FileName + "\" type mpegvideo alias " + Alias, null, 0, IntPtr.Zero);
                        						
            Global.WriteLine("Channel " + Channel + "|mciSendString: open \"" + FileName + "\" type mpegvideo alias " + Alias + " (" + iReturn + ")");

            if (iReturn == 0)
            {
                if (strLeftRightOFF != "")
				{
					mciSendString("setaudio " + Alias + " " + strLeftRightOFF, null, 0, IntPtr.Zero);
                    Global.WriteLine("Channel " + Channel + "|setaudio " + Alias+ " " + strLeftRightOFF);

                    // A song earlier left on both sides is now cut to the side opposite this
                    // channel, so the two channels split the speakers again; the flag is cleared
                    // so this happens once.
                    if (Global.PlayingBothZone)
					{
						string strBothZoneLR = "";
                        if(Channel == 'A') { strBothZoneLR = "left off"; } else { strBothZoneLR = "right off"; }
						mciSendString("setaudio " + Global.BothZoneAlias + " " + strBothZoneLR, null, 0, IntPtr.Zero);
                        Global.PlayingBothZone = false;
					}

				}
				else
				{
					// Remembers this alias so the next song opened with a side set can narrow it.
					Global.BothZoneAlias = Alias;
					Global.PlayingBothZone = true;
                    Global.WriteLine("Channel " + Channel + "|Channel B is Paused? " + Global.IsZoneBPause + ", Channel A is Paused?  " + Global.IsZoneAPause);
				}

				mciSendString("setaudio " + Alias + " volume to " + Volume.ToString(), null, 255, IntPtr.Zero);

                string CommandPlay = "play " + Alias + " notify";
				string CommandPlayBackup = CommandPlay;




				// Trim positions are read from ZoneInfo as text; a missing number parses as 0, so
				// the start falls back to the beginning.
				if(Global.IsTrimSong(Channel,Mp3File))
				{
					int iTrimStart = 0;
					int iTrimEnd = 0;
					int.TryParse(Global.ZoneInfo["Zone" + Channel + "StartPos"], out iTrimStart);
					int.TryParse(Global.ZoneInfo["Zone" + Channel + "EndPos"], out iTrimEnd);

					if (iTrimEnd > 0)
					{
						// Each fallback runs only if the attempt before it returned an error:
						// first start to end, then start to the file's end, then the whole file.
						CommandPlay = "play " + Alias + " from " + iTrimStart.ToString() + " to " + iTrimEnd.ToString() + "  notify";
                        iReturn = (mciSendString(CommandPlay, null, 0, notifyForm.Handle));
                        Global.WriteLine("Channel " + Channel + "|mciSendString: " + CommandPlay + " (" + iReturn + ") - MSize: " + Global.GetEXEMemorySize());

						if (iReturn > 0)
                        {
							CommandPlay = "play " + Alias + " from " + iTrimStart.ToString() + " notify";
							iReturn = (mciSendString(CommandPlay, null, 0, notifyForm.Handle));
                            Global.WriteLine("Channel " + Channel + "|mciSendString: " + CommandPlay + " (" + iReturn + ") - MSize: " + Global.GetEXEMemorySize());
						}

                        if (iReturn > 0)
                        {
                            iReturn = (mciSendString(CommandPlayBackup, null, 0, notifyForm.Handle));
                            Global.WriteLine("Channel " + Channel + "|mciSendString: " + CommandPlayBackup + " (" + iReturn + ") - MSize: " + Global.GetEXEMemorySize());
						}
					}
					else
					{
						// An end that is not a positive number is no trim: the whole file plays.
						iReturn = (mciSendString(CommandPlayBackup, null, 0, notifyForm.Handle));
						Global.WriteLine("Channel " + Channel + "|mciSendString: " + CommandPlayBackup + " (" + iReturn + ") - MSize: " + Global.GetEXEMemorySize());
					}
				}
				else
				{
					iReturn = (mciSendString(CommandPlay, null, 0, notifyForm.Handle));
					Global.WriteLine("Channel " + Channel + "|mciSendString: " + CommandPlay + " (" + iReturn + ") - MSize: " + Global.GetEXEMemorySize());
				}
            }

			// A failure to open or to play returns 1; the alias may still be open, so the caller
			// has to close it.
			if (iReturn > 0)
			{
				Global.WriteLine("Channel " + Channel + "|mciSendString: Error in playing song. Stop and Release song. (" + iReturn + ")");
				return 1;
			}

			return 0;
        }

        public static void PauseMp3(char Channel, string Mp3File)
        {
            string Alias = "SolvoRix_" + Channel.ToString() + "_" + Global.GetSongID(Mp3File);

			mciSendString("pause " + Alias, null, 0, IntPtr.Zero);
        }

        public static void ResumeMp3(char Channel, string Mp3File)
        {
            string Alias = "SolvoRix_" + Channel.ToString() + "_" + Global.GetSongID(Mp3File);

			mciSendString("resume " + Alias, null, 0, IntPtr.Zero);
        }

        public static long GetSongPosition(char Channel, string Mp3File, string CommandName)
        {
            // A paused song reports 0 without querying the device.
            if(CommandName == "pause") { return 0; }

            string Alias = "SolvoRix_" + Channel.ToString() + "_" + Global.GetSongID(Mp3File);
            StringBuilder strReturn = new StringBuilder(128);

            mciSendString("status " + Alias + " position", strReturn, 128, IntPtr.Zero);
           
            long TempReturn = 0;
            // A reply that is not a number leaves the position at 0.
            long.TryParse(strReturn.ToString(),out TempReturn);
            
            strReturn = null;

            return TempReturn;
        }

        public static void ForceStopMp3(char Channel, string Mp3File)
        {
			Global.WriteLine("Channel " + Channel + "|mciSendString: close SolvoRix_" + Channel + "_" + Global.GetSongID(Mp3File) + " - MSize: " + Global.GetEXEMemorySize());
            // With an empty file name the alias closed is just "SolvoRix_A" or "SolvoRix_B", with
            // no song ID.
            if (Mp3File == "")
                mciSendString("close SolvoRix_" + Channel, null, 0, IntPtr.Zero);
            else
                mciSendString("close SolvoRix_" + Channel + "_" + Global.GetSongID(Mp3File), null, 0, IntPtr.Zero);
		}

        public static void StopMp3(char Channel, string Mp3File)
        {
            string Alias = "SolvoRix_" + Channel.ToString() + "_" + Global.GetSongID(Mp3File);
            StringBuilder strReturn = new StringBuilder(255);
            mciSendString("status " + Alias + " mode", strReturn, 255, IntPtr.Zero);

            // Stopping is done by closing the device, which also releases it.
            ForceStopMp3(Channel,Mp3File);

            strReturn = null;
        }

        public static int GetSongLength(char Channel, string Mp3File)
        {
            string Alias = "SolvoRix_" + Channel + "_" + Global.GetSongID(Mp3File);
            StringBuilder strReturn = new StringBuilder(255);

            mciSendString("status " + Alias + " length", strReturn, 255, IntPtr.Zero);

            int iDuration = -1;
            // TryParse overwrites the -1 with 0 when the reply is not a number, so a failed query
            // returns 0.
            int.TryParse(strReturn.ToString(), out iDuration);
            strReturn = null;
            return iDuration;
        }

        public static void MuteVolume(char Channel, string Mp3File)
        {
            string Alias = "SolvoRix_" + Channel.ToString() + "_" + Global.GetSongID(Mp3File);

            mciSendString("setaudio " + Alias + " off", null, 0, IntPtr.Zero);
        }

        public static void UnMuteVolume(char Channel, string Mp3File)
        {
            string Alias = "SolvoRix_" + Channel.ToString() + "_" + Global.GetSongID(Mp3File);

			mciSendString("setaudio " + Alias + " on", null, 0, IntPtr.Zero);
        }

        public static void SetVolume(char Channel, string Mp3File, double TempVolume)
        {
            string Alias = "SolvoRix_" + Channel.ToString() + "_" + Global.GetSongID(Mp3File);

            int intPVolume = 0;
            // Ceiling rounds up, so 37.2 becomes 38; NaN or a value beyond int range fails to
            // parse and becomes 0.
            int.TryParse(Math.Ceiling(TempVolume).ToString(), out intPVolume);

            // Negative results are also forced to 0, so only 0 or more reaches MCI.
            if (!(intPVolume > 0))
                intPVolume = 0;

            mciSendString("setaudio " + Alias + " volume to " + intPVolume.ToString(), null, 255, IntPtr.Zero);
        }

    }
}
