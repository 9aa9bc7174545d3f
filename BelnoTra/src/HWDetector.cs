using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace BelnoTra
{
    /// <summary>
    /// Hardware serials of this machine for the licence fingerprint. On Windows they come from WMI;
    /// elsewhere from what the system exposes: the file system id of "/", the serial of the first
    /// physical disk under /sys/block, the processor's identity lines of /proc/cpuinfo. An unreadable
    /// source gives an empty string, which the fingerprint replaces with its placeholder.
    /// </summary>
    public static class HWDetector
    {
        private static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        [DllImport("libc", SetLastError = true)]
        private static extern int statvfs(string path, IntPtr buf);

        public static string GetVolumeSerialNumber()
        {
            if (IsWindows)
                return Wmi("SELECT VolumeSerialNumber FROM Win32_LogicalDisk WHERE DeviceID='" + Path.GetPathRoot(Environment.SystemDirectory).TrimEnd('\\') + "'", "VolumeSerialNumber");
            IntPtr buf = Marshal.AllocHGlobal(256);
            try
            {
                // f_fsid follows eight unsigned longs (or 32-bit counts) in struct statvfs.
                return statvfs("/", buf) == 0 ? Marshal.ReadIntPtr(buf, 8 * IntPtr.Size).ToInt64().ToString("X") : string.Empty;
            }
            catch (Exception) { return string.Empty; }
            finally { Marshal.FreeHGlobal(buf); }
        }

        public static string GetPhysicalDiskSerialNumber()
        {
            if (IsWindows)
                return Wmi("SELECT SerialNumber FROM Win32_PhysicalMedia", "SerialNumber");
            if (!Directory.Exists("/sys/block"))
                return string.Empty;
            // Only block devices backed by a device (not loop, ram or zram) are disks.
            foreach (string disk in Directory.GetDirectories("/sys/block").OrderBy(d => d).Where(d => Directory.Exists(Path.Combine(d, "device"))))
                foreach (string file in new[] { Path.Combine(disk, "serial"), Path.Combine(disk, "device", "serial") })
                    if (File.Exists(file) && File.ReadAllText(file).Trim().Length > 0)
                        return File.ReadAllText(file).Trim();
            return string.Empty;
        }

        public static string GetProcessorSerial()
        {
            if (IsWindows)
                return Wmi("SELECT ProcessorId FROM Win32_Processor", "ProcessorId");
            if (!File.Exists("/proc/cpuinfo"))
                return string.Empty;
            // The first processor's serial where the system has one, else its identity (vendor,
            // family, model, stepping / implementer, variant, part, revision), without speeds.
            string[] keys = { "Serial", "vendor_id", "cpu family", "model", "stepping", "CPU implementer", "CPU variant", "CPU part", "CPU revision" };
            var first = File.ReadAllText("/proc/cpuinfo").Split(new[] { "\n\n" }, StringSplitOptions.None)[0].Split('\n')
                .Select(l => l.Split(new[] { ':' }, 2)).Where(kv => kv.Length == 2 && keys.Contains(kv[0].Trim()))
                .ToDictionary(kv => kv[0].Trim(), kv => kv[1].Trim());
            if (first.ContainsKey("Serial"))
                return first["Serial"];
            return string.Join("-", keys.Where(first.ContainsKey).Select(k => first[k]).ToArray());
        }

        /// <summary>MAC addresses of the physical network adapters, joined by "|".</summary>
        public static string GetMacAddresses()
        {
            return string.Join("|", NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet || nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                .Where(nic => !Directory.Exists("/sys/class/net") || Directory.Exists("/sys/class/net/" + nic.Name + "/device"))
                .Select(nic => nic.GetPhysicalAddress().ToString())
                .Where(mac => mac.Trim('0').Length > 0).Distinct().OrderBy(mac => mac).ToArray());
        }

        private static string Wmi(string query, string property)
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                    foreach (ManagementObject mo in searcher.Get())
                        if (mo[property] != null && mo[property].ToString().Trim().Length > 0)
                            return mo[property].ToString().Trim();
            }
            catch (Exception) { }
            return string.Empty;
        }
    }
}
