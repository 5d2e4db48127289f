/*
 * Gathers diagnostic text about the machine and the licensing state; the class has no fields, so
 * no state is shared between calls. GetOperatingSystemInfo queries WMI for operating-system
 * properties and appends the processor entry from GetProcessorInfo. If the query fails, it first
 * falls back to GetOperatingSystemVersionInfo, which is built from Environment.OSVersion.
 * GetNetVersionFromRegistry walks a registry subtree and lists the versions it finds. IsTrial asks
 * the Neurotec licensing service whether the license is a trial.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Win32;
using Module.Utility.Util;
using Neurotec.Licensing;
using Strings;
using NLogger = Module.Utility.Util.NLogger;

namespace LicenseManager;

public static class Util
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool IsTrial()
	{
		try
		{
			return NLicensingService.IsTrial();
		}
		catch (Exception ex)
		{
			// A failing licensing call is logged under the License module and reported as not a
			// trial, so the exception never reaches callers.
			NLogger.GetLogger(ModuleName.License).LogException(ex);
			return false;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static StringBuilder GetOperatingSystemInfo()
	{
		StringBuilder stringBuilder = new StringBuilder();
		try
		{
			ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(Lookup.bHuXj1eZwj(166));
			// Each returned object adds up to four labelled values, each followed by the separator
			// from Lookup string 314; null properties are skipped rather than printed empty.
			foreach (ManagementObject item in managementObjectSearcher.Get())
			{
				if (item[Lookup.bHuXj1eZwj(240)] != null)
				{
					stringBuilder.Append(Lookup.bHuXj1eZwj(258) + item[Lookup.bHuXj1eZwj(240)] + Lookup.bHuXj1eZwj(314));
				}
				if (item[Lookup.bHuXj1eZwj(320)] != null)
				{
					stringBuilder.Append(Lookup.bHuXj1eZwj(352) + item[Lookup.bHuXj1eZwj(320)] + Lookup.bHuXj1eZwj(314));
				}
				if (item[Lookup.bHuXj1eZwj(424)] != null)
				{
					stringBuilder.Append(Lookup.bHuXj1eZwj(448) + item[Lookup.bHuXj1eZwj(424)] + Lookup.bHuXj1eZwj(314));
				}
				if (item[Lookup.bHuXj1eZwj(522)] != null)
				{
					stringBuilder.Append(Lookup.bHuXj1eZwj(570) + item[Lookup.bHuXj1eZwj(522)] + Lookup.bHuXj1eZwj(314));
				}
			}
		}
		catch (Exception)
		{
			// If the query throws partway, entries already appended stay in the builder and the
			// Environment-based description follows them.
			stringBuilder.Append(GetOperatingSystemVersionInfo());
			stringBuilder.Append(Lookup.bHuXj1eZwj(626));
		}
		// This runs on both paths; when GetProcessorInfo returns null, Append adds nothing.
		stringBuilder.Append(GetProcessorInfo());
		return stringBuilder;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static string GetOperatingSystemVersionInfo()
	{
		Version version = Environment.OSVersion.Version;
		StringBuilder stringBuilder = new StringBuilder();
		// The default name is kept when no case below matches, for example an NT version with
		// Major 10.
		string text = Lookup.bHuXj1eZwj(634);
		if (Environment.OSVersion.Platform == PlatformID.Win32Windows)
		{
			switch (version.Minor)
			{
			case 0:
				text = Lookup.bHuXj1eZwj(662);
				break;
			case 10:
				if (version.Revision.ToString() == Lookup.bHuXj1eZwj(670))
				{
					text = Lookup.bHuXj1eZwj(684);
				}
				else
				{
					text = Lookup.bHuXj1eZwj(696);
				}
				break;
			case 90:
				text = Lookup.bHuXj1eZwj(704);
				break;
			}
		}
		else if (Environment.OSVersion.Platform == PlatformID.Win32NT)
		{
			switch (version.Major)
			{
			case 3:
				text = Lookup.bHuXj1eZwj(712);
				break;
			case 4:
				text = Lookup.bHuXj1eZwj(730);
				break;
			case 5:
				// Major 5 and 6 are each split into Minor 0 versus any other minor; for example,
				// version 6.1 takes the non-zero branch and gets Lookup string 780.
				text = ((version.Minor != 0) ? Lookup.bHuXj1eZwj(758) : Lookup.bHuXj1eZwj(746));
				break;
			case 6:
				text = ((version.Minor != 0) ? Lookup.bHuXj1eZwj(780) : Lookup.bHuXj1eZwj(766));
				break;
			}
		}
		// Puts the chosen name, the full version, the platform, the service pack and the version
		// string into one string, each behind its own label.
		stringBuilder.Append(Lookup.bHuXj1eZwj(786) + text + Lookup.bHuXj1eZwj(826) + Environment.OSVersion.Version.ToString() + Lookup.bHuXj1eZwj(856) + Environment.OSVersion.Platform.ToString() + Lookup.bHuXj1eZwj(888) + Environment.OSVersion.ServicePack.ToString() + Lookup.bHuXj1eZwj(908) + Environment.OSVersion.VersionString.ToString());
		return stringBuilder.ToString();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static StringBuilder GetNetVersionFromRegistry()
	{
		StringBuilder stringBuilder = new StringBuilder();
		List<string> versions = new List<string>();
		using (RegistryKey registryKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, "").OpenSubKey(Lookup.bHuXj1eZwj(952)))
		{
			foreach (string text in registryKey.GetSubKeyNames())
			{
				// Only child keys whose names start with the prefix from Lookup string 1042 are
				// examined.
				if (text.StartsWith(Lookup.bHuXj1eZwj(1042)))
				{
					RegistryKey versionKey = registryKey.OpenSubKey(text);
					string version = (string)versionKey.GetValue(Lookup.bHuXj1eZwj(1048), "");
					string servicePack = versionKey.GetValue(Lookup.bHuXj1eZwj(1066), "").ToString();
					string install = versionKey.GetValue(Lookup.bHuXj1eZwj(1074), "").ToString();
					// Missing values read as empty strings. An empty install value is its own
					// case, and the entry is added with the version alone.
					if (install == "")
					{
						versions.Add(text + Lookup.bHuXj1eZwj(1092) + version);
					}
					else if (servicePack != "" && install == Lookup.bHuXj1eZwj(1100))
					{
						versions.Add(text + Lookup.bHuXj1eZwj(1092) + version + Lookup.bHuXj1eZwj(1106) + servicePack);
					}
					// A child key with its own version value is treated as complete; its nested
					// subkeys are searched only when that value is empty.
					if (version != "")
					{
						continue;
					}
					foreach (string subKeyName in versionKey.GetSubKeyNames())
					{
						RegistryKey subKey = versionKey.OpenSubKey(subKeyName);
						version = (string)subKey.GetValue(Lookup.bHuXj1eZwj(1048), "");
						if (version != "")
						{
							// servicePack is refreshed only when the nested key has a version, so
							// otherwise the parent's value carries into the checks below.
							servicePack = subKey.GetValue(Lookup.bHuXj1eZwj(1066), "").ToString();
						}
						install = subKey.GetValue(Lookup.bHuXj1eZwj(1074), "").ToString();
						if (install == "")
						{
							// Unlike the other two nested cases, this entry is labelled with the
							// parent key's name, not the nested subkey's name.
							versions.Add(text + Lookup.bHuXj1eZwj(1092) + version);
						}
						else if (servicePack != "" && install == Lookup.bHuXj1eZwj(1100))
						{
							versions.Add(Lookup.bHuXj1eZwj(1092) + subKeyName + Lookup.bHuXj1eZwj(1092) + version + Lookup.bHuXj1eZwj(1106) + servicePack);
						}
						else if (install == Lookup.bHuXj1eZwj(1100))
						{
							versions.Add(Lookup.bHuXj1eZwj(1092) + subKeyName + Lookup.bHuXj1eZwj(1092) + version);
						}
					}
				}
			}
		}
		if (versions.Count > 0)
		{
			foreach (string item in versions)
			{
				// Each entry is followed by the separator string; with no matches the builder
				// stays empty.
				stringBuilder.Append(item + Lookup.bHuXj1eZwj(314));
			}
		}
		return stringBuilder;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string GetProcessorInfo()
	{
		// The key is opened read-only; a missing key or missing value yields null instead of an
		// exception.
		RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(Lookup.bHuXj1eZwj(1118), RegistryKeyPermissionCheck.ReadSubTree);
		if (registryKey != null && registryKey.GetValue(Lookup.bHuXj1eZwj(1214)) != null)
		{
			return registryKey.GetValue(Lookup.bHuXj1eZwj(1214)).ToString();
		}
		return null;
	}
}
