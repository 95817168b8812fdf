/*
 * Stops the machine from sleeping or powering down by running the system folder's powercfg with a
 * series of arguments. Hibernation is turned off first, then the monitor, disk, standby and
 * hibernate timeouts are set to 0 (never) for both AC and battery power. Each call waits for
 * powercfg to exit before the next one starts, and launch failures are ignored.
 */
using System;

using System.Management;

namespace SolvoRix
{
    class PowerManagement
    {
        public static void TurnOffPowerOptions()
        {

            // Runs on every OS, before the OS-specific scheme handling below.
            RunCommandLine("/h off");

            // For "WinXP" and "Win2003" the "Presentation" scheme is made active and then named in
            // each change, e.g. /change "Presentation" /monitor-timeout-ac 0. Any other OS name
            // gives /change /monitor-timeout-ac 0, which applies to the active scheme.
            string OSName= Global.GetOSName();
            string CommandLine = "/change ";
            if (OSName == "WinXP" || OSName == "Win2003")
            {
                RunCommandLine("/setactive \"Presentation\"");
                CommandLine += "\"Presentation\" ";
            }


            //Never turn off monitor on AC power
			RunCommandLine(CommandLine + "/monitor-timeout-ac 0");
            
			//never spin down hard disk on "On AC power"
			RunCommandLine(CommandLine + "/disk-timeout-ac 0");
            
			//never go to Stand By on "On AC power"
			RunCommandLine(CommandLine + "/standby-timeout-ac 0");
		
            //Never Hibernate on "On AC power"
			RunCommandLine(CommandLine + "/hibernate-timeout-ac 0");
            
			//Never turn off monitor on Battery power
			RunCommandLine(CommandLine + "/monitor-timeout-dc 0");
            
			//never spin down hard disk on "On Battery power"
			RunCommandLine(CommandLine + "/disk-timeout-dc 0");
            
			//never go to Stand By on "On Battery power"
			RunCommandLine(CommandLine + "/standby-timeout-dc 0");

            //Never Hibernate on "On Battery power"
			RunCommandLine(CommandLine + "/hibernate-timeout-dc 0");
        }


        /// <summary>
        /// Uses a hidden window with shell execution and captures no output. WaitForExit blocks
        /// until powercfg ends, so the settings are applied strictly in call order. The exit code
        /// is not checked.
        /// </summary>
        private static void RunCommandLine(string Command)
        {
            string FullFilePath = Environment.GetFolderPath(Environment.SpecialFolder.System);
            FullFilePath += "\\powercfg";

            try
            {
                System.Diagnostics.ProcessStartInfo StartInfo = new System.Diagnostics.ProcessStartInfo();
                StartInfo.FileName = FullFilePath;
                StartInfo.Arguments = Command;
                
                StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                StartInfo.RedirectStandardOutput = false;
                StartInfo.UseShellExecute = true;
                System.Diagnostics.Process PowerCfg = new System.Diagnostics.Process();
                PowerCfg.StartInfo = StartInfo;
                PowerCfg.Start();
                PowerCfg.WaitForExit();
                PowerCfg.Close();
                PowerCfg.Dispose();
                StartInfo = null;
                PowerCfg = null;
            }
            catch { }
        }
    }
}
