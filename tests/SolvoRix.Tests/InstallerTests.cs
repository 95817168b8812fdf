using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using Xunit;

namespace SolvoRix.Tests
{
    /// <summary>MyInstaller run by its host, Mono's installutil: uninstall as a user runs it, rollback driven in-process.</summary>
    public class InstallerTests
    {
        private const string InstallUtil = "/usr/lib/mono/4.5/installutil.exe";
        private static readonly string[] Folders = { "default", "download", "logs", "Mp3s", "Playlists", "temp" };

        [Fact]
        public void UninstallThroughInstallutilRemovesFoldersCommonDataFolderAndUniqueId()
        {
            var registry = new ModifyRegistry();
            string common = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "UMix Media", "RenvoLor Media Player");
            bool parentExisted = Directory.Exists(Path.GetDirectoryName(common));
            using (var folder = new PlayerFolder())
            {
                // The player makes its folders beside the exe and keeps its serial suffix in the registry.
                folder.WriteEncrypted("download/" + PlayerData.Serial + ".param", PlayerData.Param("ServerURL=http://127.0.0.1:9/"));
                using (var player = RunningProgram.Player(folder))
                    Assert.True(player.WaitFor("Startup|Main window loaded", 60), player.Output);
                string unique = registry.Read("UniqueID");
                Assert.NotEqual("", unique);
                Assert.False(Directory.Exists(common), "the common data folder is left from elsewhere: " + common);
                Directory.CreateDirectory(Path.Combine(common, "download"));
                try
                {
                    using (var setup = new RunningProgram(InstallUtil, "/u \"" + folder.PathOf("SolvoRix.exe") + "\"", folder.Root))
                    {
                        Assert.True(setup.WaitForExit(60), setup.Output);
                        Assert.Contains("M: OnAfterUninstall", setup.Output);
                    }
                    foreach (string name in Folders)
                        Assert.False(Directory.Exists(Path.Combine(folder.Root, name)), name);
                    Assert.True(File.Exists(folder.PathOf("SolvoRix.exe")));
                    Assert.False(Directory.Exists(common), common);
                    Assert.Equal("", registry.Read("UniqueID"));
                }
                finally
                {
                    // UniqueID is this machine's serial suffix: the player and the other tests need it back.
                    registry.Write("UniqueID", unique);
                    if (Directory.Exists(common)) Directory.Delete(common, true);
                    if (!parentExisted && Directory.Exists(Path.GetDirectoryName(common))) Directory.Delete(Path.GetDirectoryName(common));
                }
                Assert.Equal(unique, registry.Read("UniqueID"));
            }
        }

        /// <summary>
        /// Mono's installutil rolls back when a step of the install throws, and nothing in MyInstaller's install can,
        /// so its host sequence is driven here in-process as installutil does it (Mono's Installer base methods are
        /// empty: the host raises the events itself): OnBeforeInstall, Install, OnAfterInstall, then a later step
        /// fails: OnBeforeRollback, Rollback, OnAfterRollback. MyInstaller acts beside the SolvoRix.exe this process
        /// loaded (the tests' own copy of the build).
        /// </summary>
        [Fact]
        public void RollbackAfterFailedInstallRemovesTheFoldersButKeepsUniqueId()
        {
            string unique = new ModifyRegistry().Read("UniqueID");
            string root = Path.GetDirectoryName(typeof(MyInstaller).Assembly.Location);
            foreach (string name in Folders)
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(root, name)).FullName, "x.txt"), "x");
            try
            {
                using (var installer = new MyInstaller())
                {
                    var state = new Hashtable();
                    Call(installer, "OnBeforeInstall", state);
                    installer.Install(state);
                    Call(installer, "OnAfterInstall", state);
                    Call(installer, "OnBeforeRollback", state);
                    installer.Rollback(state);
                    Call(installer, "OnAfterRollback", state);
                }
                foreach (string name in Folders)
                    Assert.False(Directory.Exists(Path.Combine(root, name)), name);
                Assert.True(File.Exists(Path.Combine(root, "SolvoRix.exe")));
                Assert.Equal(unique, new ModifyRegistry().Read("UniqueID"));
            }
            finally
            {
                foreach (string name in Folders)
                    if (Directory.Exists(Path.Combine(root, name))) Directory.Delete(Path.Combine(root, name), true);
            }
        }

        private static void Call(Installer installer, string method, IDictionary state)
        {
            typeof(Installer).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(installer, new object[] { state });
        }
    }
}
