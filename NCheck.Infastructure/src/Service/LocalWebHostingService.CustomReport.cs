/*
 * Builds an XML page of the users in a customer's first common-role user group, and serializes it
 * into a response stream for the web host. GetUserGroupsXMLReport fills the caller's XmlDocument
 * under the given element: a row count, a header list of localized column labels, then one row per
 * user. GetUserswithPassword supplies the user ids whose rows get the flag value 1, and falls back
 * to an empty list on failure. GetAttachedUsersToUserGroupsByFilter is a separate lookup that
 * wraps the repository's filtered query in a return value with an Ok or Error code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Module.Utility.Resources;
using Module.Utility.Util;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;
using NCheck.Core.Services;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Infastructure.Repositories;
using Resources = NCheck.Infastructure.Service.WebHosting.Resources;
using System.Linq;
using System.Xml;
using System.Threading;
using System.Globalization;
using System.ServiceModel.Web;

// ReSharper disable once CheckNamespace
namespace NCheck.Infastructure.Service
{
    public partial class LocalWebHostingService
    {

        #region User Reports

        /// <summary>
        /// Appends the report to xmlElement, then serializes the whole xmlDocument and hands that
        /// text to PrepareResponse. If anything in the try block throws, whatever was appended
        /// before the failure stays in the document. The error text goes into the placeholder
        /// element added first, and the document is still written out and returned rather than the
        /// exception being rethrown.
        /// </summary>
        private Stream GetUserGroupsXMLReport(bool print, string userId, XmlDocument xmlDocument, 
            XmlElement xmlElement, string enableFields, CultureInfo userCulture)
        {
            // Sets the thread's culture, so culture-sensitive formatting later in this method
            // follows the user's culture, including the parameterless ToString calls and
            // string.Format; the setting is not restored before returning.
            Thread.CurrentThread.CurrentCulture = userCulture;
            var strb = new StringBuilder();
            // Placeholder element appended ahead of all report content; the catch block writes the
            // error message into it, so an error shows up at the start of the output.
            var userElelemt = xmlDocument.CreateElement(Resources.Empty);
            xmlElement.AppendChild(userElelemt);
            var value = new StringBuilder();
            
            try
            {
                // Customer id is fixed to "1". If no common group comes back, First() throws, and
                // the report then ends up holding only the placeholder and its error text.
                var userGroups = HostProxy.GetUserGroupByRole(1L.ToString(), UserGroupRole.Common.ToString());
                
                // One page of the client's user-list size from the caller's start position (enableFields
                // holds the page's startPos); DateTime.MinValue is passed as it is; print and userId come
                // from the caller.
                var users = HostProxy.GetAttachedUsersToUserGroups(1L.ToString(), userGroups.ReturnValue.First().UserGroupId.ToString(),
                    Convert.ToInt32(enableFields), MetaData.UserRowsPerPage, userId, DateTime.MinValue, print, false);

                // Ids looked up once per report; each row below checks membership in this list.
                var lstUserswithPasswordDsiabled = GetUserswithPassword();

                // Only a null result skips the report body; a non-null result with a null
                // ReturnValue throws on Count and lands in the catch block.
                if (users != null)
                {
                    // Count of users on this page only, not the total across all pages; for
                    // example, a page holding 25 users writes 25 here.
                    var numberElement = xmlDocument.CreateElement(Resources.Number);
                    numberElement.InnerText = users.ReturnValue.Count.ToString();
                    xmlElement.AppendChild(numberElement);
                    // Each header child carries a Name attribute holding the column's localized
                    // label, and the header children are appended in the same order as the
                    // per-user child elements below.
                    var header = xmlDocument.CreateElement(Resources.Headers);
                    xmlElement.AppendChild(header);

                    var userNameHeader = xmlDocument.CreateElement(Resources.Name);
                    var userNameAttribute = xmlDocument.CreateAttribute(Resources.Name);
                    userNameAttribute.InnerText = Module.Utility.Resources.Resources.Name;
                    userNameHeader.Attributes.Append(userNameAttribute);
                    header.AppendChild(userNameHeader);

                    var firstNameHeader = xmlDocument.CreateElement(Resources.Fields);
                    var firstNameAttribute = xmlDocument.CreateAttribute(Resources.Name);
                    firstNameAttribute.InnerText = Module.Utility.Resources.Resources.FirstName;
                    firstNameHeader.Attributes.Append(firstNameAttribute);
                    header.AppendChild(firstNameHeader);

                    var lastNameHeader = xmlDocument.CreateElement(Resources.Fields);
                    var lastNameAttribute = xmlDocument.CreateAttribute(Resources.Name);
                    lastNameAttribute.InnerText = Module.Utility.Resources.Resources.LastName;
                    lastNameHeader.Attributes.Append(lastNameAttribute);
                    header.AppendChild(lastNameHeader);

                    var loginNameHeader = xmlDocument.CreateElement(Resources.LoginName);
                    var loginNameAttribute = xmlDocument.CreateAttribute(Resources.Name);
                    loginNameAttribute.InnerText = Module.Utility.Resources.Resources.LoginName;
                    loginNameHeader.Attributes.Append(loginNameAttribute);
                    header.AppendChild(loginNameHeader);

                    var isAssignedHeader = xmlDocument.CreateElement(Resources.IsAssigned);
                    var isAssignedAttribute = xmlDocument.CreateAttribute(Resources.Name);
                    isAssignedAttribute.InnerText = Resources.IsAssigned;
                    isAssignedHeader.Attributes.Append(isAssignedAttribute);
                    header.AppendChild(isAssignedHeader);

                    var employeeCodeHeader = xmlDocument.CreateElement(Resources.StringField1);
                    var employeeCodeAttribute = xmlDocument.CreateAttribute(Resources.Name);
                    employeeCodeAttribute.InnerText = Module.Utility.Resources.Resources.EmployeeCode;
                    employeeCodeHeader.Attributes.Append(employeeCodeAttribute);
                    header.AppendChild(employeeCodeHeader);

                    var userIdHeader = xmlDocument.CreateElement(Resources.UserId);
                    var userIdAttribute = xmlDocument.CreateAttribute(Resources.Name);
                    userIdAttribute.InnerText = Module.Utility.Resources.Resources.UserId;
                    userIdHeader.Attributes.Append(userIdAttribute);
                    header.AppendChild(userIdHeader);

                    var emailHeader = xmlDocument.CreateElement(Resources.StringField2);
                    var emailAttribute = xmlDocument.CreateAttribute(Resources.Name);
                    emailAttribute.InnerText = Module.Utility.Resources.Resources.Email;
                    emailHeader.Attributes.Append(emailAttribute);
                    header.AppendChild(emailHeader);

                    var statusHeader = xmlDocument.CreateElement(Resources.Status);
                    var statusAttribute = xmlDocument.CreateAttribute(Resources.Name);
                    statusAttribute.InnerText = Module.Utility.Resources.Resources.Status;
                    statusHeader.Attributes.Append(statusAttribute);
                    header.AppendChild(statusHeader);

                    var createdDateHeader = xmlDocument.CreateElement(Resources.CreatedDate);
                    var createdDateAttribute = xmlDocument.CreateAttribute(Resources.Name);
                    createdDateAttribute.InnerText = Module.Utility.Resources.Resources.CreatedDate;
                    createdDateHeader.Attributes.Append(createdDateAttribute);
                    header.AppendChild(createdDateHeader);

                    var cardPhotoHeader = xmlDocument.CreateElement(Resources.CreatedDate);
                    var cardPhotoAttribute = xmlDocument.CreateAttribute(Resources.Name);
                    cardPhotoAttribute.InnerText = Module.Utility.Resources.Resources.Photo;
                    cardPhotoHeader.Attributes.Append(cardPhotoAttribute);
                    header.AppendChild(cardPhotoHeader);

                    var passwdLoginEnabledHeader = xmlDocument.CreateElement(Resources.PasswdLoginEnabled);
                    var passwdLoginEnabledAttribute = xmlDocument.CreateAttribute(Resources.Name);
                    passwdLoginEnabledAttribute.InnerText = Module.Utility.Resources.Resources.PasswdLoginDisabled;
                    passwdLoginEnabledHeader.Attributes.Append(passwdLoginEnabledAttribute);
                    header.AppendChild(passwdLoginEnabledHeader);

                    // Container for the data rows, appended after the header so consumers read
                    // labels before data.
                    var usersDataElement = xmlDocument.CreateElement(Resources.Result);
                    xmlElement.AppendChild(usersDataElement);

                    foreach (var user in users.ReturnValue)
                    {
                        // Copy kept in a local; all the per-row element values below are read from
                        // it.
                        User user1 = user;

                        // One row element per user, carrying the user id as an attribute formatted
                        // with the user's culture, plus one child element per column.
                        var useElement = xmlDocument.CreateElement(Resources.UserView);
                        usersDataElement.AppendChild(useElement);
                        var useridAttribute = xmlDocument.CreateAttribute(Resources.UserId);
                        useridAttribute.InnerText = user1.UserId.ToString(userCulture);
                        useElement.Attributes.Append(useridAttribute);

                        var user1NameElement = xmlDocument.CreateElement(Resources.Name);
                        useElement.AppendChild(user1NameElement);
                        // Full name is first name, the Space resource and last name concatenated;
                        // a null part contributes nothing.
                        user1NameElement.InnerText = user1.FirstName + Resources.Space + user1.LastName;

                        var userFirstNameElement = xmlDocument.CreateElement(Resources.FirstName);
                        useElement.AppendChild(userFirstNameElement);
                        userFirstNameElement.InnerText = user1.FirstName;

                        var userLastNameElement = xmlDocument.CreateElement(Resources.LastName);
                        useElement.AppendChild(userLastNameElement);
                        userLastNameElement.InnerText = user1.LastName;

                        var userLogNameElement = xmlDocument.CreateElement(Resources.LoginName);
                        useElement.AppendChild(userLogNameElement);
                        userLogNameElement.InnerText = user1.LoginName;

                        // Writes 1 when the user's id appears in the list from
                        // GetUserswithPassword, otherwise 0. For example, with the list {5, 9},
                        // user 9 gets "1" and user 7 gets "0". If that lookup failed, the list is
                        // empty and every row gets 0.
                        var isAssigned = lstUserswithPasswordDsiabled.Contains(user1.UserId) ? 1 : 0;
                        var userIsAssignedNameElement = xmlDocument.CreateElement(Resources.Isassigned);
                        useElement.AppendChild(userIsAssignedNameElement);
                        userIsAssignedNameElement.InnerText = isAssigned.ToString();

                        var userIdElement = xmlDocument.CreateElement(Resources.UserIdNoSpace);
                        useElement.AppendChild(userIdElement);
                        userIdElement.InnerText = user1.UserId.ToString();

                        var stringField1Element = xmlDocument.CreateElement(Resources.StringField1);
                        useElement.AppendChild(stringField1Element);
                        stringField1Element.InnerText = user1.StringField1;

                        var emailElement = xmlDocument.CreateElement(Resources.StringField2);
                        useElement.AppendChild(emailElement);
                        emailElement.InnerText = user1.EmailAddress;

                        var statusElement = xmlDocument.CreateElement(Resources.Status);
                        useElement.AppendChild(statusElement);
                        // Status is written with its enum or default ToString text, not a
                        // localized label.
                        statusElement.InnerText = user1.Status.ToString();

                        var createdDateElement = xmlDocument.CreateElement(Resources.CreatedDate);
                        useElement.AppendChild(createdDateElement);
                        // Created date is formatted with the user's culture, so the same date
                        // prints differently for different users.
                        createdDateElement.InnerText = user1.CreatedDate.ToString(userCulture);

                        var hasCardPhoto = xmlDocument.CreateElement(Resources.HasCardPhoto);
                        useElement.AppendChild(hasCardPhoto);
                        // The CardPhoto format string receives the user id as argument 0 and the
                        // modified date as argument 1, so the value changes whenever the user's
                        // record is modified.
                        hasCardPhoto.InnerText = string.Format(Resources.CardPhoto, user1.UserId, user1.ModifiedDate);

                        var isPasswdLoginDisabled = xmlDocument.CreateElement(Resources.IsPasswdLoginDisabled);
                        useElement.AppendChild(isPasswdLoginDisabled);
                        // Localized Yes or No taken straight from the user's DisablePassword flag,
                        // independent of the 1/0 column above.
                        isPasswdLoginDisabled.InnerText = user1.DisablePassword
                            ? Resources.Yes
                            : Resources.No;
                    }
                }

            }
            catch (Exception ex)
            {
                userElelemt.InnerText = Module.Utility.Resources.Resources.ErrorOccurred;
                // Logs under a different method name than this one, so search the log for that
                // text.
                NLogger.GetLogger(ModuleName.Service).LogError("GetUsersXMLReport");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }

            // Serialization runs after the try/catch, so both the success path and the error path
            // produce indented XML of the entire document, including anything the caller added
            // outside xmlElement.
            using (var stringWriter = new StringWriter())
            {
                var xmlWriterSettings = new XmlWriterSettings { Indent = true };

                using (var xmlTextWriter = XmlWriter.Create(stringWriter, xmlWriterSettings))
                {
                    xmlDocument.WriteTo(xmlTextWriter);
                }

                // StringBuilder.Append(object) appends the writer's ToString, which is the
                // accumulated XML text.
                value.Append(stringWriter);
            }

            // Current is null when the method runs outside a WCF web request, such as in tests or
            // direct calls; the content type is then simply not set.
            if (WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingResponse.ContentType = Resources.ContentTypeXml;
            }

            // strb starts empty, so after this it holds exactly the serialized XML.
            strb = strb.Append(value);

            return PrepareResponse(strb.ToString());
        }

        /// <summary> Gets the userswith password.</summary>
        ///
        /// <returns>The userswith password.</returns>
        private List<long> GetUserswithPassword()
        {
            // Starts as an empty list, so a repository failure returns no ids instead of null;
            // callers then treat every user as not in the list.
            var userIds = new List<long>();
            try
            {
                // Whatever the repository returns, a null included, is handed back unchanged.
                userIds = userRepository.GetUserswithPassword();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("GetUserswithPasswordDsiabled");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return userIds;
        }

        /// <summary>
        /// Accepts group ids as one comma-separated string, such as "3,7", which becomes [3, 7],
        /// and passes them with the filter field and value to the repository. Any parse or
        /// repository exception sets Error and leaves ReturnValue unset. That covers an empty entry
        /// as in "3,,7", a non-numeric id, an id beyond the long range, and a null string.
        /// </summary>
        public NCheckServiceReturnValue<IList<User>> GetAttachedUsersToUserGroupsByFilter(string customerId, string userGroupIds,
            string filterField, string value)
        {
            var response = new NCheckServiceReturnValue<IList<User>>();
            try
            {
                // long.Parse accepts spaces around each id, so "3, 7" parses the same as "3,7".
                var userGroupId = userGroupIds.Split(',').Select(long.Parse).ToList();
                response.ReturnValue = userGroupRepository.GetAttachedUsersToUserGroupByFilter(userGroupId, filterField, value);
                response.Code = ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError("GetAttachedUsersToUserGroupsByFilter");
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
                // Callers must check Code before reading ReturnValue, because it is not assigned
                // on this path.
                response.Code = ReturnCode.Error;
            }

            return response;
        }

        #endregion User Reports

    }
}
