/*
 * Exposes web endpoints that read a URL-encoded form body from the input stream, work on users,
 * tasks, groups or settings through repositories and a host proxy, and return a stream built by
 * PrepareResponse. The XML endpoints build an XmlDocument, add result or Error elements under one
 * root, serialize it indented, and mark the response as XML when a WCF web context exists.
 * Token-checked endpoints call IsSessionAuthenticated first. A failure throws into that method's
 * own catch, which turns it into a generic Error element. GetDateFormat, GetServerInfo and
 * GetFirstDayofWeek instead return plain text, with a fixed fallback value when something throws.
 */
using Module.Utility.Resources;
using Module.Utility.Util;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Infastructure.Interfaces;
using NCheck.Infastructure.Interfaces.Repositories;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Text;
using System.Web;
using System.Xml;

namespace NCheck.Infastructure.Service
{
	public partial class LocalWebHostingService : IWebHostingService
	{
		/// <summary>
		/// Changes a user's password using the form fields empNO, currentPassword, newPassword,
		/// confirmedPassword and token. The reply is a ResultData1 document holding a Success or
		/// Error element. Passwords are stored as the UTF-8 bytes of GetMd5Sum of the trimmed text,
		/// so checks compare those bytes, never plain text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Stream SavePassword(Stream input)
		{
			StringBuilder result = new StringBuilder();

			XmlDocument xmlDoc = new XmlDocument();
			XmlElement xmlRoot = xmlDoc.CreateElement("ResultData1");
			xmlDoc.AppendChild(xmlRoot);

			#region BODY

			try
			{
				// The reader is closed after the whole body is read, and closing a StreamReader
				// also closes the input stream it wraps.
				StreamReader reader = new StreamReader(input);
				string inputStr = reader.ReadToEnd();
				reader.Close();
				// ParseQueryString decodes the body as name=value pairs joined by '&', and a field
				// that is absent reads as null.
				NameValueCollection nvc = HttpUtility.ParseQueryString(inputStr);
				//Take the vaules from the Post request
				string empNO = nvc["empNO"];
				string currentPassword = nvc["currentPassword"];
				string newPassword = nvc["newPassword"];
				string confirmedPassword = nvc["confirmedPassword"];
				string token = nvc["token"];

				try
				{
					// empNO is looked up as the user name. A null result takes the ErrorOccurred
					// branch at the end, not InvalidPassword.
					User resultUser = userRepository.GetUserByUserName(empNO);
					if (resultUser != null)
					{
						// Validate the current password, if valid save the password
						bool validCurrentPassword = false;
						// Trim runs before hashing, so ' abc ' and 'abc' give the same bytes. A
						// missing currentPassword makes Trim throw, which the inner catch reports
						// as ErrorOccurred.
						byte[] encryptedPassword = System.Text.Encoding.UTF8.GetBytes(GetMd5Sum(currentPassword.Trim()));
						List<IdentificationRecord> passwords = userRepository.GetIdentificationRecords(resultUser.UserId, false, IdentificationType.Password).ToList();

						// If user dont have password, only a logged-in session may set one
						if (passwords == null || passwords.Count == 0)
						{
							// With no stored password there is nothing to compare against, so a
							// valid session token alone permits setting the first one. The
							// currentPassword field must still be present, because it is hashed
							// above.
							validCurrentPassword = IsSessionAuthenticated(token, token);
						}
						else
						{
							validCurrentPassword = false;

							foreach (IdentificationRecord item in passwords)
							{
								// One matching record is enough, and the loop stops at the first
								// byte-for-byte match.
								if (encryptedPassword.SequenceEqual(item.IdentificationValue))
								{
									validCurrentPassword = true;
									break;
								}
							}
						}

						if (validCurrentPassword)
						{
							// Confirm that the password has been entered
							if (string.IsNullOrEmpty(newPassword))
							{
								XmlElement errorElement = xmlDoc.CreateElement("Error");
								XmlAttribute errorAtt = xmlDoc.CreateAttribute("Outcome");
								errorAtt.InnerText = "False";
								errorElement.Attributes.Append(errorAtt);
								xmlRoot.AppendChild(errorElement);
								errorElement.InnerText = Resources.InvalidPassword;
							}
							else
							{
								// Confirm if the confirm password is entered correctly.
								if (newPassword.Equals(confirmedPassword))
								{
									// Save the new password in place of the old ones.
									userRepository.RemoveIdentificationRecordsType(resultUser.UserId, (int)IdentificationType.Password);
									// The confirmation was compared untrimmed and case-sensitive
									// before this step. So 'abc ' against 'abc' is rejected, even
									// though both would hash the same after Trim.
									byte[] encryptedNewPassword = System.Text.Encoding.UTF8.GetBytes(GetMd5Sum(newPassword.Trim()));
									IdentificationRecord idRecord = new IdentificationRecord
									{
										Id = Int64.Parse("-1"),
										UserId = resultUser.UserId,
										IdType = IdentificationType.Password,
										IdentificationValue = encryptedNewPassword
									};
									// The old password records are removed just before this add,
									// so the new hash is not stored beside them.
									userRepository.AddIdentificationRecords(new List<IdentificationRecord>() { idRecord });

									XmlElement successElement = xmlDoc.CreateElement("Success");
									successElement.InnerText = "False";
									xmlRoot.AppendChild(successElement);
									successElement.InnerText = Resources.SuccessfullySaved;
								}
								else
								{
									XmlElement errorElement = xmlDoc.CreateElement("Error");
									XmlAttribute errorAtt = xmlDoc.CreateAttribute("Outcome");
									errorAtt.InnerText = "False";
									errorElement.Attributes.Append(errorAtt);
									xmlRoot.AppendChild(errorElement);
									errorElement.InnerText = Resources.ConfirmPass;
								}
							}
						}
						else
						{
							XmlElement errorElement = xmlDoc.CreateElement("Error");
							XmlAttribute errorAtt = xmlDoc.CreateAttribute("Outcome");
							errorAtt.InnerText = "False";
							errorElement.Attributes.Append(errorAtt);
							xmlRoot.AppendChild(errorElement);
							errorElement.InnerText = Resources.InvalidPassword;
						}
					}
					else
					{
						XmlElement errorElement = xmlDoc.CreateElement("Error");
						XmlAttribute errorAtt = xmlDoc.CreateAttribute("Outcome");
						errorAtt.InnerText = "False";
						errorElement.Attributes.Append(errorAtt);
						xmlRoot.AppendChild(errorElement);
						errorElement.InnerText = Resources.ErrorOccurred;
					}
				}
				catch (Exception exception)
				{
					// This inner catch covers lookup, hashing and repository failures, while the
					// outer catch covers reading and parsing the body. Both write the same
					// ErrorOccurred element and log entry.
					XmlElement errorElement = xmlDoc.CreateElement("Error");
					XmlAttribute errorAtt = xmlDoc.CreateAttribute("Outcome");
					errorAtt.InnerText = "False";
					errorElement.Attributes.Append(errorAtt);
					xmlRoot.AppendChild(errorElement);
					errorElement.InnerText = Resources.ErrorOccurred;
					string logMessage = string.Format("{0}--> {1},{2}", GetType().Name, MethodBase.GetCurrentMethod().Name, "Error occurs obtaining a contact.");
					NLogger.GetLogger(ModuleName.Service).LogError(logMessage, exception);
				}
			}
			catch (Exception exception)
			{
				XmlElement errorElement = xmlDoc.CreateElement("Error");
				XmlAttribute errorAtt = xmlDoc.CreateAttribute("Outcome");
				errorAtt.InnerText = "False";
				errorElement.Attributes.Append(errorAtt);
				xmlRoot.AppendChild(errorElement);
				errorElement.InnerText = Resources.ErrorOccurred;
				string logMessage = string.Format("{0}--> {1},{2}", GetType().Name, MethodBase.GetCurrentMethod().Name, "Error occurs obtaining a contact.");
				NLogger.GetLogger(ModuleName.Service).LogError(logMessage, exception);
			}

			#endregion BODY

			// The XmlWriter is disposed before the StringWriter is read so that its buffered
			// output is flushed into the string.
			using (StringWriter stringWritter = new StringWriter())
			{
				XmlWriterSettings settings = new XmlWriterSettings
				{
					Indent = true
				};

				using (XmlWriter writter = XmlWriter.Create(stringWritter, settings))
				{
					xmlDoc.WriteTo(writter);
				}

				result.Append(stringWritter);
			}

			// WebOperationContext.Current is null when the method runs outside a WCF web request,
			// so the content type is set only when such a response exists.
			if (WebOperationContext.Current != null)
			{
				WebOperationContext.Current.OutgoingResponse.ContentType = "Text/xml";
			}

			return PrepareResponse(result.ToString());
		}

