/*
 * Holds one process-wide licensing session in static members. Four string lists are public fields,
 * and the activation mode, last error and loaded flag sit behind getter and setter pairs. The
 * static constructor creates the lists, so they are never null unless a caller reassigns them.
 * ClearSession resets the session for reuse.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace LicenseSession;

internal static class LicenseSessionState
{
	public static List<string> SerialNumbers;

	public static List<string> LicenseFiles;

	public static List<string> MachineIds;

	public static List<string> ActivationCodes;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static LicenseManager.ActivationMode activationMode;

	/// <summary>
	/// This starts as null and holds an empty string only after ClearSession has run.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string lastError;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static bool isLicenseLoaded;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static LicenseManager.ActivationMode GetActivationMode()
	{
		return activationMode;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void SetActivationMode(LicenseManager.ActivationMode mode)
	{
		activationMode = mode;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string GetLastError()
	{
		return lastError;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void SetLastError(string error)
	{
		lastError = error;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool GetIsLicenseLoaded()
	{
		return isLicenseLoaded;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void SetIsLicenseLoaded(bool loaded)
	{
		isLicenseLoaded = loaded;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void ClearSession()
	{
		// The lists are emptied in place rather than replaced, so any caller holding a reference
		// to one sees it emptied too. The activation mode is left unchanged.
		SerialNumbers.Clear();
		LicenseFiles.Clear();
		MachineIds.Clear();
		ActivationCodes.Clear();
		SetIsLicenseLoaded(loaded: false);
		SetLastError(string.Empty);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	static LicenseSessionState()
	{
		SerialNumbers = new List<string>();
		LicenseFiles = new List<string>();
		MachineIds = new List<string>();
		ActivationCodes = new List<string>();
	}
}
