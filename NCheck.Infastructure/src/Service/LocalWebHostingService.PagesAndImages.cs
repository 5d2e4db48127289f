/*
 * Serves the pages, images and fonts of a browser interface through WCF web endpoints, using the
 * current WebOperationContext to set response headers. Each public endpoint wraps its work in a
 * try/catch that logs any exception and returns null instead of a stream. MainPages reads an
 * optional two-letter language from the query string, applies it, then matches the requested file
 * name against a fixed set of page names in the shared webPages dictionary and hands the match to
 * PrepareResponse. The image endpoints load byte arrays from the user and event-log repositories,
 * re-encode them as PNG into a MemoryStream and rewind it to position 0, so the returned stream
 * can be read from the start.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Resources;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using Module.Utility.Util;
using NCheck.Core.Services;
using NCheck.Core.Util;

namespace NCheck.Infastructure.Service
{
	public partial class LocalWebHostingService : IWebHostingService
	{
		#region #region Members

		/// <summary>
		///  Host
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public Stream MainPages(string filename)
		{
			// Any failure below, such as a missing webPages entry or no current
			// WebOperationContext, ends in the catch block, which returns null.
			try
			{
				// The culture defaults to "en" and is replaced only by a "language" value of
				// exactly two characters. For example, "?language=fr" gives "fr", while
				// "?language=fra" or no parameter at all keeps "en".
				var cile = "en";
				var loi = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.QueryParameters["language"];
				if (loi != null && loi.Length == 2) cile = loi;
				// Runs before a page is chosen. Exceptions from the locale setup are logged inside
				// ApplyLanguageSettings and do not stop the page from being served.
				this.ApplyLanguageSettings(cile);
				// The file name is compared without regard to case, but the dictionary is indexed
				// with the lowercase literal, so "INDEX.HTML" still finds the "index.html" entry.
				// The max-age of 60 * 60 * 24 * 365 is 31,536,000 seconds, which is one year.
				if (filename.Equals("index.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["index.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("live.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["live.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("quality.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["quality.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("list-users.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["list-users.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("new-user.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["new-user.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("edit-user.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["edit-user.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("event-logs.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["event-logs.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("identify-log.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["identify-log.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("add-person-log.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["add-person-log.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("settings.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["settings.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("user-group.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["user-group.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("access-types.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["access-types.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("time-sets.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["time-sets.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("recorders.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["recorders.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("new-recorder.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["new-recorder.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("edit-recorder.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["edit-recorder.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("new-time-sets.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["new-time-sets.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("edit-time-sets.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["edit-time-sets.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("general-report.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["general-report.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("screening-person-log.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["screening-person-log.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("cabin-summary.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["cabin-summary.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("cabin-cell.html", StringComparison.InvariantCultureIgnoreCase))
				{
					// This page is the only one here cached for 30 seconds instead of one year.
					SetupCache("text/html", 30);
					var page = webPages["cabin-cell.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("overview.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["overview.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("event-summary.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["event-summary.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("far-detail.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["far-detail.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("fte-detail.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["fte-detail.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("ftm-detail.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["ftm-detail.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("ftv-detail.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["ftv-detail.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("ftw-detail.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["ftw-detail.html"];
					return PrepareResponse(page);
				}
				if (filename.Equals("ftx-detail.html", StringComparison.InvariantCultureIgnoreCase))
				{
					SetupCache("text/html", 60 * 60 * 24 * 365);
					var page = webPages["ftx-detail.html"];
					return PrepareResponse(page);
				}
				// A name that matches no known page still gets an HTML response, built by
				// PurgeHtmlContent for the chosen culture. No Cache-Control header is added on
				// this path.
				WebOperationContext.Current.OutgoingResponse.ContentType = "text/html";
				return PrepareResponse(PurgeHtmlContent(cile));
			}
			catch (Exception ex)
			{
				// The caller receives null rather than an error, so the log is the only record of
				// the failure.
				NLogger.GetLogger(ModuleName.Service).LogError(" ==> LocalWebHostService >> MainPages");
				NLogger.GetLogger(ModuleName.Service).LogException(ex);
				return null;
			}
		}

		/// <summary>
		/// Sets the content type and adds a Cache-Control header, so browsers may reuse the
		/// response for maxAge seconds and must revalidate it afterwards. Headers.Add appends, so
		/// calling this twice for one response would add a second Cache-Control value.
		/// </summary>
		private void SetupCache(string contentType, int maxAge)
		{
			WebOperationContext.Current.OutgoingResponse.ContentType = contentType;
			WebOperationContext.Current.OutgoingResponse.Headers.Add("Cache-Control", string.Format("max-age={0}, must-revalidate", maxAge));
		}

		/// <summary>
		/// Apply language settings
		/// </summary>
		/// <param name="culture"></param>
		private void ApplyLanguageSettings(string culture)
		{
			// A null or empty culture, or the literal text "null", falls back to "en" before the
			// cultures are initialized.
			if (string.IsNullOrEmpty(culture) || culture.Equals("null"))
			{
				culture = "en";
			}
			try
			{
				// Exceptions are logged here and not rethrown, so the calling request continues
				// under whatever culture was in effect before.
				LocaleHelper.InitializeCultures(culture);
			}
			catch (Exception ex)
			{
				NLogger.GetLogger(ModuleName.Service).LogException(ex);
			}
		}

		/// <summary>
		///  Images 
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public Stream Images(string id)
		{
			try
			{
				// The content type is set before GetFile is called, and no cache header is added
				// for these files.
				WebOperationContext.Current.OutgoingResponse.ContentType = "image/png";
				return GetFile(id);
			}
			catch (Exception ex)
			{
				NLogger.GetLogger(ModuleName.Service).LogError("==> LocalWebHostService >> Images ");
				NLogger.GetLogger(ModuleName.Service).LogException(ex);
				return null;
			}

		}

		/// <summary>
		/// Gets unidentified image
		/// </summary>
		/// <returns></returns>
		public Stream UnidentifiedImages(string id)
		{
			try
			{
				WebOperationContext.Current.OutgoingResponse.ContentType = "image/png";
				// The stream comes from an error-modalities log entry whose image is marked by
				// convertToPNGWithRedCircle. If the entry has no image, the stream is empty.
				return this.getErrorModalitiesImageDataStream(id);
			}
			catch (Exception ex)
			{
				NLogger.GetLogger(ModuleName.Service).LogError("==> LocalWebHostService >> Images ");
				NLogger.GetLogger(ModuleName.Service).LogException(ex);
				return null;
			}
		}

		public Stream AttachedFaceImages(string id)
		{
			try
			{
				WebOperationContext.Current.OutgoingResponse.ContentType = "image/png";
				// The stream holds the identification record's image after it passes through
				// convertToPNGWithRedCircle. If the record has no image, the stream is empty.
				return this.attachedFaceImages(id);
			}
			catch (Exception ex)
			{
				NLogger.GetLogger(ModuleName.Service).LogError("==> LocalWebHostService >> Images ");
				NLogger.GetLogger(ModuleName.Service).LogException(ex);
				return null;
			}
		}

		public Stream UserPhoto(string id)
		{
			try
			{
				WebOperationContext.Current.OutgoingResponse.ContentType = "image/png";
				// User photos get a one-year max-age (31,536,000 seconds), the same as most of the
				// pages.
				WebOperationContext.Current.OutgoingResponse.Headers.Add("Cache-Control", string.Format("max-age={0}, must-revalidate", 60 * 60 * 24 * 365));
				return getUserPhotoDataStream(id);
			}
			catch (Exception ex)
			{
				NLogger.GetLogger(ModuleName.Service).LogError("==> LocalWebHostService >> Images ");
				NLogger.GetLogger(ModuleName.Service).LogException(ex);
				return null;
			}
		}

		/// <summary>
		/// Produces a 30 by 30 PNG of the user's stored photo. If no photo is stored (null or
		/// zero-length data), the "noimageIcon" resource is used instead. The id must parse as a
		/// 64-bit integer; otherwise Convert.ToInt64 throws, and UserPhoto turns that into a null
		/// result.
		/// </summary>
		private Stream getUserPhotoDataStream(string id)
		{
			MemoryStream stream = new MemoryStream();
			var imageData = userRepository.GetUserPhoto(Convert.ToInt64(id));
			if (imageData != null && imageData.Length > 0)
			{
				using (var inputStream = new MemoryStream(imageData))
				{
					using (var originalImage = new System.Drawing.Bitmap(inputStream))
					{
						// The disposable objects are nested so the input stream, the decoded
						// bitmap and the resized bitmap are all released after saving. Only the
						// output MemoryStream outlives the method.
						using (var resized = CoreHelper.ResizeImage(originalImage, 30, 30, true, false))
						{
							resized.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
							// Saving leaves the stream positioned at its end. Rewinding is
							// required, or the response would read zero bytes.
							stream.Position = 0;
							// WebOperationContext.Current is checked for null so the helper can
							// also run outside a WCF request without throwing.
							if (WebOperationContext.Current != null)
							{
								WebOperationContext.Current.OutgoingRequest.Headers.Add("Access-Control-Allow-Origin", "*");
								WebOperationContext.Current.OutgoingRequest.Method = "GET";
								WebOperationContext.Current.OutgoingResponse.ContentType = "image/png";
							}
						}
					}
				}
			}
			else
			{
				// The placeholder bitmap is cast from the resource manager's object, resized to
				// the same 30 by 30 as real photos, and disposed after being saved.
				using (var resized = CoreHelper.ResizeImage((System.Drawing.Bitmap)resourceManager.GetObject("noimageIcon"), 30, 30, true, false))
				{
					resized.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
					stream.Position = 0;
					if (WebOperationContext.Current != null)
					{
						WebOperationContext.Current.OutgoingRequest.Headers.Add("Access-Control-Allow-Origin", "*");
						WebOperationContext.Current.OutgoingRequest.Method = "GET";
						WebOperationContext.Current.OutgoingResponse.ContentType = "image/png";
					}
				}
			}
			return stream;
		}

		#endregion #endregion

		#region #region Image Operation

		/// <summary>
		///  Image Data Stream
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		private Stream getErrorModalitiesImageDataStream(string id)
		{
			// Loads the error log entry by numeric id. When ImageData is null, an empty stream at
			// position 0 is returned. If the repository returns no entry, dereferencing it throws,
			// and UnidentifiedImages returns null.
			MemoryStream stream = new MemoryStream();
			var errors = eventLogRepository.GetErrorModalitiesLog(Convert.ToInt64(id));
			if (errors.ImageData != null)
			{
				// The stored bytes go through convertToPNGWithRedCircle first. The result is then
				// decoded into a bitmap and saved again as PNG into the output stream.
				using (var inputStream = new MemoryStream(convertToPNGWithRedCircle(errors.ImageData)))
				{
					var bitmap = new System.Drawing.Bitmap(inputStream);
					bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
					// Rewinds the stream so the caller reads the encoded image from its first
					// byte.
					stream.Position = 0;
					if (WebOperationContext.Current != null)
					{
						WebOperationContext.Current.OutgoingRequest.Headers.Add("Access-Control-Allow-Origin", "*");
						WebOperationContext.Current.OutgoingRequest.Method = "GET";
						WebOperationContext.Current.OutgoingResponse.ContentType = "image/png";
					}
				}
			}
			return stream;
		}

		/// <summary>
		///  Image Data Stream
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		private Stream attachedFaceImages(string id)
		{
			MemoryStream stream = new MemoryStream();
			// Follows the same pattern as the error-modalities helper, but uses the identification
			// record's Image bytes from the user repository.
			var recordErrorRate = userRepository.GetIdentificationRecord(Convert.ToInt64(id));
			if (recordErrorRate.Image != null)
			{
				using (var inputStream = new MemoryStream(convertToPNGWithRedCircle(recordErrorRate.Image)))
				{
					var bitmap = new System.Drawing.Bitmap(inputStream);
					bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
					// Without this rewind, the stream handed to WCF would start at its end and
					// send no image data.
					stream.Position = 0;
					if (WebOperationContext.Current != null)
					{
						WebOperationContext.Current.OutgoingRequest.Headers.Add("Access-Control-Allow-Origin", "*");
						WebOperationContext.Current.OutgoingRequest.Method = "GET";
						WebOperationContext.Current.OutgoingResponse.ContentType = "image/png";
					}
				}
			}
			return stream;
		}

		/// <summary>
		/// Get Font
		/// </summary>
		/// <returns></returns>
		public Stream GetFont(string fileName)
		{
			try
			{
				// Unlike Images, no content type is set here, so the response uses whatever
				// content type the hosting setup supplies.
				return GetFile(fileName);
			}
			catch (Exception ex)
			{
				NLogger.GetLogger(ModuleName.Service).LogError("==> LocalWebHostService >> Images ");
				NLogger.GetLogger(ModuleName.Service).LogException(ex);
				return null;
			}
		}

		#endregion #endregion

	}
}
