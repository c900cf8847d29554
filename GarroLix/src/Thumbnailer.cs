/*
 * Handles HTTP requests for a scaled-down image of an item attachment, or for an embedded default
 * image when the attachment can't be shown. HandleRequest reads size, uid, msid and attid from the
 * query and looks up the attachment. If it is an image, the handler reads it into a memory stream,
 * shrinks it with CreateThumbnail and writes it to the response. IsValidImage and SetSize set
 * instance fields for the MIME type, output format and target size, and the save calls use those
 * fields. Any exception inside the request's try block falls back to GetDefaultImage.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Web;

using MantisLib;
using AlleNo;

namespace GarroLix
{
	public class Thumbnailer : BaseHttpHandler
	{
		const string IMG_PARAM = "img";
		const string SIZE_PARAM = "size";
		const string DEFAULT_THUMBNAIL = ".noimage.png";

        const string UID = "uid";
        const string MSID = "msid";
        const string ATTID = "attid";

		/// <summary>
		/// IsValidImage writes this field, and ContentMimeType reports whatever it last held.
		/// </summary>
		private string _mimeText = "image/png";
		private ImageFormat _formatType = ImageFormat.Png;
		private ThumbnailSizeType _sizeType = ThumbnailSizeType.Small;

		/// <summary>
		/// Each value is the target length in pixels of the thumbnail's longer edge.
		/// </summary>
		internal enum ThumbnailSizeType 
		{
			Small = 100,
			Medium= 144,
			Large = 288
		}

		/// <summary>
		/// Returns whether the extension is a known image type and, as a side effect, updates
		/// _mimeText and _formatType; an unknown extension leaves both unchanged.
		/// </summary>
		private bool IsValidImage(string fileName)
		{
			bool isValid = false;
			string fileExt = Path.GetExtension(fileName).ToLower();

			switch (fileExt) 
			{
				case ".bmp":
					isValid = true;
					_mimeText = "image/bmp";
					_formatType = ImageFormat.Bmp;
					break;
				case ".jpg": 
				case ".jpeg":
					isValid = true;
					_mimeText = "image/jpeg";
					_formatType = ImageFormat.Jpeg;
					break;
			
				case ".gif":
					isValid = true;
					_mimeText = "image/gif";
					_formatType = ImageFormat.Jpeg;
					break;
		
				case ".png":
					isValid =true;
					_mimeText = "image/png";
					_formatType = ImageFormat.Jpeg;
					break;
		
				default:
					isValid = false;
					break;
		
			}
		
			return isValid;
		}

		private void SetSize (string size)
		{
			int sizeVal;   
			// An unparsable size such as "big" falls back to Small; the enum cast does not check
			// numbers, so e.g. "200" gives a 200-pixel edge.
			if (!Int32.TryParse(size.Trim(), out sizeVal))
			{
				sizeVal = (int)ThumbnailSizeType.Small;
			}

			try
			{
				_sizeType = (ThumbnailSizeType)sizeVal;
			}
			catch
			{
				_sizeType = ThumbnailSizeType.Small;
			}
		}

		private Image CreateThumbnail (Image src) 
		{
			Bitmap finalImage = null;

            try
            {
                Bitmap tmp = new Bitmap(src);
                ImageFormat imgFormat = tmp.RawFormat;

                decimal ratio;
                int width = 0;
                int height = 0;

                //*** If the image is smaller than a thumbnail just output it as is
                if (tmp.Width < (int)_sizeType && tmp.Height < (int)_sizeType)
                {
                    return tmp;
                }

                // The longer edge is scaled to the target and the other edge keeps the ratio; e.g.
                // 400x300 at Small gives ratio 0.25 and so 100x75, with any fraction dropped by
                // the int cast.
                if (tmp.Width > tmp.Height)
                {
                    ratio = (decimal)(int)_sizeType / tmp.Width;
                    width = (int)_sizeType;
                    decimal lnTemp = tmp.Height * ratio;
                    height = (int)lnTemp;
                }
                else
                {
                    ratio = (decimal)(int)_sizeType / tmp.Height;
                    height = (int)_sizeType;
                    decimal lnTemp = tmp.Width * ratio;
                    width = (int)lnTemp;
                }


                finalImage = new Bitmap(width, height);

                Graphics g = Graphics.FromImage(finalImage);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                // The white fill shows through wherever the source image is transparent.
                g.FillRectangle(Brushes.White, 0, 0, width, height);
                g.DrawImage(tmp, 0, 0, width, height);
                tmp.Dispose();
            }
            catch
            {
                //if there is some kind of error, get out of dodge and output a default image.
                return null;
            }
			return finalImage;
		}

		 

		private void GetDefaultImage(HttpContext context)
		{
			Assembly a = Assembly.GetExecutingAssembly();
            Stream s = null;
            Bitmap imgThumb = null;

            string strImg = DEFAULT_THUMBNAIL;

            // The resource name is the runtime type's namespace followed by .noimage.png.
            s = a.GetManifestResourceStream(this.GetType().Namespace + strImg);

			// If the resource is missing, nothing is written and the response body stays empty.
			if(s != null)
			{
				imgThumb = (System.Drawing.Bitmap)Image.FromStream(s);
				imgThumb.Save(context.Response.OutputStream, _formatType);
				s.Close();
				imgThumb.Dispose();
			}
		}

		public override bool RequiresAuthentication
		{
			get {return true;}
		}

		public override string ContentMimeType
		{
			get{return _mimeText;}
		}

		/// <summary>
		/// A content type starting with "image" in any case is enough; otherwise the file extension
		/// decides, and that check also sets the MIME type and format fields.
		/// </summary>
		public bool IsThumbnailable(MantisItemAttachmentFullDetail m)
		{
			if (m.ContentType != null)
			{
				if(m.ContentType.StartsWith("image", System.StringComparison.CurrentCultureIgnoreCase))
				{
					return true;
				}
			}

			return IsValidImage(m.FileName);
		}

		protected override void HandleRequest(HttpContext context)
		{
			MantisItemAttachmentFullDetail mi = new MantisItemAttachmentFullDetail();
			// With no size parameter, the thumbnail uses Small.
			if (string.IsNullOrEmpty(context.Request.QueryString[SIZE_PARAM]))
			{
				_sizeType = ThumbnailSizeType.Small;
			}
			else
			{
				SetSize(context.Request.QueryString[SIZE_PARAM]);
			}

            System.IO.Stream s = new System.IO.MemoryStream();
            int nUID, nMSID, nAttID;
            // A missing or non-numeric id makes int.Parse throw here, outside the try, so no
            // default image is sent.
            nUID = int.Parse(context.Request.QueryString[UID]);
			nMSID = int.Parse(context.Request.QueryString[MSID]);
			nAttID = int.Parse(context.Request.QueryString[ATTID]);

            try
            {
                int nResult;
                // A non-zero result means the attachment details could not be read, so the default
                // image is sent.
                nResult = Helpers.ListAttachmentInfo(nUID, nMSID, nAttID, out mi);

                if (nResult != 0)
                {
                    GetDefaultImage (context);
                }
                else if (IsThumbnailable(mi))
				{
					// The result of GetAttachment is not checked; if s does not hold a readable
					// image, Image.FromStream throws and the catch sends the default image.
					nResult = Helpers.GetAttachment(nUID, nMSID, nAttID, 256*1024, ref s);
                    // try to DrawImage...if an Exception is thrown, then the image is broken...
                    // so show the default image instead.

                    // doing a using since we don't really want to retain the image in memory until the garbage collector
                    // gets around to it, and doing a try/catch/finally would require all sorts of mess down the line just to dispose of the
                    // Image objects.

                    using (System.Drawing.Image fullImage = System.Drawing.Image.FromStream(s))
                    {
                        // A null from CreateThumbnail makes Save throw, and the catch below turns
                        // that into the default image.
                        using (System.Drawing.Image thumbnailImage = CreateThumbnail(fullImage))
                        {
                            thumbnailImage.Save(context.Response.OutputStream, _formatType);
                        }
                    }

                }
                else
                {
                    GetDefaultImage (context);
                }
            }
            catch
            {
                //*** If there is a problem at all - take the coward's way out and just show the default image...
                GetDefaultImage(context);
            }
		}

		/// <summary>
		/// Accepts every request; the only parameter checks are the parses in HandleRequest.
		/// </summary>
		public override bool ValidateParameters(HttpContext context)
		{
			return true;
		}


	}
}
