/*
 * Answers web requests with images, XML replies and session checks. Requested names are mapped to
 * keys in the webImages cache, and the matching bitmap is written into a memory stream. Reply
 * strings become readable streams, either plain UTF-16 or gzip-compressed. Sessions are kept as
 * account/GUID pairs in AccountSession. The two public methods read a URL-encoded form body and
 * check the session key it carries. They then build either a listing or an error element in an
 * XmlDocument, serialize it with indentation, set the content type when a WCF web context exists,
 * and return it through PrepareResponse.
 */
#region using

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using StringProtection;
using SessionManagement;
using Module.Utility.Resources;
using Module.Utility.Util;
using NCheck.Infastructure.Interfaces.Repositories;
using System.Web;
using System.Collections.Specialized;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using NCheck.Core.Services;

#endregion

namespace NCheck.Infastructure.Service
{
    public partial class LocalWebHostingService : IWebHostingService
    {
        #region Methods

#region GetFile ()
        /// <summary>
        /// Maps a requested name to a webImages key and encodes that bitmap into a stream rewound
        /// to position 0. One name is served as GIF and returns at once. Every other recognised
        /// name sets isImage and falls through to the shared PNG path. A null filename throws at
        /// the first Equals, because Equals is called on it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Stream GetFile(string filename)
        {
            // The stream is created before any name is matched. When a name matches but the cache
            // lookup yields null, the empty stream is still returned, with no headers set.
            MemoryStream ms = new MemoryStream();
            bool isImage = false;

            // Each branch compares the whole name with string.Equals, which is ordinal and
            // case-sensitive. It then overwrites filename with the cache key to look up.
            if (filename.Equals(EncryptedStrings.Get(83618))) 
            {
                isImage = true;
                filename = EncryptedStrings.Get(3296);    
            }
            else if (filename.Equals(EncryptedStrings.Get(83638))) 
            {
                isImage = true;
                filename = EncryptedStrings.Get(83562);
            }
            else if (filename.Equals(EncryptedStrings.Get(83666))) 
            {
                filename = EncryptedStrings.Get(83582);
                // This branch does its own cache lookup and encoding, so it never reaches the PNG
                // code below.
                Bitmap img = (Bitmap) webImages [filename];

                if (img != null)
                {
                    // Only this entry is encoded as GIF. It also returns before the shared header
                    // block, so it gets none of the extra response header the PNG path adds.
                    img.Save (ms, ImageFormat.Gif);
                    // Rewinding is required, because Save leaves the position at the end and a
                    // reader would otherwise see an empty stream.
                    ms.Position = 0;

                    // WebOperationContext.Current is null when the method runs outside a WCF web
                    // call. The headers are then skipped, but the image bytes are still returned.
                    if (WebOperationContext.Current != null) 
                    {
                        WebOperationContext.Current.OutgoingRequest.Headers.Add(EncryptedStrings.Get(78546), EncryptedStrings.Get(3296)); 
                        WebOperationContext.Current.OutgoingRequest.Method = EncryptedStrings.Get(78584);
                        WebOperationContext.Current.OutgoingResponse.ContentType = EncryptedStrings.Get(83710);
                    }
                }

                return ms;
            }
            else if (filename.Equals(EncryptedStrings.Get(83732))) 
            {
                isImage = true;
                filename = EncryptedStrings.Get(3568);    
            }
            else if (filename.Equals(EncryptedStrings.Get(83762))) 
            {
                isImage = true;
                filename = EncryptedStrings.Get(3510);    
            }
            else if (filename.Equals(EncryptedStrings.Get(83790))) 
            {
                isImage = true;
                filename = EncryptedStrings.Get(3530);    
            }
            else if (filename.Equals(EncryptedStrings.Get(83836))) 
            {
                isImage = true;
                filename = EncryptedStrings.Get(3590);    
            }
            else if (filename.Equals(EncryptedStrings.Get(83866))) 
            {
                isImage = true;
                filename = EncryptedStrings.Get(3666);    
            }
            else if (filename.Equals(EncryptedStrings.Get(83930))) 
            {
                isImage = true;
                filename = EncryptedStrings.Get(3722);    
            }

            else if (filename.Equals(EncryptedStrings.Get(83996))) 
            {
                isImage = true;
                filename = EncryptedStrings.Get(3780);    
            }
            else if (filename.Equals(EncryptedStrings.Get(84062))) 
            {
                isImage = true;
                filename = EncryptedStrings.Get(3838);    
            }

            else if (filename.Equals(EncryptedStrings.Get(84128))) 
            {
                isImage = true;
                filename = EncryptedStrings.Get(3896);    
            }

            else if (filename.Equals(EncryptedStrings.Get(84194))) 
            {
                isImage = true;
                filename = EncryptedStrings.Get(3954);    
            }

            else if (filename.Equals(EncryptedStrings.Get(84260))) 
            {
                isImage = true;
                filename = EncryptedStrings.Get(4012);    
            }

            else if (filename.Equals(EncryptedStrings.Get(84326))) 
            {
                isImage = true;
                filename = EncryptedStrings.Get(4070);    
            }

            else if (filename.Equals(EncryptedStrings.Get(84410))) 
            {
                isImage = true;
                filename = EncryptedStrings.Get(4196);    
            }

            else if (filename.Equals(EncryptedStrings.Get(84468))) 
            {
                isImage = true;
                filename = EncryptedStrings.Get(4146);    
            }

            else if (filename.Equals(EncryptedStrings.Get(84526))) 
            {
                isImage = true;
                filename = EncryptedStrings.Get(4246);    
            }

            else if (filename.Equals(EncryptedStrings.Get(84584))) 
            {
                isImage = true;
                filename = EncryptedStrings.Get(4296);    
            }

            else if (filename.Equals(EncryptedStrings.Get(84642))) 
            {
                isImage = true;
                filename = EncryptedStrings.Get(4346);    
            }

            // A name that matched no branch returns null, not the empty stream, so callers must
            // check for both outcomes.
            if (!isImage)
            {
                return null;
            }

            // This one lookup serves every name that set isImage; the key comes from the branch
            // that matched.
            Bitmap image = (Bitmap) webImages [filename];

            if ( image != null ) 
            {
                image.Save (ms, ImageFormat.Png);
                ms.Position = 0;

                if (WebOperationContext.Current != null) 
                {
                    // The header value is built with string.Format from the fixed integer
                    // 31536000. This header is added only on the PNG path.
                    WebOperationContext.Current.OutgoingResponse.Headers.Add (EncryptedStrings.Get(78386), 
                                                                              string.Format(EncryptedStrings.Get(78416), 
                                                                                            31536000));

                    // These are the same request header, method and content-type steps as in the
                    // GIF branch, but with a different content-type string.
                    WebOperationContext.Current.OutgoingRequest.Headers.Add(EncryptedStrings.Get(78546), EncryptedStrings.Get(3296)); 
                    WebOperationContext.Current.OutgoingRequest.Method = EncryptedStrings.Get(78584);
                    WebOperationContext.Current.OutgoingResponse.ContentType = EncryptedStrings.Get(78480);
                }
            }

            

            return ms;
        }
#endregion
#region PrepareResponse ()
        /// <summary>
        /// Writes the reply string into a memory stream and rewinds it, so WCF streams it from the
        /// first byte. The writer is flushed, not closed, because disposing a StreamWriter also
        /// closes the MemoryStream under it. Any failure is logged and null is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Stream PrepareResponse(string s)
        {
            try
            {
                 MemoryStream ms = new MemoryStream();

                // UTF-16, the encoding the XML replies declare (they are written through a StringWriter).
                StreamWriter sw = new StreamWriter (ms, Encoding.Unicode);

                sw.Write (s);
                // Flush moves the writer's buffered characters into ms. Without it the stream
                // could be empty or cut short.
                sw.Flush();

                ms.Position = 0;

                return ms;
            }
            catch ( Exception ex )
            {
                NLogger.GetLogger(ModuleName.Service).LogError (EncryptedStrings.Get(84700), ex);
            }
            return null;
        }
#endregion
#region PerformGZipCompression ()
        /// <summary>
        /// Adds a response header, then writes the string gzip-compressed into a memory stream. The
        /// StreamWriter uses its default UTF-8 encoding, unlike the UTF-16 of PrepareResponse. The
        /// GZipStream is built with leaveOpen set to true, so closing it leaves ms usable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Stream PerformGZipCompression(string s)
        {
            try
            {
                // WebOperationContext.Current is not checked for null here. Outside a web call
                // this line throws, and the catch logs the error and returns null.
                WebOperationContext.Current.OutgoingResponse.Headers.Add(EncryptedStrings.Get(84776), EncryptedStrings.Get(84812));

                MemoryStream ms = new MemoryStream();

                StreamWriter sw = new StreamWriter (new GZipStream(ms, CompressionMode.Compress, true));

                sw.Write (s);
                // Close must come before the rewind. It flushes the writer and closes the
                // GZipStream, which writes the rest of the compressed data into ms; reading
                // earlier would give an incomplete stream.
                sw.Close();

                ms.Position = 0;

                return ms;
            }
            catch ( Exception ex )
            {
                NLogger.GetLogger(ModuleName.Service).LogError (EncryptedStrings.Get(84700), ex);
            }
            return null;
        }
#endregion
#region ValidateEmailAddress ()
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateEmailAddress(string email)
        {
            try 
            { 
                MailAddress m = new MailAddress(email);
                return (m.Address == email);
            } 
            catch 
            { 
                return false; 
            }
        }
#endregion
#region GetMd5Sum ()
        /// <summary>
        /// Hashes the ASCII bytes of the input with MD5 and decodes the 16 hash bytes back through
        /// ASCII, not to hex. Null input throws from GetBytes, since there is no try block here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetMd5Sum(string str)
        {
            MD5CryptoServiceProvider cr_service = new MD5CryptoServiceProvider();
            byte[] bytes = ASCIIEncoding.ASCII.GetBytes(str);
            bytes = cr_service.ComputeHash(bytes);
            return ASCIIEncoding.ASCII.GetString(bytes);
        }
#endregion

