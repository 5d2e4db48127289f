using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel.Web;
using System.Text;
using System.Web;
using System.Xml;
using Module.Utility.Resources;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Services;

// The login and user-page operations of IWebHostingService (AdminLogin, UserLogin, UserPage, SaveEmail,
// GetUsersActivites), built on ValidateAdminUser, CreateNewSession, ValidateEmailAddress, GetMd5Sum and
// GetLoginPage: the session they hand out is the one IsSessionAuthenticated checks on the other pages.
namespace NCheck.Infastructure.Service
{
	public partial class LocalWebHostingService
	{
		/// <summary>
		/// Web administrator login: userName and password (form fields); the administrator service checks them
		/// (ValidateAdminUser), and a new session is the token the other administrator pages send.
		/// </summary>
		public Stream AdminLogin(Stream input)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement xmlRoot = xmlDoc.CreateElement("AdminLogin");
			xmlDoc.AppendChild(xmlRoot);
			try
			{
				NameValueCollection nvc = ReadForm(input);
				string userName = nvc["userName"];
				string password = nvc["password"] ?? string.Empty;

				byte[] encryptedPassword = Encoding.UTF8.GetBytes(GetMd5Sum(password.Trim()));
				string session = !string.IsNullOrEmpty(userName) && ValidateAdminUser(userName, IdentificationType.Password, encryptedPassword)
					? CreateNewSession("TCM.Admin" + userName)
					: null;
				if (session != null)
				{
					XmlElement tokenElement = xmlDoc.CreateElement("token");
					tokenElement.InnerText = session;
					xmlRoot.AppendChild(tokenElement);
				}
				else
				{
					AppendError(xmlDoc, xmlRoot, Resources.InvalidCredentials);
				}
			}
			catch (Exception exception)
			{
				AppendError(xmlDoc, xmlRoot, Resources.ErrorOccurred);
				NLogger.GetLogger(ModuleName.Service).LogError("AdminLogin", exception);
			}
			return WriteReply(xmlDoc);
		}