		/// <summary>
		/// After the token passes IsSessionAuthenticated, lists the tasks attached to customer "1".
		/// Each becomes a TagPerson element with TaskId and Description attributes, all under one
		/// TagsPerson element.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Stream GetShift(Stream input)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement rootElement = xmlDoc.CreateElement("tns:GetShift", Namespaces.ServiceContractUri);
			xmlDoc.AppendChild(rootElement);

			StringBuilder result = new StringBuilder();
			try
			{
				StreamReader reader = new StreamReader(input);
				string inputStr = reader.ReadToEnd();
				reader.Close();
				NameValueCollection nvc = HttpUtility.ParseQueryString(inputStr);
				//Take the vaules from the Post request
				string token = nvc["token"];
				// A failed session check throws into the catch below, so the caller sees the
				// generic ErrorOccurred text. The SessionExpired message reaches only the logged
				// exception.
				if (!IsSessionAuthenticated(token, token)) throw new UnauthorizedAccessException(Resources.SessionExpired);

				var returnValue = HostProxy.GetAttachedTasksFromCustomer("1");
				var iTagsPersonValue = xmlDoc.CreateElement("TagsPerson");
				rootElement.AppendChild(iTagsPersonValue);
				foreach (TaskWithGroups task in returnValue.ReturnValue)
				{
					var iTagPersonValue = xmlDoc.CreateElement("TagPerson");
					iTagsPersonValue.AppendChild(iTagPersonValue);

					var iTaskId = xmlDoc.CreateAttribute("TaskId");
					// TaskId is written with the invariant culture so its digits do not depend on
					// the server locale.
					iTaskId.InnerText = task.TaskId.ToString(CultureInfo.InvariantCulture);
					iTagPersonValue.Attributes.Append(iTaskId);

					var iDescription = xmlDoc.CreateAttribute("Description");
					iDescription.InnerText = task.Description.ToString(CultureInfo.InvariantCulture);
					iTagPersonValue.Attributes.Append(iDescription);
				}
			}
			catch (Exception exception)
			{
				// If an error happens partway through the loop, the TagPerson elements already
				// added stay in the document and the Error element follows them.
				XmlElement errorElement = xmlDoc.CreateElement("Error");
				XmlAttribute errorAtt = xmlDoc.CreateAttribute("Outcome");
				errorAtt.InnerText = "False";
				errorElement.Attributes.Append(errorAtt);
				rootElement.AppendChild(errorElement);
				errorElement.InnerText = Resources.ErrorOccurred;
				NLogger.GetLogger(ModuleName.Service).LogError(string.Format("{0}--> {1}", GetType().Name, MethodBase.GetCurrentMethod().Name));
				NLogger.GetLogger(ModuleName.Service).LogException(exception);
			}

