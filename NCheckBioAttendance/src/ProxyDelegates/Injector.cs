/*
 * Fills the static delegate fields of a type chosen by metadata token, binding each field to the
 * method reference whose row matches the field's row. The static constructor calls the empty
 * Initialize hook and then caches the manifest module, which InjectDelegates needs to resolve
 * tokens.
 */
#pragma warning disable 1591

namespace ProxyDelegates
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    internal class DelegateInjector
    {
        internal static Module manifestModule;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InjectDelegates(int typemdt)
        {
            // 0x2000000 is the TypeDef table prefix, so typemdt is a row number; for example, 5
            // gives token 0x2000005.
            Type type = manifestModule.ResolveType(0x2000000 + typemdt);
            foreach (FieldInfo info in type.GetFields())
            {
                // The field token already carries table 0x04, so adding 0x6000000 gives a
                // table-0x0A MemberRef token with the same row; for example, 0x04000003 becomes
                // 0x0A000003.
                MethodInfo method = (MethodInfo) manifestModule.ResolveMethod(info.MetadataToken + 0x6000000);
                info.SetValue(null, Delegate.CreateDelegate(type, method));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DelegateInjector()
        {
            ProxyRuntime.RuntimeInitializer.Initialize();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static DelegateInjector()
        {
            ProxyRuntime.RuntimeInitializer.Initialize();
            manifestModule = typeof(DelegateInjector).Assembly.ManifestModule;
        }

        internal delegate void ObjectCallback(object o);
    }
}

namespace ProxyRuntime
{
    using System;
    using System.Runtime.CompilerServices;

    internal class RuntimeInitializer
    {
        private static bool initialized;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RuntimeInitializer()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static RuntimeInitializer()
        {
        }
    }
}