		/// <summary>
		/// Employee login: userName and password (form fields) are checked against the user's password records
		/// the way SavePassword checks them; the reply carries the new session and the user's id, which the
		/// report pages send back (SessionId, PersonId).
		/// </summary>
		public Stream UserLogin(Stream input)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement xmlRoot = xmlDoc.CreateElement("UserLogin");
			xmlDoc.AppendChild(xmlRoot);
			try
			{
				NameValueCollection nvc = ReadForm(input);
				string userName = nvc["userName"];
				string password = nvc["password"] ?? string.Empty;

				User user = string.IsNullOrEmpty(userName) ? null : userRepository.GetUserByUserName(userName);
				byte[] encryptedPassword = Encoding.UTF8.GetBytes(GetMd5Sum(password.Trim()));
				bool validPassword = user != null
					&& userRepository.GetIdentificationRecords(user.UserId, false, IdentificationType.Password)
						.Any(record => encryptedPassword.SequenceEqual(record.IdentificationValue));
				string session = validPassword ? CreateNewSession(PageKeys.Guest + userName) : null;
				if (session != null)
				{
					XmlElement sessionElement = xmlDoc.CreateElement(WebServiceParams.SessionId);
					sessionElement.InnerText = session;
					xmlRoot.AppendChild(sessionElement);
					XmlElement personElement = xmlDoc.CreateElement(WebServiceParams.PersonId);
					personElement.InnerText = user.UserId.ToString(CultureInfo.InvariantCulture);
					xmlRoot.AppendChild(personElement);
				}
				else
				{
					AppendError(xmlDoc, xmlRoot, Resources.InvalidCredentials);
				}
			}
			catch (Exception exception)
			{
				AppendError(xmlDoc, xmlRoot, Resources.ErrorOccurred);
				NLogger.GetLogger(ModuleName.Service).LogError("UserLogin", exception);
			}
			return WriteReply(xmlDoc);
		}

		/// <summary>
		/// The page a user opens by name and language: the login page in that language.
		/// </summary>
		public Stream UserPage(string userName, string userLang)
		{
			this.ApplyLanguageSettings(userLang);
			if (WebOperationContext.Current != null)
			{
				WebOperationContext.Current.OutgoingResponse.ContentType = "text/html";
			}
			return PrepareResponse(this.GetLoginPage(PageKeys.Mobile));
		}

		/// <summary>
		/// Saves a user's e-mail address: empNO (login name), email and the session of the logged-in user.
		/// </summary>
		public Stream SaveEmail(Stream input)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement xmlRoot = xmlDoc.CreateElement("ResultData1");
			xmlDoc.AppendChild(xmlRoot);
			try
			{
				NameValueCollection nvc = ReadForm(input);
				string empNO = nvc["empNO"];
				string email = nvc["email"];
				string sessionId = nvc[WebServiceParams.SessionId];

				User resultUser = IsSessionAuthenticated(PageKeys.Guest + sessionId, sessionId) ? userRepository.GetUserByUserName(empNO) : null;
				bool duplicateLoginName;
				if (resultUser == null)
				{
					AppendError(xmlDoc, xmlRoot, Resources.SessionExpired);
				}
				else if (!ValidateEmailAddress(email))
				{
					AppendError(xmlDoc, xmlRoot, Resources.EmailAddressNotInCorrectFormat);
				}
				else
				{
					resultUser.EmailAddress = email;
					if (userRepository.UpdateUser(resultUser, out duplicateLoginName, false))
					{
						XmlElement successElement = xmlDoc.CreateElement("Success");
						successElement.InnerText = Resources.SuccessfullySaved;
						xmlRoot.AppendChild(successElement);
					}
					else
					{
						AppendError(xmlDoc, xmlRoot, Resources.ErrorOccurred);
					}
				}
			}
			catch (Exception exception)
			{
				AppendError(xmlDoc, xmlRoot, Resources.ErrorOccurred);
				NLogger.GetLogger(ModuleName.Service).LogError("SaveEmail", exception);
			}
			return WriteReply(xmlDoc);
		}

		/// <summary>
		/// Every user's latest event (check-in or check-out and its time), for an administrator session (token).
		/// </summary>
		public Stream GetUsersActivites(Stream input)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement xmlRoot = xmlDoc.CreateElement("Activities");
			xmlDoc.AppendChild(xmlRoot);
			try
			{
				NameValueCollection nvc = ReadForm(input);
				string token = nvc["token"];
				if (!IsSessionAuthenticated(token, token))
				{
					AppendError(xmlDoc, xmlRoot, Resources.SessionExpired);
				}
				else
				{
					foreach (EventLog eventLog in eventLogRepository.GetLatestEventLogForUsers())
					{
						XmlElement activity = xmlDoc.CreateElement("Activity");
						activity.SetAttribute("UserId", eventLog.UserId.ToString(CultureInfo.InvariantCulture));
						activity.SetAttribute("EventId", eventLog.EventId.ToString(CultureInfo.InvariantCulture));
						activity.SetAttribute("TimeStamp", eventLog.TimeStamp.ToString("s", CultureInfo.InvariantCulture));
						xmlRoot.AppendChild(activity);
					}
				}
			}
			catch (Exception exception)
			{
				AppendError(xmlDoc, xmlRoot, Resources.ErrorOccurred);
				NLogger.GetLogger(ModuleName.Service).LogError("GetUsersActivites", exception);
			}
			return WriteReply(xmlDoc);
		}

		private static NameValueCollection ReadForm(Stream input)
		{
			StreamReader reader = new StreamReader(input);
			string inputStr = reader.ReadToEnd();
			reader.Close();
			return HttpUtility.ParseQueryString(inputStr);
		}

		private static void AppendError(XmlDocument xmlDoc, XmlElement xmlRoot, string text)
		{
			XmlElement errorElement = xmlDoc.CreateElement("Error");
			XmlAttribute errorAtt = xmlDoc.CreateAttribute("Outcome");
			errorAtt.InnerText = "False";
			errorElement.Attributes.Append(errorAtt);
			xmlRoot.AppendChild(errorElement);
			errorElement.InnerText = text;
		}

		private Stream WriteReply(XmlDocument xmlDoc)
		{
			StringBuilder result = new StringBuilder();
			using (StringWriter stringWritter = new StringWriter())
			{
				using (XmlWriter writter = XmlWriter.Create(stringWritter, new XmlWriterSettings { Indent = true }))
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