			using (StringWriter stringWritter = new StringWriter())
			{
				XmlWriterSettings settings = new XmlWriterSettings
				{
					Indent = true
				};

				using (XmlWriter writter = XmlWriter.Create(stringWritter, settings))
				{
					xmlDoc.WriteTo(writter);
				}
				result.Append(stringWritter);
			}

			if (WebOperationContext.Current != null)
			{
				WebOperationContext.Current.OutgoingResponse.ContentType = "Text/xml";
			}

			return PrepareResponse(result.ToString());
		}

		/// <summary>
		/// Uses the same request and response shape as GetShift, but covers the user groups of
		/// customer "1". They are emitted as TagGroup elements with GroupId and Description
		/// attributes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Stream GetAttendanceGroups(Stream input)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement rootElement = xmlDoc.CreateElement("tns:GetAttendanceGroups", Namespaces.ServiceContractUri);
			xmlDoc.AppendChild(rootElement);
			StringBuilder result = new StringBuilder();
			try
			{
				StreamReader reader = new StreamReader(input);
				string inputStr = reader.ReadToEnd();
				reader.Close();
				NameValueCollection nvc = HttpUtility.ParseQueryString(inputStr);
				//Take the vaules from the Post request
				string token = nvc["token"];
				if (!IsSessionAuthenticated(token, token)) throw new UnauthorizedAccessException(Resources.SessionExpired);
				var allGroups = HostProxy.GetUserGroupRangeByCustomerId("1", -1, -1);
				// A group counts here only when it has no task ids, so any group linked to a task
				// is left out of the list.
				var attendanceGroups = allGroups.ReturnValue.Where(g => g.TaskIds.Count == 0);

				var iTagsGroupValue = xmlDoc.CreateElement("TagsGroup");
				rootElement.AppendChild(iTagsGroupValue);
				foreach (UserGroupWithTasks task in attendanceGroups)
				{
					var iTagGroupValue = xmlDoc.CreateElement("TagGroup");
					iTagsGroupValue.AppendChild(iTagGroupValue);

					var iGroupId = xmlDoc.CreateAttribute("GroupId");
					iGroupId.InnerText = task.UserGroupId.ToString();
					iTagGroupValue.Attributes.Append(iGroupId);

					var iDescription = xmlDoc.CreateAttribute("Description");
					iDescription.InnerText = task.Name;
					iTagGroupValue.Attributes.Append(iDescription);
				}
			}
			catch (Exception exception)
			{
				XmlElement errorElement = xmlDoc.CreateElement("Error");
				XmlAttribute errorAtt = xmlDoc.CreateAttribute("Outcome");
				errorAtt.InnerText = "False";
				errorElement.Attributes.Append(errorAtt);
				rootElement.AppendChild(errorElement);
				errorElement.InnerText = Resources.ErrorOccurred;
				NLogger.GetLogger(ModuleName.Service).LogError(string.Format("{0}--> {1}", GetType().Name, MethodBase.GetCurrentMethod().Name));
				NLogger.GetLogger(ModuleName.Service).LogException(exception);
			}

