using System;
using DevExpress.XtraPrinting.Export.Web;
using System.Drawing;
using System.Drawing.Imaging;
using System.Web.UI;
using System.IO;
using DevExpress.XtraPrinting.Native;

namespace DevExpress.XtraReports.Web {
	class WebImageRepository : IImageRepository{
		Page page;
		public WebImageRepository(Page page) {
			this.page = page;
		}
		#region IImageRepository Members
		/// <summary>
		/// A null image yields an empty source. Images are kept in application state under a
		/// checksum of their encoded bytes, so equal images share one URL and the first stored
		/// stays. An image whose format has no encoder (a bitmap made in memory, an icon) is
		/// encoded as PNG.
		/// </summary>
		string IImageRepository.GetImageSource(Image img) {
			if(img == null) return "";
			string name = GetImageName(img);
			string pageName = GetPageName();
			if(page.Application[name] == null)
				page.Application[name] = img;
			return string.Format("{0}?img={1}", pageName, name);
		}
		string GetImageName(Image img) {
			MemoryStream ms = new MemoryStream();
			ImageFormat format = img.RawFormat;
			if(Array.Find(ImageCodecInfo.GetImageEncoders(), codec => codec.FormatID == format.Guid) == null)
				format = ImageFormat.Png;
			img.Save(ms, format);
			Adler32 adler32 = new Adler32();
			adler32.Calculate(ms.ToArray(), 0, (int)ms.Length);
			return string.Format("img{0}", adler32.Checksum);
		}
		/// <summary>
		/// Returns only the last path segment, so the URL is relative to the current page:
		/// "/a/view.aspx" gives "view.aspx".
		/// </summary>
		string GetPageName() {
			string url = page.Request.CurrentExecutionFilePath;
			string[] urlParts = url.Split('/');
			return urlParts[urlParts.Length - 1];
		}
		#endregion
	}
}
