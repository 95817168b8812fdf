/*
 * Grants full control to the local Users group over the application folder and its default,
 * download, logs, Mp3s, Playlists and temp subfolders. It also does this for a matching per-user
 * VirtualStore copy when one exists. It first tries the account name "Users"; if that throws, it
 * retries with the name resolved from the built-in Users SID and swallows any second failure.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace SolvoRix
{
    class FolderPermissions
    {
        public static void SetFolderPermissions(string AppPath)
        {
            string CompathPath = GetCompitibilityPath(AppPath); 
            try
            {
                SetFolderPermissions(AppPath, "Users");
                if (CompathPath != "") SetFolderPermissions(CompathPath, "Users");
            }
            catch
            {
                try
                {
                    // The well-known SID resolves to the local name of the built-in Users group,
                    // which is used when the literal "Users" fails.
                    string UsersGroup = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinUsersSid, null).Translate(typeof(System.Security.Principal.NTAccount)).Value;
                    SetFolderPermissions(AppPath, UsersGroup);
                    if (CompathPath != "") SetFolderPermissions(CompathPath, UsersGroup);
                }
                catch { }
            }
        }

        /// <summary>
        /// Subfolders are handled one after another; an exception on one skips the rest and reaches
        /// the caller's catch.
        /// </summary>
        private static void SetFolderPermissions(string AppPath, string UserName)
        {
            FullFolderPermissions(AppPath, UserName);
            FullFolderPermissions(AppPath + "\\default", UserName);
            FullFolderPermissions(AppPath + "\\download", UserName);
            FullFolderPermissions(AppPath + "\\logs", UserName);
            FullFolderPermissions(AppPath + "\\Mp3s", UserName);
            FullFolderPermissions(AppPath + "\\Playlists", UserName);
            FullFolderPermissions(AppPath + "\\temp", UserName);
        }

        private static void FullFolderPermissions(string FolderPath, string UserName)
        {
            // Missing folders are logged, not created.
            if (Directory.Exists(FolderPath)) AddDirectorySecurity(FolderPath, UserName, FileSystemRights.FullControl, AccessControlType.Allow);
            else Global.WriteLine("FolderPermission|Dir not exists - " + FolderPath);
        }

        /// <summary>
        /// Adds two allow rules: one for the folder itself, and an inherit-only rule that its files
        /// and subfolders receive. Then it writes the updated list back to the folder.
        /// </summary>
        private static void AddDirectorySecurity(string FileName, string Account, FileSystemRights Rights, AccessControlType ControlType)
        {
            // Create a new DirectoryInfo object

            DirectoryInfo dInfo = new DirectoryInfo(FileName);

            // Get a DirectorySecurity object that represents the 
            // current security settings.

            DirectorySecurity dSecurity = dInfo.GetAccessControl();

            // Add the FileSystemAccessRule to the security settings.
            dSecurity.AddAccessRule(new FileSystemAccessRule(Account,Rights,ControlType));
            // Add the rule its files and subfolders inherit, then set the new access settings.
            dSecurity.AddAccessRule(new FileSystemAccessRule(Account, Rights,
                System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                System.Security.AccessControl.PropagationFlags.InheritOnly, ControlType));

            dInfo.SetAccessControl(dSecurity);
        }

        /// <summary>
        /// For C:\App\Player, this checks C:\Users\&lt;each
        /// user&gt;\AppData\Local\VirtualStore\App\Player and returns the first one that exists. It
        /// returns an empty string when none exists, when there is no Users folder, or when the
        /// path has no drive colon.
        /// </summary>
        public static string GetCompitibilityPath(string AppPath)
        {
            if (AppPath.IndexOf(':') < 0) return "";
            string drv = AppPath.Substring(0, AppPath.IndexOf(':'));
            string UserDir = drv + ":\\Users";
            if (Directory.Exists(UserDir))
            {
                string otherthanDriveAndUsersPath = AppPath.Substring(AppPath.IndexOf(':') + 1);
                otherthanDriveAndUsersPath = otherthanDriveAndUsersPath.Trim('\\');
                otherthanDriveAndUsersPath = "\\AppData\\Local\\VirtualStore\\" + otherthanDriveAndUsersPath;

                int TotalUserTreated = 0;
                foreach (string UserFolder in Directory.GetDirectories(UserDir))
                {
                    string completePath = UserFolder + otherthanDriveAndUsersPath;
                    if (Directory.Exists(completePath))
                    {
                        UserDir = completePath;
                        TotalUserTreated++;
                        break;
                    }
                }

                if (TotalUserTreated == 0) UserDir = "";
            } else {
                UserDir = "";
            }

            return UserDir;
        }
    }
    
}
