/*
 * Declares an internal class whose static initializer method, instance constructor and static
 * constructor all have empty bodies and are marked never to be inlined.
 */
using System.Runtime.CompilerServices;

namespace Bootstrap
{
	internal class StartupHelper
	{
		private static bool isInitialized;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Initialize()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public StartupHelper()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static StartupHelper()
		{
		}
	}

}
