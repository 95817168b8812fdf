/*
 * Reads, writes and removes values under one fixed key in HKEY_LOCAL_MACHINE. Each lookup first
 * finds the existing name spelling, so a value differing only in case is reused rather than
 * duplicated. Every failure is logged and turned into an empty string or false.
 */
using System;
using Microsoft.Win32;

namespace SolvoRix
{
    /// <summary>
    /// Reads and writes the player's values under HKEY_LOCAL_MACHINE\SOFTWARE\UMix Media\RenvoLor Media Player.
    /// Value names match whatever their case, as in the Windows registry.
    /// </summary>
    class ModifyRegistry
    {
        private const string SubKey = @"SOFTWARE\UMix Media\RenvoLor Media Player";

        /// <summary>
        /// Returns empty when the key or value is missing or reading fails; non-string values come
        /// back as their ToString text.
        /// </summary>
        public string Read(string KeyName)
        {
            try
            {
                using (RegistryKey Key = Registry.LocalMachine.OpenSubKey(SubKey))
                {
                    string Name = FindValueName(Key, KeyName);
                    if (Name == null) return "";
                    return Key.GetValue(Name).ToString();
                }
            }
            catch (Exception ex)
            {
                Global.WriteLine("ModifyRegistry|Read " + KeyName + " Error: " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Creates the key if needed and writes under the existing spelling when a name matches,
        /// otherwise under KeyName as given. For example, writing volume updates an existing Volume
        /// value.
        /// </summary>
        public bool Write(string KeyName, string Value)
        {
            try
            {
                using (RegistryKey Key = Registry.LocalMachine.CreateSubKey(SubKey))
                {
                    Key.SetValue(FindValueName(Key, KeyName) ?? KeyName, Value);
                }
                return true;
            }
            catch (Exception ex)
            {
                Global.WriteLine("ModifyRegistry|Write " + KeyName + " Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Removes a value, not a subkey; a missing key or value is not an error and returns true.
        /// </summary>
        public bool DeleteKey(string KeyName)
        {
            try
            {
                using (RegistryKey Key = Registry.LocalMachine.OpenSubKey(SubKey, true))
                {
                    string Name = FindValueName(Key, KeyName);
                    if (Name != null) Key.DeleteValue(Name);
                }
                return true;
            }
            catch (Exception ex)
            {
                Global.WriteLine("ModifyRegistry|Delete " + KeyName + " Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the first ordinal case-insensitive match, or null when the key is missing or
        /// nothing matches.
        /// </summary>
        private static string FindValueName(RegistryKey Key, string KeyName)
        {
            if (Key == null) return null;
            foreach (string Name in Key.GetValueNames())
            {
                if (string.Equals(Name, KeyName, StringComparison.OrdinalIgnoreCase)) return Name;
            }
            return null;
        }
    }
}
