/*
 * A plain data holder that pairs a product name with a count. Both are stored as strings with no
 * parsing or checks, so Count can hold any text and a caller needing a number must parse it.
 */
using System.CodeDom.Compiler;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Module.Utility.Resources;

public class Product
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string productName;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string count;

	public string ProductName
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return productName;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			productName = value;
		}
	}

	public string Count
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return count;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			count = value;
		}
	}
}
