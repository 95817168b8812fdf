/*
 * Uses the WMI Win32_NetworkAdapterConfiguration class to identify the machine and to manage its
 * network settings. GetMACAddress either confirms that a stored address still belongs to a present
 * adapter, or picks an adapter afresh and appends a six-character code kept in the registry. The
 * other methods act only on adapters whose MAC appears inside Global.SerialNumber, so that value
 * must be set before they are called. ReadNetworkParamByWMIObject copies IP, mask, gateway, DNS
 * and DHCP state into Global.SysParam; ConfigureStatic writes the same keys back to the adapter,
 * and ConfigureDHCP switches matching adapters to DHCP.
 */
using System;
using System.Management;
using System.Net.NetworkInformation;
using System.Collections.Specialized;
using System.Net;
using System.Security.Principal;
using System.Security.AccessControl;

using Microsoft.Win32;




namespace SolvoRix
{
    class NetworkSettings
    {

        /// <summary>
        /// A non-empty stored value is returned unchanged when a present adapter's MAC occurs
        /// inside it, and "" otherwise; only an empty value leads to a fresh pick.
        /// </summary>
        public static string GetMACAddress(string ExistingMACAddress,string FirstParamFilePath)
        {
            String ValidMacAddress = "";
            // A stored value keeps its suffix, e.g. "001A2B3C4D5E-Q7W2KX" is returned as it is.
            if (ExistingMACAddress != "")
            {
                if (ValidateExistingMACAddress(ExistingMACAddress) == true)
                    ValidMacAddress = ExistingMACAddress;
                else
                    ValidMacAddress = ""; // Because not available.
            }
            else
            {
                ValidMacAddress = GetValidMACAddress();
            }

            return ValidMacAddress;
        }