			using (StringWriter stringWritter = new StringWriter())
			{
				XmlWriterSettings settings = new XmlWriterSettings
				{
					Indent = true
				};

				using (XmlWriter writter = XmlWriter.Create(stringWritter, settings))
				{
					xmlDoc.WriteTo(writter);
				}
				result.Append(stringWritter);
			}

			if (WebOperationContext.Current != null)
			{
				WebOperationContext.Current.OutgoingResponse.ContentType = "Text/xml";
			}

			return PrepareResponse(result.ToString());
		}

		/// <summary>
		/// Checks an admin credential by asking the host to log in the fixed login name TCM.Admin
		/// as CustomerAdmin for customer 1, using one identification pair of the given type and
		/// value. Returns true only when the returned status is AuthenticationSuccess. A null
		/// ReturnValue, any other status or an exception gives false, and exceptions are logged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateAdminUser(string userName, IdentificationType idtype, byte[] encryptedValue)
		{
			try
			{
				IdentificationTypeValuePair idPair = new IdentificationTypeValuePair
				{
					PeripheralId = -1,
					IdType = idtype,
					IdentificationValue = encryptedValue
				};
				List<IdentificationTypeValuePair> idPairs = new List<IdentificationTypeValuePair>();
				idPairs.Add(idPair);
				User user = new User
				{
					LoginName = "TCM.Admin"
				};
				var result = HostProxy.WebAdminLogin(1.ToString(CultureInfo.InvariantCulture), APP_ID, UserGroupRole.CustomerAdmin, DateTime.Now.ToLocalTime(), user, idPairs);
				if (result.ReturnValue != null)
				{
					if (result.Code == ReturnCode.Ok || !string.IsNullOrEmpty(result.ReturnValue.Status.ToString()))
					{
						if (result.ReturnValue.Status == UserGroupRoleBasedLoginStatusCode.AuthenticationSuccess)
						{
							return true;
						}
						else
						{
							return false;
						}
					}
				}
			}
			catch (Exception ex)
			{
				NLogger.GetLogger(ModuleName.Service).LogError(String.Format("{0}--> {1}", this.GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name));
				NLogger.GetLogger(ModuleName.Service).LogException(ex);
			}
			return false;
		}

		/// <summary>
		/// Returns, as plain text, the short date pattern of the culture named by the cultureInfo
		/// field, after the substitutions below.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Stream GetDateFormat(Stream input)
		{
			StringBuilder result = new StringBuilder();

			try
			{
				StreamReader reader = new StreamReader(input);
				string inputStr = reader.ReadToEnd();
				reader.Close();
				NameValueCollection nvc = HttpUtility.ParseQueryString(inputStr);
				//Take the vaules from the Post request
				string cultureInfo = nvc["cultureInfo"];

				string dateFormat = string.Empty;
				// A missing (null) or unknown culture name makes the CultureInfo constructor
				// throw, which sends the method to the fixed fallback pattern.
				dateFormat = new CultureInfo(cultureInfo).DateTimeFormat.ShortDatePattern;

				// dd MMM yyyy or dd MM yyyy
				if (dateFormat.Contains(@"dd MMMM yyyy"))
				{
					dateFormat = dateFormat.Replace(@"dd MMMM yyyy", "dd MM yyyy");
				}
				else if (dateFormat.Contains("dddd dd MMMM yyyy"))
				{
					dateFormat = dateFormat.Replace("dddd dd MMMM yyyy", "date MMM yyyy");
				}

				// M/d/yy or dd/MM/yy?
				if (dateFormat.Contains("M/d/yy"))
				{
					dateFormat = dateFormat.Replace("M/d/yy", "dd/MM/yy");
				}
				else if (dateFormat.Contains(@"dd-MM-yy"))
				{
					dateFormat = dateFormat.Replace(@"dd-MM-yy", "dd.MM.yy");
				}
				else if (dateFormat.Contains("dd/MM/yy"))
				{
					dateFormat = dateFormat.Replace("dd/MM/yy", "dd.MM.yy");
				}
				else if (dateFormat.Contains("dd.MM.yy"))
				{
					dateFormat = dateFormat.Replace("dd.MM.yy", "-MM/dd/yy");
				}

				// M/d/yyyy or dd/MM/yyyy?
				if (dateFormat.Contains("M/d/yyyy"))
				{
					dateFormat = dateFormat.Replace("M/d/yyyy", "dd/MM/yyyy");
				}
				else if (dateFormat.Contains("dd/MM/yyyy"))
				{
					dateFormat = dateFormat.Replace("dd/MM/yyyy", "dd.MM.yyyy");
				}

				// Each of the three if/else chains applies at most one Replace. The chains run in
				// order, and each later chain tests the text the earlier ones produced.
				result.Append(dateFormat);
			}
			catch (Exception)
			{
				// Any exception, including a bad or missing culture name, yields this fixed
				// pattern rather than an error response.
				result.Append("dd-MM/yyyy");
			}

			return PrepareResponse(result.ToString());
		}

		/// <summary>
		/// Reports the name of the culture from GetUserPreferredCulture as plain text, falling back
		/// to en-US if obtaining it throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Stream GetServerInfo()
		{
			StringBuilder result = new StringBuilder();

			try
			{
				string culture = GetUserPreferredCulture().Name;
				result.Append(culture);
			}
			catch (Exception)
			{
				result.Append("en-US");
			}

			return PrepareResponse(result.ToString());
		}

		/// <summary>
		/// Returns the STARTDAYOFWEEK setting value as plain text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Stream GetFirstDayofWeek()
		{
			StringBuilder result = new StringBuilder();

			// firstTaskId is cached in an instance field. While it is -1, each call looks up the
			// first task, and once a task is found later calls skip the lookup. With no tasks the
			// field stays -1 and the lookup repeats on the next call.
			if (firstTaskId == -1)
			{
				var tasks = taskRepository.GetRangeById(0, 1).ToList();
				if (tasks.Count > 0)
				{
					firstTaskId = tasks[0].TaskId;
				}

			}

			try
			{
				IList<DbSetting> settings = settingsRepository.GetSettingByKeys(1, -1, string.Empty, SettingsEnum.STARTDAYOFWEEK.ToString());
				// The value is returned only when exactly one setting matches, so none or several
				// leave the body empty. 'False' is returned only when the lookup throws.
				if (settings != null && settings.Count == 1)
				{
					result.Append(settings[0].SettingsValue);
				}
			}
			catch (Exception)
			{
				result.Append("False");
			}

			return PrepareResponse(result.ToString());
		}

		/// <summary>
		/// Returns the user group report for an admin session. When the admin check fails, it
		/// returns an Error element followed by a TagSummary.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Stream GetUsers(Stream input)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement rootElement = xmlDoc.CreateElement("tns:GetUsers", Namespaces.ServiceContractUri);
			xmlDoc.AppendChild(rootElement);

			StringBuilder result = new StringBuilder();

			#region Range Check

			try
			{
				StreamReader reader = new StreamReader(input);
				string inputStr = reader.ReadToEnd();
				reader.Close();
				NameValueCollection nvc = HttpUtility.ParseQueryString(inputStr);
				//Take the vaules from the Post request
				string startPos = nvc["startPos"];
				string adminName = nvc["adminName"];
				// Convert.ToBoolean gives false for a missing field and throws for text other than
				// true or false. That exception ends in the ErrorOccurred response.
				bool matchComparison = Convert.ToBoolean(nvc["matchComparison"]);
				string keyword = nvc["keyword"];
				string cultureInfo = nvc["cultureInfo"];
				string token = nvc["token"];
				// Two session checks run: first the token itself, then the key formed by prefixing
				// TCM.Admin to adminName. The report is built only when both pass.
				if (!IsSessionAuthenticated(token, token)) throw new UnauthorizedAccessException(Resources.SessionExpired);
				// A missing or unknown cultureInfo throws here and ends in the ErrorOccurred
				// response.
				CultureInfo culture = new CultureInfo(cultureInfo);
				if (culture == null)
				{
					culture = GetUserPreferredCulture();
				}

				if (IsSessionAuthenticated("TCM.Admin" + adminName, adminName))
				{
					// On success the stream from GetUserGroupsXMLReport is returned directly, with
					// xmlDoc and rootElement passed to it. The serialization and content-type
					// steps at the end of this method are then skipped.
					return GetUserGroupsXMLReport(matchComparison, keyword, xmlDoc, rootElement, startPos, culture);
				}
				else
				{
					//Invalid user authentication
					XmlElement errorElement = xmlDoc.CreateElement("Error");
					XmlAttribute errorAtt = xmlDoc.CreateAttribute("Outcome");
					errorAtt.InnerText = "False";
					errorElement.Attributes.Append(errorAtt);
					rootElement.AppendChild(errorElement);
					errorElement.InnerText = Resources.SessionExpired;

					XmlElement summaryElement = xmlDoc.CreateElement("TagSummary");
					// TagSummary carries the InvalidSession return code name, passed through
					// PtrToStringUni.
					summaryElement.InnerText = PtrToStringUni(ReturnCode.InvalidSession.ToString());
					rootElement.AppendChild(summaryElement);
				}
			}
			catch (Exception exception)
			{
				XmlElement errorElement = xmlDoc.CreateElement("Error");
				XmlAttribute errorAtt = xmlDoc.CreateAttribute("Outcome");
				errorAtt.InnerText = "False";
				errorElement.Attributes.Append(errorAtt);
				rootElement.AppendChild(errorElement);
				errorElement.InnerText = Resources.ErrorOccurred;
				NLogger.GetLogger(ModuleName.Service).LogError(string.Format("{0}--> {1}", GetType().Name, MethodBase.GetCurrentMethod().Name));
				NLogger.GetLogger(ModuleName.Service).LogException(exception);
			}

			#endregion Range Check

			using (StringWriter stringWritter = new StringWriter())
			{
				XmlWriterSettings settings = new XmlWriterSettings
				{
					Indent = true
				};

				using (XmlWriter writter = XmlWriter.Create(stringWritter, settings))
				{
					xmlDoc.WriteTo(writter);
				}
				result.Append(stringWritter);
			}

			if (WebOperationContext.Current != null)
			{
				WebOperationContext.Current.OutgoingResponse.ContentType = "Text/xml";
			}

			return PrepareResponse(result.ToString());
		}
	}
}
