/*
 * Wraps a native template-matching library in a managed class. The constructor starts the native
 * side with a linking type chosen from configuration. Templates are then added or removed per user
 * id, and identification or scoring calls pass a probe template plus a far value and turn the
 * native integer codes into managed results. Add and remove calls share one lock, while
 * identification and scoring run without it. A no-license code from either identification call
 * starts a request for server licenses, and Dispose releases the native side once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Module.Utility;
using Module.Utility.Util;
using NCheck.Core.Util;
using NCheck.Core.Model;

namespace NCheck.Infastructure.Util
{
    public partial class TemplateMatcher : IDisposable
    {
        /// <summary>
        /// Set after the first Dispose so that NativeRelease is not called a second time.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Serializes the add and remove calls. Identify, GetMatchingTemplateIdsWithScore and
        /// GetMatchingScore do not take this lock.
        /// </summary>
        private readonly object syncRoot;

        /// <summary>
        /// Each native call passes a byte array together with its length as a uint, so the length
        /// must match the array.
        /// </summary>
        [DllImport("LocalMatcher.dll", EntryPoint = "Initialize", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr NativeInitialize(int linkingType);

        [DllImport("LocalMatcher.dll", EntryPoint = "Release", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeRelease();

        [DllImport("LocalMatcher.dll", EntryPoint = "AddTemplate", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeAddTemplate(int userId, uint templateLength, byte[] template);

        [DllImport("LocalMatcher.dll", EntryPoint = "RemoveTemplate", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeRemoveTemplate(int userId);

        [DllImport("LocalMatcher.dll", EntryPoint = "RemoveAllTemplates", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeRemoveAllTemplates();

        [DllImport("LocalMatcher.dll", EntryPoint = "IdentifySingle", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeIdentifySingle(uint templateLength, byte[] template, int far, int[,] userIds, int maxCount);

        [DllImport("LocalMatcher.dll", EntryPoint = "GetMatchingTemplateIdsWithScore", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeGetMatchingTemplateIdsWithScore(uint templateLength, byte[] template, int far, int[,] userIds, int maxCount);

        [DllImport("LocalMatcher.dll", EntryPoint = "AreMarchingTemplates", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeAreMarchingTemplates(uint templateLength, byte[] template, int userId, int far);

        [DllImport("LocalMatcher.dll", EntryPoint = "GetMatchingScore", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NativeGetMatchingScore(uint firstLength, byte[] first, uint secondLength, byte[] second);

        /// <summary>
        /// The linking type is 1 when Dip is in the enabled types and 0 otherwise, the same rule
        /// obtainLicense applies.
        /// </summary>
        public TemplateMatcher()
        {
            this.syncRoot = new object();
            int enabledLinkingType = 0;
            if (Module.Utility.ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Dip))
            {
                enabledLinkingType = 1;
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("The identification type dip is enabled.");
            }
            else
            {
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("The identification type dip is disabled.");
            }

            NativeInitialize(enabledLinkingType);
        }

        /// <summary>
        /// A non-zero native code is only logged, and the call returns normally. Only managed
        /// exceptions are rethrown, for example the NullReferenceException from a null template's
        /// Length.
        /// </summary>
        public void AddTemplate(int userId, byte[] template)
        {


            lock (this.syncRoot)
            {

                try
                {
                    int ret = NativeAddTemplate(userId, (uint)template.Length, template);

                    if (ret != 0)
                    {
                        NLogger.GetLogger(ModuleName.Service).LogError(String.Format("Failed to add template. UserId={0}, Error code={1}", userId, ret));
                    }

                }
                catch (Exception ex)
                {
                    NLogger.GetLogger(ModuleName.Service).LogError("Error while add template native call", ex);
                    throw;
                }

            }
        }

        /// <summary>
        /// Every exception is logged and swallowed, so callers get 0 for a failed call as well as
        /// for a real score of 0.
        /// </summary>
        public int GetMatchingScore(byte[] templateFirst, byte[] templateSecond)
        {
            int matchingScore = 0;
            try
            {

                matchingScore = NativeGetMatchingScore((uint)templateFirst.Length, templateFirst, (uint)templateSecond.Length, templateSecond);

            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("isMarchingTemplates error", ex);
            }

            return matchingScore;

        }

        /// <summary>
        /// Returns at most one id. The array is empty when the native code is an error code, and
        /// the out flags say which case occurred.
        /// </summary>
        public int[] Identify(byte[] template, int far, out bool duplicateUser, out bool noLicense)
        {
            List<int> userIdList = new List<int>();
            duplicateUser = false;
            noLicense = false;
            try
            {
                // Every row is set to -1 beforehand, so the duplicate log below can skip rows the
                // native call left unfilled.
                int[,] uids = new int[50, 2];
                for (int i = 0; i < 50; ++i)
                {
                    uids[i, 0] = -1;
                    uids[i, 1] = -1;
                }

                int userId = NativeIdentifySingle((uint)template.Length, template, far, uids, 50);

                // Any code other than -200, -3, -2, -6 or -7 is returned as the single element,
                // and -1 is included. For example, 42 gives [42] and -1 gives [-1], while -3, -6
                // and -200 go to the final branch and give an empty array.
                if ((userId != -200 && userId != -3 && userId != -2 && userId != -6 && userId != -7) || userId == -1)
                {
                    userIdList.Add(userId);
                }
                else if (userId == -7)
                {
                    duplicateUser = true;
                    NLogger.GetLogger(ModuleName.Service).LogError("==== Same user is found for the template ====");
                    for (int i = 0; i < 50; ++i)
                    {
                        if (uids[i, 0] != -1)
                        {
                            NLogger.GetLogger(ModuleName.Service).LogError($"|userid:{uids[i, 0]},FAR:{uids[i, 1]}");
                        }
                    }
                }
                else
                {
                    // On -2 the method requests licenses but still returns an empty array, so the
                    // caller must retry after checking noLicense.
                    if (userId == -2)
                    {
                        noLicense = true;
                        obtainLicense();
                    }
                    NLogger.GetLogger(ModuleName.Service).LogError("Unprocessed error!" + userId);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured while identify", ex);
                throw;
            }

            return userIdList.ToArray();
        }

        /// <summary>
        /// Exceptions are swallowed here, so a failed license request never replaces the result of
        /// the identification that triggered it.
        /// </summary>
        private void obtainLicense()
        {
            try
            {
                int linkingTypeId = 0;

                if (ConfigurationMetaData.EnabledTypes.Contains(IdentificationType.Dip))
                {
                    linkingTypeId = 1;
                }

                NCheck.Core.Util.LicenseUtil.ObtainServerLicenses(linkingTypeId);
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured while obtainLicense", ex);
            }
        }


        /// <summary>
        /// Returns the 50-row buffer whatever the native code is. Rows the native side did not fill
        /// keep -1 in both columns, so callers must check hasError first.
        /// </summary>
        public int[,] GetMatchingTemplateIdsWithScore(byte[] template, int far, out bool hasError, out bool noLicense)
        {
            noLicense = false;
            int[,] uids = new int[50, 2];
            for (int i = 0; i < 50; ++i)
            {
                uids[i, 0] = -1;
                uids[i, 1] = -1;
            }

            hasError = false;
            try
            {
                int userId = NativeGetMatchingTemplateIdsWithScore((uint)template.Length, template, far, uids, 50);
                // This set of error codes differs from Identify: -1 counts as an error here and -3
                // does not.
                if (userId == -200 || userId == -2 || userId == -6 || userId == -7 || userId == -1)
                {
                    if (userId == -2)
                    {
                        noLicense = true;
                        obtainLicense();
                    }
                    // The code is logged through its StatusOfCheck name. Casting an int with no
                    // matching enum member makes ToString print the number.
                    NLogger.GetLogger(ModuleName.Service).LogInfoMessage("Identify; Template matching failed; reason is" + ((TemplateMatcher.StatusOfCheck)userId).ToString());
                    hasError = true;
                }

            }
            catch (Exception ex)
            {
                hasError = true;
                NLogger.GetLogger(ModuleName.Service).LogError("Exception occured while isMarchingTemplates", ex);
                throw;
            }

            return uids;


        }

        /// <summary>
        /// The native return code is discarded, and only managed exceptions are logged and
        /// rethrown.
        /// </summary>
        public void RemoveTemplates(int userId)
        {
            lock (syncRoot)
            {
                try
                {
                    NativeRemoveTemplate(userId);
                }
                catch (Exception ex)
                {
                    NLogger.GetLogger(ModuleName.Service).LogError("RemoveTemplates error", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs under the same lock as add and remove, with no logging around the native call.
        /// </summary>
        public void RemoveAllMatcherTemplates()
        {
            lock (syncRoot)
            {
                NativeRemoveAllTemplates();
            }
        }


        /// <summary>
        /// Releases the native side only on the first call. Later calls do nothing.
        /// </summary>
        public void Dispose()
        {

            if (this.disposed == false)
            {
                this.Dispose(true);
                this.disposed = true;
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// When disposing is false nothing is released.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                NativeRelease();
            }
        }
    }
}
