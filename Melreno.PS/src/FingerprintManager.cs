using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace Melreno.PS
{
	/// <summary>
	/// Impronta della macchina che lega la licenza a questo computer.
	/// Le fonti sono quelle presenti qui (machine-id, uuid della scheda, processore, schede di rete, nome host);
	/// GetInfos ne dà i nomi, così la verifica rilegge le stesse fonti.
	/// Versione "1": un solo hash di tutte le fonti; versione "2": un hash per fonte, separati da '-'.
	/// </summary>
	public class FingerprintManager
	{
		private static readonly string[] sourceNames = { "machine-id", "product-uuid", "cpu", "mac", "host" };

		public string Log { get; private set; }

		public string GetFingerprint(string version)
		{
			return GetFingerprint(version, GetInfos());
		}

		public string GetInfos()
		{
			Log = string.Empty;
			return string.Join(",", sourceNames.Where(name => !string.IsNullOrEmpty(ReadSource(name))).ToArray());
		}

		/// <summary>Ritorna l'impronta attuale se quella data è di questa macchina, altrimenti stringa vuota.
		/// Modo standard: tutte le fonti devono coincidere; altrimenti basta più della metà (versione "2").</summary>
		public string ValidateFingerprint(string fingerprint, bool isStandardMode, string infos)
		{
			Log = string.Empty;
			if (string.IsNullOrEmpty(fingerprint) || string.IsNullOrEmpty(infos)) { Log = "Impronta o fonti vuote."; return string.Empty; }
			string[] parts = fingerprint.Split('-');
			string current = GetFingerprint(parts.Length > 1 ? "2" : "1", infos);
			string[] currentParts = current.Split('-');
			if (parts.Length != currentParts.Length) { Log = "Numero di fonti diverso."; return string.Empty; }
			int equal = parts.Where((part, i) => string.Equals(part, currentParts[i], StringComparison.OrdinalIgnoreCase)).Count();
			Log = string.Format("Fonti uguali: {0}/{1}", equal, parts.Length);
			bool isValid = equal == parts.Length || (!isStandardMode && parts.Length > 1 && equal * 2 > parts.Length);
			return isValid ? current : string.Empty;
		}

		private string GetFingerprint(string version, string infos)
		{
			List<string> values = infos.Split(',').Select(name => ReadSource(name.Trim()) ?? string.Empty).ToList();
			if (version == "1") { return Hash(string.Join("\n", values.ToArray()), 32); }
			return string.Join("-", values.Select(value => Hash(value, 8)).ToArray());
		}

		private string ReadSource(string name)
		{
			try
			{
				switch (name)
				{
					case "machine-id": return ReadFirst("/etc/machine-id", "/var/lib/dbus/machine-id");
					case "product-uuid": return ReadFirst("/sys/class/dmi/id/product_uuid");
					case "cpu":
						string cpuinfo = ReadFirst("/proc/cpuinfo");
						if (cpuinfo == null) { return Environment.ProcessorCount.ToString(); }
						// Solo le righe che descrivono il processore, non quelle che cambiano (MHz, bogomips)
						return string.Join(";", cpuinfo.Split('\n').Where(line => line.StartsWith("model name") || line.StartsWith("vendor_id") || line.StartsWith("CPU implementer") || line.StartsWith("CPU part")).Distinct().ToArray()) + ";" + Environment.ProcessorCount;
					case "mac":
						return string.Join(";", NetworkInterface.GetAllNetworkInterfaces()
							.Where(nic => nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet || nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
							// Su Linux solo le schede fisiche: quelle virtuali (ifb, bridge) cambiano indirizzo a ogni avvio
							.Where(nic => !Directory.Exists("/sys/class/net") || Directory.Exists("/sys/class/net/" + nic.Name + "/device"))
							.Select(nic => nic.GetPhysicalAddress().ToString())
							.Where(mac => mac.Length > 0 && mac.Trim('0').Length > 0).OrderBy(mac => mac).ToArray());
					case "host": return Environment.MachineName;
				}
			}
			catch (Exception ex) { Log += name + ": " + ex.Message + " "; }
			return null;
		}

		private static string ReadFirst(params string[] paths)
		{
			foreach (string path in paths)
			{
				if (File.Exists(path))
				{
					string text = File.ReadAllText(path).Trim();
					if (text.Length > 0) { return text; }
				}
			}
			return null;
		}

		private static string Hash(string value, int length)
		{
			using (SHA256 sha = SHA256.Create())
			{
				return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(value))).Replace("-", string.Empty).Substring(0, length);
			}
		}
	}
}
