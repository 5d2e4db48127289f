/*
 * Builds a sorted key string from group ids and appends finger, iris or face records, parsed from
 * serialized bytes, into a Neurotec NTemplate. The template and its container for the modality are
 * created on demand. Each copy method takes the template by ref, so a null template from the
 * caller is replaced by a new one. Failures are caught and logged rather than thrown, so a bad
 * record is skipped.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AutoMapper;
using Module.Utility.Util;
using NCheck.Core.Model;
using Neurotec.Biometrics;

namespace NCheck.Infastructure.Util
{
    public static class MatchingHelper
    {
        /// <summary>
        /// For example, [5, 2, 9] yields "2-5-9-", with a trailing dash. An empty list yields an
        /// empty string, and a null list throws.
        /// </summary>
        public static string GetUserGroupHash(List<long> userGroupIds)
        {
            var builder = new StringBuilder();
            // Sorts in place, so the caller's list is reordered too; equal sets of ids then give
            // the same key.
            userGroupIds.Sort();
            foreach (var userGroupId in userGroupIds)
            {
                builder.Append(userGroupId); builder.Append("-");
            }
            return builder.ToString();
        }
        /// <summary>
        /// Parses the bytes as a finger template and appends only its first record. Further records
        /// are dropped, and an empty template adds nothing. userId and recordId are used only in
        /// the failure log line.
        /// </summary>
        public static void CopyFingerRecord(ref NTemplate template, byte[] identificationValue, long userId = -1, long recordId = -1)
        {
            try
            {
                if (template == null)
                {
                    template = new NTemplate();
                }
                if (template.Fingers == null)
                {
                    template.Fingers = new NFTemplate();
                }

                using (var reCreatedFingerRecord = new NFTemplate(identificationValue))
                {
                    if (reCreatedFingerRecord.Records.Count > 0)
                    {
                        template.Fingers.Records.Add(reCreatedFingerRecord.Records[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                //error ignored
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("User " + userId + " finger record id " + recordId);
            }

        }

        /// <summary>
        /// Unlike the finger and face copies, the bytes are parsed directly as a single iris
        /// record, not as a container template.
        /// </summary>
        public static void CopyIrisRecord(ref NTemplate template, byte[] identificationValue, long userId = -1, long recordId = -1)
        {
            try
            {

                if (template == null)
                {
                    template = new NTemplate();
                }
                if (template.Irises == null)
                {
                    template.Irises = new NETemplate();
                }
                template.Irises.Records.Add(new NERecord(identificationValue));

            }
            catch (Exception ex)
            {
                //error ignored
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("User " + userId + " finger record id " + recordId);
            }
        }
        /// <summary>
        /// Reads the bytes as a full NTemplate and takes only its first face record. Unlike the
        /// finger copy, this method also logs the exception itself.
        /// </summary>
        public static void CopyFaceRecord(ref NTemplate template, byte[] identificationValue, long userId = -1, long recordId = -1)
        {
            try
            {

                if (template == null)
                {
                    template = new NTemplate();
                }
                if (template.Faces == null)
                {
                    template.Faces = new NLTemplate();
                }

                using (var reCreatedFaceRecord = new NTemplate(identificationValue))
                {
                    if (reCreatedFaceRecord.Faces.Records.Count > 0)
                    {
                        template.Faces.Records.Add(reCreatedFaceRecord.Faces.Records[0]);
                    }

                }

            }
            catch (Exception ex)
            {
                //error ignored
                NLogger.GetLogger(ModuleName.Service).LogInfoMessage("User " + userId + " finger record id " + recordId);
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }
    }


}
