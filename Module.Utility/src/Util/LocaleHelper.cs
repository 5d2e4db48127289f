/*
 * Sets the current thread's UI culture from a per-user registry value, a locale passed by the
 * caller, or the configured default. It also reads and stores that registry value. Both
 * InitializeCultures overloads end in SetCurrentThreadCulture, which ignores empty names.
 * GetCurrentUiCulture and SetCurrentUiCulture use the same key and the same "Culture" value name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.Win32;

namespace Module.Utility.Util
{
    public static class LocaleHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<string, string> GetSupportedLanguages()
        {
            return ConfigurationMetaData.SupportedLanguages;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitializeCultures()
        {
            // Opens the current user's product key read-only. The result is null when the key does
            // not exist, and the configured default culture is used in that case.
            RegistryKey rkApp = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Briradex\\nMobileAccess\\5.1\\nMobileAccess");
            if (rkApp != null)
            {
                // A missing "Culture" value reads as "", so a key that exists without the value
                // leaves the UI culture unchanged rather than falling back to the default.
                SetCurrentThreadCulture((string)(rkApp.GetValue("Culture", "") ?? string.Empty));
            }
            else
            {
                SetCurrentThreadCulture(ConfigurationMetaData.DeafaultCulture);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitializeCultures(string locale)
        {
            var removeableLocale = locale;
            // Both null and "" are replaced by the configured default before the culture is
            // applied.
            if (string.IsNullOrEmpty(locale))
            {
                removeableLocale = ConfigurationMetaData.DeafaultCulture;
            }

            SetCurrentThreadCulture(removeableLocale);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetCurrentThreadCulture(string locale)
        {
            // A null or empty name is skipped, so the thread keeps its current UI culture. Only
            // CurrentUICulture is set, never CurrentCulture.
            if (!string.IsNullOrEmpty(locale))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(locale);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCurrentUiCulture()
        {
            // The result starts as the thread's IETF tag, for example "en-US". That tag is
            // returned when the key or value is absent.
            string currentCuluture = CultureInfo.CurrentUICulture.IetfLanguageTag;
            // Any failure while reading the registry is swallowed, and the thread's culture tag is
            // returned instead.
            try
            {
                var regProductKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Briradex\\nMobileAccess\\5.1\\nMobileAccess");
                if (regProductKey != null)
                {
                    var value = regProductKey.GetValue("Culture", "");
                    if (value != null && !String.IsNullOrEmpty((string)value))
                    {
                        currentCuluture = (string)value;
                    }
                }
            }
            catch (Exception)
            {
            }

            return currentCuluture;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetCurrentUiCulture(string selectedLang)
        {
            // CreateSubKey opens the key for writing, creating it first if it is missing.
            RegistryKey rkAppCreate = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Briradex\\nMobileAccess\\5.1\\nMobileAccess");
            if (rkAppCreate != null)
            {
                string existingValue = (string)(rkAppCreate.GetValue("Culture", "") ?? string.Empty);
                // Writes only when a non-null language differs from the stored string by ordinal
                // comparison, so repeating the same selection leaves the registry untouched.
                if (selectedLang != null && !existingValue.Equals(selectedLang))
                {
                    rkAppCreate.SetValue("Culture", selectedLang, RegistryValueKind.String);
                }
            }
        }
    }
}
