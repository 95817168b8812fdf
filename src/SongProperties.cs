/*
 * Keeps buffer metadata for each song in the shared Global.BufferSongInfo table, under the key
 * playlist file name + "_" + song name. Each entry holds the song's index, duration and size, and
 * a count of how many times the song sits in the play buffer. The add methods create an entry or
 * raise its count, Decrease and Reset lower it, and the getters return fixed defaults when no
 * entry exists. The stored objects are changed in place, so an object returned by
 * GetSongProperties shows later updates.
 */
using System.Collections.Generic;

namespace SolvoRix
{
    class SongProperties
    {
        private int _SongIndex;
        private int _SongDuration;
        private int _SongSize;
        /// <summary>
        /// The add, decrease and reset methods keep this count at 1 or more; only the constructor
        /// and the six-argument add, which store the value given, can set something else.
        /// </summary>
        private int _UsedInBuffer;

        public int SongIndex { get { return _SongIndex; } set { _SongIndex = value; } }
        public int SongDuration { get { return _SongDuration; } set { _SongDuration = value; } }
        public int SongSize { get { return _SongSize; } set { _SongSize = value; } }
        public int UsedInBuffer { get { return _UsedInBuffer; } set { _UsedInBuffer = value; } }

        /// <summary>
        /// Stores the values exactly as given; no range checks.
        /// </summary>
        public SongProperties(int SongIndex
                            , int SongDuration
                            , int SongSize
                            , int UsedInBuffer)
        {
            this.SongIndex = SongIndex;
            this.SongDuration = SongDuration;
            this.SongSize = SongSize;
            this.UsedInBuffer = UsedInBuffer;
        }

        /// <summary>
        /// Here UsedInBuffer acts as a flag. For a new entry, 0 is stored as 1 and any other value
        /// is stored as given (3 stays 3). For an existing entry, 0 adds one use and any other
        /// value leaves the count alone. Duration and size are overwritten only when positive, and
        /// an existing entry's index is never changed. Example: an entry with count 2, called with
        /// 0, 0, 5000, ends with count 3, the same duration, and size 5000.
        /// </summary>
        public static void AddProperties(string SongName, string M3uFileName, int SongIndex, int SongDuration, int SongSize, int UsedInBuffer)
        {
            string Akey = M3uFileName + "_" + SongName;
            if (Global.BufferSongInfo.ContainsKey(Akey) == false)
            {
                if(UsedInBuffer==0)
                    UsedInBuffer = 1;
                SongProperties oSongProperties = new SongProperties(SongIndex, SongDuration, SongSize, UsedInBuffer);
                Global.BufferSongInfo.Add(Akey, oSongProperties);
            }
            else
            {
                SongProperties oSongProperties = (SongProperties)Global.BufferSongInfo[Akey];
                if (UsedInBuffer == 0)
                    oSongProperties.UsedInBuffer = oSongProperties.UsedInBuffer + 1;
                if (SongDuration > 0)
                    oSongProperties.SongDuration = SongDuration;
                if (SongSize > 0)
                    oSongProperties.SongSize = SongSize;
                Global.BufferSongInfo[Akey] = oSongProperties;

            }
        }

        /// <summary>
        /// Always counts one use: a new entry starts at 1 and an existing entry is raised by 1.
        /// Duration and size change only when the new value is positive.
        /// </summary>
        public static void AddProperties(string SongName, string M3uFileName, int SongIndex, int SongDuration, int SongSize)
        {
            string Akey = M3uFileName + "_" + SongName;
            if (Global.BufferSongInfo.ContainsKey(Akey) == false)
            {
                SongProperties oSongProperties = new SongProperties(SongIndex, SongDuration, SongSize, 1);
                Global.BufferSongInfo.Add(Akey, oSongProperties);
            }
            else
            {
                SongProperties oSongProperties = (SongProperties)Global.BufferSongInfo[Akey];
                oSongProperties.UsedInBuffer = oSongProperties.UsedInBuffer + 1;
                if (SongDuration > 0)
                    oSongProperties.SongDuration = SongDuration;
                if (SongSize > 0)
                    oSongProperties.SongSize = SongSize;
                Global.BufferSongInfo[Akey] = oSongProperties;
            }
        }

        /// <summary>
        /// Returns 0 when the song has no entry.
        /// </summary>
        public static int GetDuration(string SongName, string M3uFileName)
        {
            string Akey = M3uFileName + "_" + SongName;
            int SongDuration = 0;

            if (Global.BufferSongInfo.ContainsKey(Akey) == true)
            {
                SongProperties oSongProperties = (SongProperties)Global.BufferSongInfo[Akey];
                SongDuration = oSongProperties.SongDuration;
                oSongProperties = null;
            }

            return SongDuration;


        }