        /// <summary>
        /// Scans the adapters once. The first IP-enabled adapter with a wired-looking caption wins
        /// at once; the others are kept as fallbacks, which are ranked only if no adapter wins.
        /// </summary>
        private static string GetValidMACAddress()
        {
            //First lets read the MACAddress.

            NameValueCollection macCollection = new NameValueCollection();
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");

            // lets get the MacAddress .
            ManagementObjectCollection moc = mc.GetInstances();
            // The running number prefixes each key, so two adapters with the same caption stay
            // separate entries instead of being merged under one key by NameValueCollection.Add.
            int i = 1;

            string ValidMACAddress = "";
            foreach (ManagementObject mo in moc)
            {
                // The caption is lowercased so that the substring tests below ignore case.
                string MACCaption = mo["Caption"].ToString().ToLower();
                // Adapters whose caption contains any of these words are skipped entirely, e.g.
                // "wan miniport (ip)" or a "vpn" adapter.
                String filters = "miniport|ras async adapter|vpn|bluetooth device";
                String[] words = filters.Split('|');
                bool IsMatched = false;

                for (var j = 0; j < words.Length; j++)
                {
                    if (MACCaption.IndexOf(words[j].ToLower()) >= 0)
                    {
                        IsMatched = true;
                        break;
                    }
                }

                if (IsMatched == true)
                {
                    continue;
                }

                string TcpMACAddress = "";
                string DHCPEnabled = "false";
                try
                {
                    // Colons are removed, so "00:1A:2B:3C:4D:5E" becomes "001A2B3C4D5E". An
                    // adapter with no MacAddress value throws here, and the catch below skips it.
                    TcpMACAddress = mo["MacAddress"].ToString().Replace(":", "");
                    if (TcpMACAddress != "")
                    {
                        // The value read is the IPEnabled property, lowercased, so a bound adapter
                        // yields "true".
                        if (mo["IPEnabled"] != null)
                            DHCPEnabled = mo["IPEnabled"].ToString().ToLower();

                        // Plain substring tests on the caption, so "gigabit ethernet adapter"
                        // passes through "ethernet" and any caption containing "lan" or "nic"
                        // passes too.
                        if (MACCaption.IndexOf("ethernet") >= 0 || MACCaption.IndexOf("network") >= 0 || MACCaption.IndexOf("lan") >= 0 || MACCaption.IndexOf("nic") >= 0 || MACCaption.IndexOf("realtek") >= 0)
                        {
                            if (ValidMACAddress == "" && DHCPEnabled == "true")
                            {
                                Global.WriteLine("GetSerialNumber|Found MACAddress: " + MACCaption + " (" + TcpMACAddress + ")");
                                ValidMACAddress = TcpMACAddress;
                                break; // Because DHCP is Enabled, means network adapter is used in the network.
                            }

                        }

                        Global.WriteLine("GetSerialNumber|Other MACAddress: " + MACCaption + " (" + TcpMACAddress + ")");

                        // Adapters that are not picked, including wired ones without IP enabled,
                        // become fallback candidates.
                        macCollection.Add(i + "-" + MACCaption, TcpMACAddress);
                        i++;





                    }
                }

                catch { }

                mo.Dispose();
            }

            moc.Dispose(); moc = null;
            mc.Dispose(); mc = null;

            // The fallback picks the address with the most letters, and ties keep the earlier one
            // because the comparison is strict. For example, "00E0A1B2C3D4" (5 letters) beats
            // "001122334455" (0). When every candidate is all digits, MaxCount stays 0 and the
            // result stays "".
            if (ValidMACAddress == "" && macCollection.Count > 0)
            {
                int MaxCount = 0;
                foreach (string skey in macCollection.Keys)
                {
                    string TcpMACAddress = macCollection[skey];
                    int CharCount = GetCharsCount(TcpMACAddress);
                    if (CharCount > MaxCount)
                    {
                        MaxCount = CharCount;
                        ValidMACAddress = TcpMACAddress;
                    }
                }
            }

            if (ValidMACAddress != "")
            {
                ModifyRegistry moRegistry = new ModifyRegistry();
                // An empty read is taken to mean no code has been stored yet, so six characters
                // from RandomPassword.Generate are created and written under "UniqueID".
                string StrRandonCode = moRegistry.Read("UniqueID");
                if (StrRandonCode == "")
                {
                    StrRandonCode = RandomPassword.Generate(6);
                    if (moRegistry.Write("UniqueID", StrRandonCode) == true)
                        Global.WriteLine("GetSerialNumber|Write UniqueKey - " + StrRandonCode + " in registry");
                }
                else
                    Global.WriteLine("GetSerialNumber|Read UniqueKey - " + StrRandonCode + " from registry");

                moRegistry = null;

                // The code is appended whether or not the registry write succeeded, giving e.g.
                // "001A2B3C4D5E-Q7W2KX".
                if (StrRandonCode != "")
                    ValidMACAddress = ValidMACAddress + "-" + StrRandonCode;

                Global.WriteLine("GetSerialNumber|ValidMACAddress - " + ValidMACAddress);
            }

            return ValidMACAddress;



        }



        /// <summary>
        /// Uses a substring test, so the "-code" suffix does not stop a match. Unlike selection, no
        /// caption filter applies, so any adapter with a MAC can confirm the stored value.
        /// </summary>
        private static bool ValidateExistingMACAddress(string ExistingMACAddress)
        {
            bool IsValidMacAddress = false;
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();

            foreach (ManagementObject mo in moc)
            {

                string TcpMACAddress = "";
                try
                {
                    TcpMACAddress = mo["MacAddress"].ToString().Replace(":", "");
                }
                catch { }

                // now lets try to compare with the serial number.
                if (TcpMACAddress != "")
                {
                    if (ExistingMACAddress.Contains(TcpMACAddress) == true)
                    {
                        Global.WriteLine("GetSerialNumber|MacAddress (" + TcpMACAddress + ") is Matched with ExistingMacAddress (" + ExistingMACAddress + ")");
                        IsValidMacAddress = true;
                        break;
                    }
                }

                mo.Dispose();
            }
            moc.Dispose(); moc = null;
            mc.Dispose(); mc = null;

            return IsValidMacAddress;

        }

