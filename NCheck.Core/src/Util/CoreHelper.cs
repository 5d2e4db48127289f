/*
 * Resizes images by fitting a bitmap inside a target box on a white canvas, and converts images to
 * and from Base64 text. Both public ResizeImage overloads funnel into the private one. The NImage
 * extension turns a size class into a square target box, converts the image to a Bitmap and wraps
 * the result back into an NImage. The Bitmap overload passes the bitmap's own dimensions through.
 * When the private resizer returns null, the NImage path returns a clone of its input instead.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using Neurotec.Images;
using NCheck.Core.Model;
using NCheck.Core.Model.Custom;

namespace NCheck.Core.Util
{
    public static class CoreHelper
    {

        /// <summary>
        /// Converts a System.Drawing.Image to Base64 string
        /// </summary>
        public static string ImageToBase64(Image image, ImageFormat format)
        {
            using (MemoryStream ms = new System.IO.MemoryStream())
            {
                // Convert Image to byte[]
                image.Save(ms, format);

                //Convert byte[] to Base64 String
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// Converts a Base64 string to image
        /// </summary>
        public static Image Base64ToImage(string base64String)
        {
            // Text that is not valid Base64 throws FormatException, and a null argument throws as
            // well.
            byte[] imageBytes = Convert.FromBase64String(base64String);
            // The stream is not disposed here, because GDI+ needs a stream passed to
            // Image.FromStream to stay open for as long as the returned Image is used.
            MemoryStream ms = new MemoryStream(imageBytes, 0, imageBytes.Length);
            ms.Write(imageBytes, 0, imageBytes.Length);
            return Image.FromStream(ms, true);
        }

        /// <summary>
        /// Scales a System.Drawing.Image
        /// </summary>
        private static Bitmap ResizeImage(Bitmap image, int resizeWidth, int resizeHeight, int originalWidth, int originalHeight, bool clipCircle = false)
        {
            try
            {
                // The target is clamped to the source size, so the method never enlarges: a 100x50
                // source asked for 224x224 yields a 100x50 canvas.
                resizeWidth = resizeWidth > originalWidth ? originalWidth : resizeWidth;
                resizeHeight = resizeHeight > originalHeight ? originalHeight : resizeHeight;

                Bitmap newImage = new Bitmap(resizeWidth, resizeHeight);
                Graphics gdiGraphic = Graphics.FromImage(newImage);

                gdiGraphic.InterpolationMode = InterpolationMode.HighQualityBicubic;
                gdiGraphic.SmoothingMode = SmoothingMode.HighQuality;
                gdiGraphic.PixelOffsetMode = PixelOffsetMode.HighQuality;
                gdiGraphic.CompositingQuality = CompositingQuality.HighQuality;

                // The smaller axis ratio wins so that the whole picture fits. Example: a 1000x500
                // source in a 224x224 box gives ratios 0.224 and 0.448, so newRatio is 0.224 and
                // the picture is drawn at 224x112.
                double resizeRatioWidth = (double)resizeWidth / (double)originalWidth;
                double resizeRatioHeight = (double)resizeHeight / (double)originalHeight;
                double newRatio = resizeRatioWidth < resizeRatioHeight ? resizeRatioWidth : resizeRatioHeight;

                int newWidth = Convert.ToInt32(originalHeight * newRatio);
                int newHeight = Convert.ToInt32(originalWidth * newRatio);
                // These offsets centre the picture and leave white bands on either side; in the
                // 1000x500 example X is 0 and Y is (224 - 112) / 2 = 56.
                int adjustCenterX = Convert.ToInt32((resizeWidth - (originalWidth * newRatio)) / 2);
                int adjustCenterY = Convert.ToInt32((resizeHeight - (originalHeight * newRatio)) / 2);

                // The canvas is filled white before any clip is set, so both the letterbox bands
                // and the area outside a circle clip stay white.
                gdiGraphic.Clear(Color.White);

                if (clipCircle)
                {
                    // The ellipse is inset by a fifth of the canvas on each side, so it spans the
                    // middle three fifths; later drawing lands only inside it.
                    GraphicsPath path = new GraphicsPath();
                    path.AddEllipse(
                        resizeWidth / 5,
                        resizeHeight / 5,
                        (resizeWidth / 5) * 3,
                        (resizeHeight / 5) * 3);
                    gdiGraphic.SetClip(path);
                }

                // The Rectangle takes newHeight as its width and newWidth as its height, so the
                // drawn size is originalWidth * newRatio by originalHeight * newRatio, which
                // matches the 224x112 example.
                Rectangle gdiRect = new Rectangle(adjustCenterX, adjustCenterY, newHeight, newWidth);
                // Copies the source DPI so that the output reports the same physical resolution.
                newImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

                using (ImageAttributes wrapMode = new ImageAttributes())
                {
                    // Mirrored tiling makes bicubic sampling at the source edges reuse edge pixels
                    // instead of blending in the background, which avoids a faint border.
                    wrapMode.SetWrapMode(WrapMode.TileFlipXY);
                    gdiGraphic.DrawImage(image, gdiRect, 0, 0, originalWidth, originalHeight, GraphicsUnit.Pixel, wrapMode);
                    return newImage;
                }
            }
            catch (Exception)
            {
                // Any failure, for instance a zero size that new Bitmap rejects, yields null, and
                // callers must handle that.
                return null;
            }
        }

        public static NImage ResizeImage(this NImage oriImage, ImageSize size, bool keepAspectRatio)
        {
            // oriBitmap is disposed when the method returns; the returned NImage is built from
            // resizedBitmap, not from oriBitmap.
            using (var oriBitmap = oriImage.ToBitmap())
            {

                // Check the passed in image size could be adjusted to which size...
                int minWidth = 224, minHeight = 224;

                // Small and any other size keep the 224 box, Medium maps to 512 and Large to 960;
                // the box is always square and the image is fitted inside it.
                switch (size)
                {
                    case ImageSize.Medium:
                        minWidth = minHeight = 512;
                        break;

                    case ImageSize.Large:
                        minWidth = minHeight = 960;
                        break;

                    default:
                        break;
                }

                NImage resizedImage = null;
                var resizedBitmap = CoreHelper.ResizeImage(oriBitmap, minWidth, minHeight, oriBitmap.Width, oriBitmap.Height, false);
                if (resizedBitmap == null)
                {
                    // Just clone the oriImage...
                    resizedImage = (NImage)oriImage.Clone();
                }
                else
                {
                    resizedImage = NImage.FromBitmap(resizedBitmap);
                }

                return resizedImage;
            }
        }

        public static Bitmap ResizeImage(Bitmap oriImage, int width, int height, bool keepAspectRatio, bool clipCircle)
        {
            // The bitmap's own width and height serve as the original dimensions.
            return ResizeImage(oriImage, width, height, oriImage.Width, oriImage.Height, clipCircle);
        }
    }
}