        /// <summary>
        /// Takes a key that is already built, in the playlist + "_" + song form, and returns
        /// duration times use count, e.g. 240 × 3 = 720; 0 when there is no entry.
        /// </summary>
        public static int GetTotalDuration(string Akey)
        {
            int SongDuration = 0;
            if (Global.BufferSongInfo.ContainsKey(Akey) == true)
            {
                SongProperties oSongProperties = (SongProperties)Global.BufferSongInfo[Akey];
                SongDuration = oSongProperties.SongDuration * oSongProperties.UsedInBuffer;
                oSongProperties = null;
            }

            return SongDuration;


        }




        /// <summary>
        /// With no entry the song is still treated as used once.
        /// </summary>
        public static int GetUsedCount(string SongName , string M3uFileName)
        {
            string Akey = M3uFileName + "_" + SongName;
            int UsedInBuffer = 1; // 1 refers to It is in the play buffer

            if (Global.BufferSongInfo.ContainsKey(Akey) == true)
            {
                SongProperties oSongProperties = (SongProperties)Global.BufferSongInfo[Akey];
                UsedInBuffer = oSongProperties.UsedInBuffer;
                oSongProperties = null;
            }

            return UsedInBuffer;



        }

        public static int GetSongSize(string SongName, string M3uFileName)
        {
            string Akey = M3uFileName + "_" + SongName;
            int SongSize = 0;
            if (Global.BufferSongInfo.ContainsKey(Akey) == true)
            {
                SongProperties oSongProperties = (SongProperties)Global.BufferSongInfo[Akey];
                SongSize = oSongProperties.SongSize;
                oSongProperties = null;
            }

            return SongSize;
        }


        /// <summary>
        /// Returns -1 when there is no entry, so a missing song is not mistaken for index 0.
        /// </summary>
        public static int GetSongIndex(string SongName, string M3uFileName)
        {
            string Akey = M3uFileName + "_" + SongName;
            int SongIndex = -1;
            if (Global.BufferSongInfo.ContainsKey(Akey) == true)
            {
                SongProperties oSongProperties = (SongProperties)Global.BufferSongInfo[Akey];
                SongIndex = oSongProperties.SongIndex;
                oSongProperties = null;
            }

            return SongIndex;
        }

        /// <summary>
        /// Returns the stored object itself, or null; changing its properties changes the table
        /// entry.
        /// </summary>
        public static SongProperties GetSongProperties(string SongName, string M3uFileName)
        {
            SongProperties oSongProperties = null;
            string Akey = M3uFileName + "_" + SongName;
            if (Global.BufferSongInfo.ContainsKey(Akey) == true)
            {
                oSongProperties = (SongProperties)Global.BufferSongInfo[Akey];

            }

            return oSongProperties;
        }


        /// <summary>
        /// Lowers the count by one but never below 1, e.g. 3 becomes 2 and 1 stays 1; the entry is
        /// kept.
        /// </summary>
        public static void DecreaseUsedCount(string SongName, string M3uFileName)
        {
            string Akey = M3uFileName + "_" + SongName;

            if (Global.BufferSongInfo.ContainsKey(Akey) == true)
            {
                SongProperties oSongProperties = (SongProperties)Global.BufferSongInfo[Akey];
                if (oSongProperties.UsedInBuffer > 1)
                    oSongProperties.UsedInBuffer = oSongProperties.UsedInBuffer - 1;

                Global.BufferSongInfo[Akey] = oSongProperties;
            }
        }

        /// <summary>
        /// Sets the count to exactly 1, however high it was.
        /// </summary>
        public static void ResetUsedCount(string SongName, string M3uFileName)
        {
            string Akey = M3uFileName + "_" + SongName;

            if (Global.BufferSongInfo.ContainsKey(Akey) == true)
            {
                SongProperties oSongProperties = (SongProperties)Global.BufferSongInfo[Akey];
                oSongProperties.UsedInBuffer = 1;

                Global.BufferSongInfo[Akey] = oSongProperties;
            }
        }




        /// <summary>
        /// The only way an entry leaves the table, since the decrease above stops at 1.
        /// </summary>
        public static void RemoveProperties(string SongName, string M3uFileName)
        {
            string Akey = M3uFileName + "_" + SongName;
            Global.BufferSongInfo.Remove(Akey);
        }








    }
}