        /// <summary>
        /// Counts ASCII letters one character at a time; in a colon-free MAC these are the hex
        /// digits A–F, e.g. "00E0A1B2C3D4" gives 5.
        /// </summary>
        private static int GetCharsCount(string MACAddress)
        {
            System.Text.RegularExpressions.Regex pattern = new System.Text.RegularExpressions.Regex("[a-zA-Z]");
            int Count = 0;
            foreach (char MacChar in MACAddress)
            {
                if (pattern.IsMatch(MacChar.ToString()))
                    Count++;
            }

            return Count;

        }


        /// <summary>
        /// Returns true if any matching adapter reports DHCPEnabled; WMI booleans print as "True",
        /// which is why that casing is compared.
        /// </summary>
        public static bool IsDHCPRunning()
        {
            ManagementClass objMC = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection objMOC = objMC.GetInstances();
            bool iSDHCPRunning = false;
            foreach (ManagementObject objMO in objMOC)
            {

                if (IsValidLANCard(objMO) == false)
                    continue;

                if (objMO["DHCPEnabled"].ToString() == "True")
                    iSDHCPRunning = true;
            }

            objMC.Dispose(); objMC = null;
            objMOC.Dispose(); objMOC = null;

            return iSDHCPRunning;
        }

        /// <summary>
        /// Calls EnableDHCP on each matching adapter and logs any exception per adapter. The
        /// method's return status is not examined.
        /// </summary>
        public static void ConfigureDHCP()
        {
            ManagementClass objMC = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection objMOC = objMC.GetInstances();
            foreach (ManagementObject objMO in objMOC)
            {
                if (IsValidLANCard(objMO) == false)
                    continue;

                try
                {
                    objMO.InvokeMethod("EnableDHCP", null, null);
                }
                catch (Exception ex)
                {
                    Global.WriteLine("InstallUpdates|Unable to Set DHCP : " + ex.Message);

                }
            }
            objMC.Dispose(); objMC = null;
            objMOC.Dispose(); objMOC = null;

            // A fixed one-second pause after all adapters are switched, before control returns to
            // the caller.
            System.Threading.Thread.Sleep(1000);
        }

        /// <summary>
        /// Runs only when all four required keys are present; a present but empty value still
        /// passes this check and is sent to WMI as given. The adapter is updated in three steps:
        /// gateway, then IP address and mask, then DNS.
        /// </summary>
        public static void ConfigureStatic()
        {
            if (Global.SysParam["PlayerStaticIP"] != null
                && Global.SysParam["PlayerSubNetMask"] != null 
                && Global.SysParam["Gateway"] != null 
                && Global.SysParam["DNSIP"] != null)
            {
                ManagementClass objMC = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection objMOC = objMC.GetInstances();
                foreach (ManagementObject objMO in objMOC)
                {
                    if (IsValidLANCard(objMO) == false)
                        continue;

                    try
                    {
                        ManagementBaseObject newGateway = null;
                        newGateway = objMO.GetMethodParameters("SetGateways");
                        newGateway["DefaultIPGateway"] = new string[] { Global.SysParam["Gateway"] };
                        objMO.InvokeMethod("SetGateways", newGateway, null);
                        newGateway = null;

                        ManagementBaseObject newIP = null;
                        newIP = objMO.GetMethodParameters("EnableStatic");
                        newIP["IPAddress"] = new string[] { Global.SysParam["PlayerStaticIP"] };
                        newIP["SubnetMask"] = new string[] { Global.SysParam["PlayerSubNetMask"] };
                        objMO.InvokeMethod("EnableStatic", newIP, null);
                        newIP = null;

                        //Set DNS.
                        ManagementBaseObject newDNS = null;
                        newDNS = objMO.GetMethodParameters("SetDNSServerSearchOrder");
                        newDNS["DNSServerSearchOrder"] = String.IsNullOrEmpty(Global.SysParam["SecondaryDNSIP"]) ? new string[] { Global.SysParam["DNSIP"] } : new string[] { Global.SysParam["DNSIP"], Global.SysParam["SecondaryDNSIP"] };
                        objMO.InvokeMethod("SetDNSServerSearchOrder", newDNS, null);
                        newDNS = null;


                    }
                    catch (Exception ex)
                    {
                        Global.WriteLine("InstallUpdates|Unable to Set Static IP Information: " + ex.Message);

                    }
                }
                objMOC.Dispose(); objMOC = null;
                objMC.Dispose(); objMC = null;
            }









        }

