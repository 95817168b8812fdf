// Stand-in for Windows WMI (System.Management), only what src/NetworkSettings.cs uses.
// Win32_NetworkAdapterConfiguration rows are this machine's adapters (NetworkInterface).
// InvokeMethod never changes the machine: it appends the request as one line to the file
// named by SOLVORIX_WMI_LOG (else wmi.log in the current folder) and returns ReturnValue 0.
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace System.Management
{
    public class InvokeMethodOptions { }

    public class ManagementBaseObject : IDisposable
    {
        protected readonly Dictionary<string, object> Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        // Null for a property the object does not have.
        public object this[string propertyName]
        {
            get { object v; return Properties.TryGetValue(propertyName, out v) ? v : null; }
            set { Properties[propertyName] = value; }
        }

        internal IEnumerable<KeyValuePair<string, object>> Values { get { return Properties; } }

        public virtual void Dispose() { }
    }

    public class ManagementObject : ManagementBaseObject
    {
        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return new ManagementBaseObject();
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "|" + methodName + "|" + this["Caption"] + "|" + this["MacAddress"];
            if (inParameters != null)
                foreach (KeyValuePair<string, object> p in inParameters.Values)
                    line += "|" + p.Key + "=" + (p.Value is string[] ? string.Join(",", (string[])p.Value) : Convert.ToString(p.Value));
            string log = Environment.GetEnvironmentVariable("SOLVORIX_WMI_LOG");
            File.AppendAllText(string.IsNullOrEmpty(log) ? "wmi.log" : log, line + Environment.NewLine);
            ManagementBaseObject result = new ManagementBaseObject();
            result["ReturnValue"] = 0u;
            return result;
        }
    }

    public class ManagementClass : ManagementObject
    {
        private readonly string ClassName;

        public ManagementClass(string path) { ClassName = path; }

        public ManagementObjectCollection GetInstances()
        {
            if (ClassName != "Win32_NetworkAdapterConfiguration")
                throw new NotSupportedException("Stand-in has no WMI class " + ClassName);
            return new ManagementObjectCollection(NetworkInterface.GetAllNetworkInterfaces().Select(AdapterRow).ToList());
        }

        private static ManagementObject AdapterRow(NetworkInterface ni)
        {
            IPInterfaceProperties ip = ni.GetIPProperties();
            IPv4InterfaceProperties v4 = ip.GetIPv4Properties();
            uint index = (uint)(v4 != null ? v4.Index : 0);
            string[] addresses = ip.UnicastAddresses.Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork).Select(a => a.Address.ToString()).ToArray();
            string[] masks = ip.UnicastAddresses.Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork).Select(a => a.IPv4Mask.ToString()).ToArray();
            string[] gateways = ip.GatewayAddresses.Where(g => g.Address.AddressFamily == AddressFamily.InterNetwork).Select(g => g.Address.ToString()).ToArray();
            string[] dns = ip.DnsAddresses.Where(d => d.AddressFamily == AddressFamily.InterNetwork).Select(d => d.ToString()).ToArray();
            byte[] mac = ni.GetPhysicalAddress().GetAddressBytes();
            bool ipEnabled = ni.OperationalStatus != OperationalStatus.Down && ip.UnicastAddresses.Count > 0;

            // The caller picks a LAN card by words in the caption ("ethernet", "network"...), as Windows names them.
            string kind = ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet ? "Ethernet Adapter"
                : ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? "Wireless Network Adapter"
                : ni.NetworkInterfaceType + " Adapter";
            ManagementObject row = new ManagementObject();
            row["Index"] = index;
            row["Description"] = ni.Name + " " + kind;
            row["Caption"] = "[" + index.ToString("00000000") + "] " + row["Description"];
            // No MAC (loopback, all zeros) is null, as WMI has it for adapters without one.
            row["MacAddress"] = mac.Length == 0 || mac.All(b => b == 0) ? null : string.Join(":", mac.Select(b => b.ToString("X2")));
            row["IPEnabled"] = ipEnabled;
            row["DHCPEnabled"] = (v4 != null && v4.IsDhcpEnabled) || HasDynamicAddress(ni.Name);
            row["IPAddress"] = ipEnabled && addresses.Length > 0 ? addresses : null;
            row["IPSubnet"] = ipEnabled && masks.Length > 0 ? masks : null;
            row["DefaultIPGateway"] = ipEnabled && gateways.Length > 0 ? gateways : null;
            row["DNSServerSearchOrder"] = ipEnabled && dns.Length > 0 ? dns : null;
            return row;
        }

        // Linux: an IPv4 address with a lease lifetime ("dynamic" in `ip addr`) was given by a DHCP client.
        private static bool HasDynamicAddress(string name)
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo("ip", "-o -4 addr show dev " + name) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                using (Process p = Process.Start(psi))
                {
                    string output = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    return output.Contains(" dynamic");
                }
            }
            catch { return false; }
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> Rows;

        internal ManagementObjectCollection(List<ManagementObject> rows) { Rows = rows; }

        public int Count { get { return Rows.Count; } }

        public IEnumerator GetEnumerator() { return Rows.GetEnumerator(); }

        public void Dispose() { }
    }
}
