/*
 * Adds custom steps to a System.Configuration.Install setup run. After commit it grants write
 * access on the install folder and on a shared folder under CommonApplicationData. Before
 * uninstall it ends the app's running processes. After uninstall or rollback it deletes data
 * folders, and after uninstall it also deletes a registry value. The constructor's
 * InitializeComponent call attaches all the handlers, and every step swallows its exceptions, so
 * none of them can fail the setup run.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;

namespace SolvoRix
{
    [RunInstaller(true)]
    public class MyInstaller : Installer
    {
        public MyInstaller()
        {
            // Without this call none of the event handlers below are attached, and every custom
            // step is skipped.
            InitializeComponent();
        }
        private void MyInstaller_Committing(object sender, InstallEventArgs e)
        {
        }
        /// <summary>
        /// Runs once the commit phase has finished, so the installed files are already in place.
        /// </summary>
        private void MyInstaller_Committed(object sender, InstallEventArgs e)
        {
            try
            {
                // Sets the working directory to the folder holding this assembly, so that any
                // relative path resolves there rather than in the installer host's folder.
                System.IO.Directory.SetCurrentDirectory(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));

                //Set the permission for the executable path, it might not have for the stream update update
                string appPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                // Removes every "\default" segment from the path, so when the assembly lives in a
                // default subfolder the permissions go to its parent, e.g. C:\App\default becomes
                // C:\App.
                appPath = appPath.Replace("\\default", "");
                FolderPermissions.SetFolderPermissions(appPath);

				// The shared data folder is created first if missing, so the permission call after
				// it has a directory to act on.
				string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)+ "\\UMix Media\\RenvoLor Media Player";
                //createfoldrbychecking folder
                Global.CreateFolderByCheckingExist(folder);

                //granting permission to the public for the application data folder
                FolderPermissions.SetFolderPermissions(folder);

                // The Users group is resolved through its well-known SID rather than a name, so it
                // works on any system language. This rule carries no inheritance flags, so it
                // covers the folder itself and not its contents.
                System.Security.Principal.SecurityIdentifier BUILTIN_USERS_SID = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinUsersSid, null);
                System.Security.AccessControl.FileSystemAccessRule UsersWriteRule = new System.Security.AccessControl.FileSystemAccessRule(BUILTIN_USERS_SID, System.Security.AccessControl.FileSystemRights.Write, System.Security.AccessControl.AccessControlType.Allow);

                // Appends the Write rule to the folder's existing ACL and writes the ACL back,
                // leaving the other entries in place.
                if (!String.IsNullOrEmpty(appPath) && System.IO.Directory.Exists(appPath))
                {
                    System.Security.AccessControl.DirectorySecurity ds = System.IO.Directory.GetAccessControl(appPath);
                    ds.AddAccessRule(UsersWriteRule);
                    System.IO.Directory.SetAccessControl(appPath, ds);
                }
            }
            catch
            {
            }
        }




        /// <summary>
        /// These overrides only forward to the base class, whose Install, Commit, Rollback and
        /// Uninstall raise the Before/After and Committing/Committed events that the handlers here
        /// listen to.
        /// </summary>
        public override void Install(IDictionary savedState)
        {
            base.Install(savedState);
        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
        }

        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
        }

        /// <summary>
        /// Ends the running processes before any files are removed, so none of them is held open
        /// during uninstall.
        /// </summary>
        void MyInstaller_BeforeUninstall(object sender, InstallEventArgs e)
        {
            StopApp();
        }

        /// <summary>
        /// Cleans up in three steps: the install-folder data first, then the registry value, then
        /// the shared data folder.
        /// </summary>
        void MyInstaller_AfterUninstall(object sender, InstallEventArgs e)
        {
            RemoveDirs();
            RemoveRegistries();
            CommonRemoveDirs();
        }

        /// <summary>
        /// Asks ModifyRegistry to delete the value named "UNIQUEID".
        /// </summary>
        private void RemoveRegistries()
        {
            ModifyRegistry mr = new ModifyRegistry();
            mr.DeleteKey("UNIQUEID");
        }

        /// <summary>
        /// After a rollback only the install-folder data is deleted; the registry value and the
        /// shared folder are left as they are.
        /// </summary>
        void MyInstaller_AfterRollback(object sender, InstallEventArgs e)
        {
            RemoveDirs();
        }

        private void RemoveDirs()
        {
            System.IO.Directory.SetCurrentDirectory(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
            try
            {
                // Ends the processes again so that none of them holds files open in the folders
                // deleted next.
                StopApp();
                string appPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                // Each subfolder is deleted with all its contents; DeleteDir skips folders that
                // are missing.
                DeleteDir(appPath + "\\default");
                DeleteDir(appPath + "\\download");
                DeleteDir(appPath + "\\logs");
                DeleteDir(appPath + "\\Mp3s");
                DeleteDir(appPath + "\\Playlists");
                DeleteDir(appPath + "\\temp");
                if (System.IO.File.Exists(appPath + "\\AppOutput.txt") == true)
                    System.IO.File.Delete(appPath + "\\AppOutput.txt");
            }
            catch { }
        }

        /// <summary>
        /// Deletes the whole shared data folder and everything written into it.
        /// </summary>
        private void CommonRemoveDirs()
        {
            System.IO.Directory.SetCurrentDirectory(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
            try
            {
                StopApp();
                string ApplicationDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\UMix Media\\RenvoLor Media Player";
                DeleteDir(ApplicationDataFolder);
            }
            catch { }
        }
        /// <summary>
        /// Deletes the folder recursively when it exists and ignores any error, so one locked
        /// folder does not stop the later deletes.
        /// </summary>
        private void DeleteDir(string DirPath)
        {
            try
            {
                if (System.IO.Directory.Exists(DirPath) == true)
                    System.IO.Directory.Delete(DirPath, true);
            }
            catch { }
        }

        /// <summary>
        /// Matches names by prefix, so any process whose name begins with "SolvoRix" is killed.
        /// Kill does not wait for the process to exit.
        /// </summary>
        private void StopApp()
        {
            try
            {
                System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
                foreach (System.Diagnostics.Process process in processes)
                {
                    if (process.ProcessName.StartsWith("SolvoRix"))
                    {
                        process.Kill();
                    }
                }
            }
            catch { }
        }















        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Attaches five handlers. Committing is attached as well, but its handler does nothing.
        /// </summary>
        private void InitializeComponent()
        {
            this.BeforeUninstall += new System.Configuration.Install.InstallEventHandler(this.MyInstaller_BeforeUninstall);
			this.Committed += new System.Configuration.Install.InstallEventHandler(this.MyInstaller_Committed);
            this.Committing += new System.Configuration.Install.InstallEventHandler(this.MyInstaller_Committing);
            this.AfterUninstall += new System.Configuration.Install.InstallEventHandler(this.MyInstaller_AfterUninstall);
            this.AfterRollback += new System.Configuration.Install.InstallEventHandler(this.MyInstaller_AfterRollback);
        }

        #endregion
    }
}