        /// <summary>
        /// Overwrites the network keys from each matching adapter, so with several matches the last
        /// one wins; with none, SysParam is left untouched. Each key is reset to "" before it is
        /// read, so a missing WMI value never leaves an old entry behind. Only the first entry of
        /// each array is kept.
        /// </summary>
        public static void ReadNetworkParamByWMIObject()
        {
            ManagementClass objMC = new ManagementClass("Win32_NetworkAdapterConfiguration");
            if (objMC == null)
                return;

            ManagementObjectCollection objMOC = objMC.GetInstances();
            foreach (ManagementObject objMO in objMOC)
            {

                if (IsValidLANCard(objMO) == false)
                    continue;

                Global.SysParam["PlayerStaticIP"] = "";
                if (objMO["IPAddress"] != null)
                {
                    string[] IPAddressArr = (string[])objMO["IPAddress"];
                    if (IPAddressArr.Length != 0)
                        Global.SysParam["PlayerStaticIP"] = IPAddressArr[0];
                    IPAddressArr = null;
                }

                Global.SysParam["PlayerSubNetMask"] = "";
                if (objMO["IPSubnet"] != null)
                {
                    string[] IPSubnetArr = (string[])objMO["IPSubnet"];
                    if (IPSubnetArr.Length != 0)
                        Global.SysParam["PlayerSubNetMask"] = IPSubnetArr[0];
                    IPSubnetArr = null;
                }

                Global.SysParam["Gateway"] = "";
                if (objMO["DefaultIPGateway"] != null)
                {
                    string[] DefaultIPGatewayArr = (string[])objMO["DefaultIPGateway"];
                    if (DefaultIPGatewayArr.Length != 0)
                        Global.SysParam["Gateway"] = DefaultIPGatewayArr[0];
                    DefaultIPGatewayArr = null;
                }

                Global.SysParam["DNSIP"] = "";
                Global.SysParam["SecondaryDNSIP"] = "";
                if (objMO["DNSServerSearchOrder"] != null)
                {
                    string[] DNSServerSearchOrderArr = (string[])objMO["DNSServerSearchOrder"];
                    if (DNSServerSearchOrderArr.Length != 0)
                        Global.SysParam["DNSIP"] = DNSServerSearchOrderArr[0];
                    if (DNSServerSearchOrderArr.Length > 1)
                        Global.SysParam["SecondaryDNSIP"] = DNSServerSearchOrderArr[1];
                    DNSServerSearchOrderArr = null;
                }


                // Defaults to DHCP when the property is absent; a present value other than "True"
                // means STATICIP.
                Global.SysParam["NetworkType"] = "DHCP";
                if (objMO["DHCPEnabled"] != null)
                {
                    string NetworkType = "STATICIP";
                    if (objMO["DHCPEnabled"].ToString() == "True")
                        NetworkType = "DHCP";


                    Global.SysParam["NetworkType"] = NetworkType;
                }

								//clear proxy ip and port
                Global.SysParam["ProxyIP"] = "";
                Global.SysParam["ProxyPort"] = "";
            }

            objMOC.Dispose(); objMOC = null;
            objMC.Dispose(); objMC = null;

        }

        /// <summary>
        /// An adapter matches when its colon-free MAC occurs inside Global.SerialNumber, so a value
        /// such as "001A2B3C4D5E-Q7W2KX" matches the adapter with MAC 00:1A:2B:3C:4D:5E. Adapters
        /// without a MAC never match.
        /// </summary>
        private static bool IsValidLANCard(ManagementObject objMO)
        {
            if (objMO["MacAddress"] != null)
            {
                String MacAddress = objMO["MacAddress"].ToString();
                MacAddress = MacAddress.Replace(":", "");
                if (Global.SerialNumber.Contains(MacAddress) == true)
                    return true;
            }
            return false;
        }









    }
}
