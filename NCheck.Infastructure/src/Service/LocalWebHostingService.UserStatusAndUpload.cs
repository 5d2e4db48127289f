/*
 * Two web-facing operations of the hosting service each read a request body stream and answer with
 * a small XML document. The document is rooted at "result" and holds a "result_code" element whose
 * "type" attribute marks the outcome. SetUserStatus parses the body as a URL-encoded query string,
 * checks the session for the given key and passes the user id and status to the user repository.
 * UploadUserList forwards the raw stream to HostProxy and reports how many users were added and
 * skipped. Both log caught exceptions, still serialize the document, set the content type when a
 * WCF web context exists, and return the text through PrepareResponse.
 */
namespace NCheck.Infastructure.Service
{
    using System;
    using System.Data.SqlClient;
    using System.IO;
    using System.ServiceModel;
    using System.ServiceModel.Activation;
    using System.ServiceModel.Web;
    using System.Text;
    using System.Xml;

    using AutoMapper;

    using NCheck.Core.Model;
    using NCheck.Core.Model.Custom;
    using NCheck.Core.Services;
    using NCheck.Infastructure.Interfaces.Repositories;

    using StructureMap;

    using Module.Utility.Util;
    using Module.Utility.Resources;
    using System.Linq;
    using System.Collections.Specialized;
    using System.Web;

    /// <summary>
    /// The Web hosting service implementation.
    /// </summary>    
    public partial class LocalWebHostingService : IWebHostingService
    {
        /// <summary>
        /// Sets user's availability status. ('In' or 'Out')
        /// </summary>
        /// <param name="input">
        /// The input: Encoded query string
        /// </param>
        /// <returns>
        /// An XML string result
        /// </returns>
        public Stream SetUserStatus(Stream input)
        {
            // The document and its root are built before the try so the catch block can append its
            // error node to the same root.
            StringBuilder sba = new StringBuilder();
            XmlDocument doc = new XmlDocument();
            XmlElement res = doc.CreateElement("result");
            doc.AppendChild(res);

            try
            {
                // Closing the StreamReader also closes the input stream it wraps, so the body can
                // be read only once here.
                var sr = new StreamReader(input);
                string xdoc = sr.ReadToEnd();
                sr.Close();
                // For a body such as "uid=12&status=1&key=abc" this yields three values; any key
                // missing from the body reads as null below.
                NameValueCollection parameters = HttpUtility.ParseQueryString(xdoc);

                string uid = parameters["uid"];
                string status = parameters["status"];
                string key = parameters["key"];

                // The session name is Constants.SessionName with the key appended, so each key is
                // checked against its own session entry.
                if (IsSessionAuthenticated(Constants.SessionName + key, key))
                {
                    // Convert.ToInt64 turns a null value into 0, while non-numeric text such as
                    // "uid=x" throws a FormatException that the catch below reports as
                    // ErrorOccurred.
                    var userId = Convert.ToInt64(uid);
                    var userDuty = Convert.ToInt64(status);
                    // An id of -1 skips the repository call and appends no result_code, so the
                    // response is only an empty result element.
                    if (userId != -1L)
                    {
                        // The repository's boolean result alone decides between the success node
                        // and the ErrorOccurred node.
                        if (this.userRepository.SetStatus(userId, userDuty))
                        {
                            XmlElement node = doc.CreateElement("result_code");
                            XmlAttribute atr1 = doc.CreateAttribute("type");
                            atr1.InnerText = "success";
                            node.Attributes.Append(atr1);
                            res.AppendChild(node);
                            node.InnerText = "Success";
                        }
                        else
                        {
                            XmlElement node = doc.CreateElement("result_code");
                            XmlAttribute atr1 = doc.CreateAttribute("type");
                            atr1.InnerText = "error";
                            node.Attributes.Append(atr1);
                            res.AppendChild(node);
                            node.InnerText = Resources.ErrorOccurred;
                        }
                    }                    
                }
                else
                {
                    XmlElement node = doc.CreateElement("result_code");
                    XmlAttribute atr1 = doc.CreateAttribute("type");
                    atr1.InnerText = "error";
                    node.Attributes.Append(atr1);
                    res.AppendChild(node);
                    node.InnerText = Resources.SessionExpired;

                    // The redirect target is the host and port of the current request followed by
                    // "/Login.aspx", with no scheme in front.
                    XmlElement redirectto = doc.CreateElement("redirectto");
                    redirectto.InnerText = HttpContext.Current.Request.Url.Authority + "/Login.aspx";
                    res.AppendChild(redirectto);
                }

            }
            catch (Exception err)
            {
                XmlElement node = doc.CreateElement("result_code");
                XmlAttribute atr1 = doc.CreateAttribute("type");
                atr1.InnerText = "error";
                node.Attributes.Append(atr1);
                res.AppendChild(node);
                node.InnerText = Resources.ErrorOccurred;

                NLogger.GetLogger(ModuleName.Service).LogError("Error occured while setting user's availability status.", err);
            }

            using (StringWriter sw = new StringWriter())
            {
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings { Indent = true };

                // The XmlWriter is disposed inside the StringWriter's scope so its buffered output
                // is flushed before the text is appended.
                using (XmlWriter xw = XmlWriter.Create(sw, xmlWriterSettings))
                {
                    doc.WriteTo(xw);
                }

                // Append(sw) appends the StringWriter's accumulated text.
                sba.Append(sw);
            }

            // Outside a WCF web operation Current is null, and the content type is then left
            // unset.
            if (WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingResponse.ContentType = "text/xml";
            }

            return PrepareResponse(sba.ToString());
        }