        #region IsSessionAuthenticated ()
        /// <summary>
        /// Both arguments must be non-empty, and session must be GUID text. Otherwise new Guid
        /// throws, the error is logged and the method returns false. The result is whatever
        /// AccountSession reports for the account/GUID pair.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsSessionAuthenticated(string account, string session)
        {
            try
            {
                if (!string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(session))
                {
                    Guid guid = new Guid(session);
                    return AccountSession<string, Guid>.ValidateAccountSession(account, guid);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(EncryptedStrings.Get(84824));
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return false;
        }
        #endregion
        #region CreateNewSession ()
        /// <summary>
        /// Makes a fresh GUID and registers it under the account. Its string form is returned only
        /// when CreateAccountSession reports success. An empty account, a refused registration or
        /// an exception all give null. The returned text parses back with new Guid in the other
        /// session methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string CreateNewSession(string account)
        {
            try
            {
                if (!string.IsNullOrEmpty(account))
                {
                    Guid guid = Guid.NewGuid();

                    if (AccountSession<string, Guid>.CreateAccountSession(account, guid))
                    {
                        return guid.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(EncryptedStrings.Get(84908));
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
            return null;
        }
        #endregion
        #region CloseSession ()
        /// <summary>
        /// Only session is checked for emptiness; account is passed on as given. Text that is not a
        /// GUID throws, is logged and is not reported to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseSession(string account, string session)
        {
            try
            {
                if (!string.IsNullOrEmpty(session))
                {
                    Guid guid = new Guid(session);
                    AccountSession<string, Guid>.DeleteAccountSession(account, guid);
                }
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.Service).LogError(EncryptedStrings.Get(84972));
                NLogger.GetLogger(ModuleName.Service).LogException(ex);
            }
        }
        #endregion

        /// <summary>
        /// RefreshSection makes the next AppSettings read come from the config file again, so a
        /// changed setting applies without a restart. A missing setting (null) or an unknown
        /// culture name throws, and the thread's current culture is returned instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private CultureInfo GetUserPreferredCulture()
        {
            try
            {
                ConfigurationManager.RefreshSection(EncryptedStrings.Get(85028));
                return new CultureInfo (ConfigurationManager.AppSettings [EncryptedStrings.Get(85054)]);
            }
            catch (Exception)
            {
                return CultureInfo.CurrentCulture;
            }
        }

#region Service Methods

#region GetUnidentifiedTemplates ()
        /// <summary>
        /// Reads the whole request body as a URL-encoded form and takes the session key from it.
        /// With a valid session, the document and root are passed to GetErrorModalityList, which
        /// serializes and returns the reply itself. Otherwise root gets an error element with a
        /// code attribute and session-expired text, plus an element holding the
        /// GetBase64HashPublicKey result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream GetUnidentifiedTemplates( Stream input )
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement(EncryptedStrings.Get(78728));
            doc.AppendChild(root);
            StringBuilder result = new StringBuilder();
            try
            {
                // Closing the reader also closes the input stream. The body can be read only once.
                StreamReader sr = new StreamReader(input);
                String strReceive = sr.ReadToEnd();
                sr.Close();

                NameValueCollection p = HttpUtility.ParseQueryString(strReceive);
                string lk = p[EncryptedStrings.Get(79272)];

                // The account is a fixed prefix joined to the key, and the same key is the GUID.
                // When the form has no key field, lk is null, so the session check returns false
                // and the expired reply is built.
                if (IsSessionAuthenticated (EncryptedStrings.Get(1832) + lk, lk))
                {
                    return GetErrorModalityList (doc, root);
                }

                XmlElement error = doc.CreateElement(EncryptedStrings.Get(78714));
                XmlAttribute errorCode = doc.CreateAttribute (EncryptedStrings.Get(79414));
                errorCode.InnerText = EncryptedStrings.Get(55410);
                error.Attributes.Append(errorCode);
                root.AppendChild(error);

                error.InnerText = Resources.SessionExpired;

                XmlElement sessionExpired = doc.CreateElement(EncryptedStrings.Get(79980)); 
                sessionExpired.InnerText = GetBase64HashPublicKey (EncryptedStrings.Get(77014));
                root.AppendChild(sessionExpired);
            }
            catch (Exception ex)
            {
                // doc and root are created outside the try block, so a read or parse failure still
                // gets a well-formed reply, with an error code that differs from the expired case.
                XmlElement error = doc.CreateElement(EncryptedStrings.Get(78714));
                XmlAttribute errorCode = doc.CreateAttribute (EncryptedStrings.Get(79414));
                errorCode.InnerText = EncryptedStrings.Get(55300);
                error.Attributes.Append(errorCode);
                root.AppendChild(error);

                error.InnerText = Resources.ErrorOccurred;                
                NLogger.GetLogger(ModuleName.Service).LogError (EncryptedStrings.Get(80002));
                NLogger.GetLogger(ModuleName.Service).LogException (ex);
            }

            // The XmlWriter's inner using must end before stringWriter is read. Disposing the
            // XmlWriter flushes all of the XML into stringWriter, and Append then takes its text.
            using (StringWriter stringWriter = new StringWriter())
            {
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                xmlWriterSettings.Indent = true;
                using (XmlWriter xmlTextWriter = XmlWriter.Create(stringWriter, xmlWriterSettings))
                {
                    doc.WriteTo(xmlTextWriter);
                }
                result.Append(stringWriter);
            }

            // The content type is set only inside a web call. Direct callers still get the stream.
            if(WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingResponse.ContentType = EncryptedStrings.Get(78740);
            }

            return PrepareResponse(result.ToString());
        }

        /// <summary>
        /// Fetches error-modality records and keeps only those with ImageData. It then writes a
        /// count, a header of localized column titles, and one entry per record with its id and a
        /// path formatted from that id. result1 is appended empty first and gets text only if
        /// something throws. Elements already added before a failure stay in the reply.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Stream GetErrorModalityList(XmlDocument doc, XmlElement root)
        {
            StringBuilder result = new StringBuilder();

            XmlElement result1 = doc.CreateElement(EncryptedStrings.Get(78714)); 
            root.AppendChild(result1);

            StringBuilder s = new StringBuilder();
            try
            {
                // The -1 arguments are fixed. Filtering happens in memory after the fetch, so
                // Count covers only records with image data. For example, 5 records of which 2
                // lack ImageData give a count of 3.
                IList <NCheck.Core.Model.ErrorModality> errlist = eventLogRepository.GetErrorModalityLogRangeById(-1, -1);
                errlist = errlist.Where(e => e.ImageData != null).ToList();

                XmlElement count = doc.CreateElement(EncryptedStrings.Get(80078));
                // The count is formatted with the current culture.
                count.InnerText = errlist.Count.ToString (CultureInfo.CurrentCulture);
                root.AppendChild (count);

                XmlElement images = doc.CreateElement (EncryptedStrings.Get(81408));
                root.AppendChild (images);

                XmlElement header_id = doc.CreateElement (EncryptedStrings.Get(80118));
                XmlAttribute header_id_attr = doc.CreateAttribute (EncryptedStrings.Get(81450));
                header_id_attr.InnerText = Resources.Id;
                header_id.Attributes.Append (header_id_attr);
                images.AppendChild (header_id);
                
                XmlElement header_dn = doc.CreateElement (EncryptedStrings.Get(85068));
                XmlAttribute header_dn_attr = doc.CreateAttribute (EncryptedStrings.Get(81450));
                header_dn_attr.InnerText = Resources.Image;
                header_dn.Attributes.Append (header_dn_attr);
                images.AppendChild(header_dn);

                XmlElement image_set = doc.CreateElement (EncryptedStrings.Get(78750)); 
                root.AppendChild (image_set);

                foreach (var err in errlist)
                {
                    XmlElement image_node = doc.CreateElement (EncryptedStrings.Get(85082));
                    image_set.AppendChild (image_node);
                    
                    XmlElement image_id = doc.CreateElement (EncryptedStrings.Get(80118));
                    image_node.AppendChild (image_id);
                    // The id uses ToString with no culture argument, unlike the count.
                    image_id.InnerText = err.ErrorModalityId.ToString();

                    XmlElement image_path = doc.CreateElement (EncryptedStrings.Get(85068));
                    image_node.AppendChild(image_path);
                    // Each path comes from the same format string, so entries differ only in the
                    // inserted ErrorModalityId.
                    image_path.InnerText = string.Format (EncryptedStrings.Get(85116), err.ErrorModalityId);
                }
            }
            catch (Exception ex)
            {
                result1.InnerText = Resources.ErrorOccurred;
                NLogger.GetLogger(ModuleName.Service).LogError (EncryptedStrings.Get(80002));
                NLogger.GetLogger(ModuleName.Service).LogException (ex);
            }

            using (StringWriter stringWriter = new StringWriter())
            {
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                xmlWriterSettings.Indent = true;
                using (XmlWriter xmlTextWriter = XmlWriter.Create(stringWriter, xmlWriterSettings))
                {
                    doc.WriteTo(xmlTextWriter);
                }
                s.Append(stringWriter);
            }

            if(WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingResponse.ContentType = EncryptedStrings.Get(78740);
            }

            // result is empty until here, so after the Append it holds exactly the serialized text
            // in s.
            result = result.Append (s);

            return PrepareResponse(result.ToString());        
        }
#endregion

#region GetUserTemplates ()
        /// <summary>
        /// Follows the same flow as GetUnidentifiedTemplates. It also reads a user-name field from
        /// the form and, on a valid session, passes it to fetchModalities with the document and
        /// root. The user name is not checked here and may be null when the field is absent.
        /// Failures log a different message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Stream GetUserTemplates( Stream input )
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement(EncryptedStrings.Get(78728));
            doc.AppendChild(root);
            StringBuilder result = new StringBuilder();
            try
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(input);
                String strReceive = sr.ReadToEnd();
                sr.Close();

                NameValueCollection p = HttpUtility.ParseQueryString(strReceive);
                string sUserName = p[EncryptedStrings.Get(80986)];
                string lk = p[EncryptedStrings.Get(79272)];

                // The session check uses the fixed prefix plus the key, exactly as in
                // GetUnidentifiedTemplates, so a key accepted by one method is accepted by the
                // other.
                if (IsSessionAuthenticated (EncryptedStrings.Get(1832) + lk, lk))
                {
                    return fetchModalities(doc, root, sUserName);
                }

                XmlElement error = doc.CreateElement(EncryptedStrings.Get(78714));
                XmlAttribute errorCode = doc.CreateAttribute (EncryptedStrings.Get(79414));
                errorCode.InnerText = EncryptedStrings.Get(55410);
                error.Attributes.Append(errorCode);
                root.AppendChild(error);

                error.InnerText = Resources.SessionExpired;

                XmlElement sessionExpired = doc.CreateElement(EncryptedStrings.Get(79980)); 
                sessionExpired.InnerText = GetBase64HashPublicKey (EncryptedStrings.Get(77014));
                root.AppendChild(sessionExpired);
            }
            catch (Exception ex)
            {
                // As in the other method, the error reply is added to the document created before
                // the try block. Anything appended before the exception stays in the output.
                XmlElement error = doc.CreateElement(EncryptedStrings.Get(78714));
                XmlAttribute errorCode = doc.CreateAttribute (EncryptedStrings.Get(79414));
                errorCode.InnerText = EncryptedStrings.Get(55300);
                error.Attributes.Append(errorCode);
                root.AppendChild(error);

                error.InnerText = Resources.ErrorOccurred;                
                NLogger.GetLogger(ModuleName.Service).LogError (EncryptedStrings.Get(85164));
                NLogger.GetLogger(ModuleName.Service).LogException (ex);
            }

            // The serialization and content-type steps below repeat those of
            // GetUnidentifiedTemplates. A change to the reply format must be made in all three
            // places that serialize the document.
            using (StringWriter stringWriter = new StringWriter())
            {
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                xmlWriterSettings.Indent = true;
                using (XmlWriter xmlTextWriter = XmlWriter.Create(stringWriter, xmlWriterSettings))
                {
                    doc.WriteTo(xmlTextWriter);
                }
                result.Append(stringWriter);
            }

            if(WebOperationContext.Current != null)
            {
                WebOperationContext.Current.OutgoingResponse.ContentType = EncryptedStrings.Get(78740);
            }

            return PrepareResponse(result.ToString());
        }
#endregion


        #endregion

        #endregion

    }
}