        /// <summary>
        /// The UploadUserList.
        /// </summary>
        /// <param name="input">
        /// The input.
        /// </param>
        /// <returns>
        /// The <see cref="System.IO.Stream"/>.
        /// </returns>
        public Stream UploadUserList(Stream input)
        {
            StringBuilder sba = new StringBuilder();
            XmlDocument doc = new XmlDocument();
            XmlElement res = doc.CreateElement("result");

            doc.AppendChild(res);
            // Failures from the proxy call or from building the message are handled by the inner
            // catch; the outer catch is reached only if that inner handler itself throws.
            try
            {
                try
                {
                    // Both counts start at zero, so a null result, a non-Ok code or a missing
                    // ReturnValue still produces the success message with 0 added and 0 skipped.
                    int userCnt = 0;
                    int skipCnt = 0;

                    var service = HostProxy;

                    var ret = service.UploadUserList(input);

                    if (ret != null && ret.Code == ReturnCode.Ok && ret.ReturnValue != null)
                    {
                        userCnt = ret.ReturnValue.AddedUsers;
                        skipCnt = ret.ReturnValue.SkippedUsers;
                    }

                    // With 5 users added and 2 skipped, the format string receives 5 and 2, and
                    // because 2 is above zero the import warning is appended after it.
                    string msg = String.Format(Resources.strSuccessImportCsv, userCnt, skipCnt);

                    if (skipCnt > 0)
                    {
                        msg += Resources.strUserImportWarning;
                    }

                    XmlElement node = doc.CreateElement("result_code");
                    XmlAttribute atr1 = doc.CreateAttribute("type");
                    atr1.InnerText = "success";
                    node.Attributes.Append(atr1);
                    res.AppendChild(node);
                    node.InnerText = msg;
                }
                catch (Exception err)
                {
                    XmlElement node = doc.CreateElement("result_code");
                    XmlAttribute atr1 = doc.CreateAttribute("type");
                    atr1.InnerText = "error";
                    node.Attributes.Append(atr1);
                    res.AppendChild(node);
                    node.InnerText = Resources.ErrorOccurred;

                    NLogger.GetLogger(ModuleName.Service).LogError("Error occured while setting user's availability status.", err);
                }
            }
            catch (Exception ex)
            {
                XmlElement node = doc.CreateElement("result_code");
                XmlAttribute atr1 = doc.CreateAttribute("type");
                atr1.InnerText = "success";
                node.Attributes.Append(atr1);
                res.AppendChild(node);
                node.InnerText = Resources.ErrorOccurred;

                NLogger.GetLogger(ModuleName.Service).LogError("Error occured while uploading user list.", ex);
            }

            using (StringWriter sw = new StringWriter())
            {
                // No XmlWriterSettings are passed here, so unlike SetUserStatus the XML is written
                // without indentation.
                using (XmlWriter xw = XmlWriter.Create(sw))
                {
                    doc.WriteTo(xw);
                }

                sba.Append(sw);
            }

            if (WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingResponse.ContentType = "application/xml";
            }

            return PrepareResponse(sba.ToString());
        }
    }
}
