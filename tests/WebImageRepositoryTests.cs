/*
 * Runs WebImageRepository inside a real ASP.NET application domain and sends the results back as
 * strings. The test copies its assemblies into a temporary bin folder, creates Host there through
 * ApplicationHost, and compares what Run returns. Run fakes a request for view.aspx, then checks
 * that an image's URL is "view.aspx?img=" plus a checksum of its saved bytes, that equal images
 * share one URL, that the image is kept in application state and that null gives an empty source.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using DevExpress.XtraPrinting.Export.Web;
using DevExpress.XtraReports.Web;
using Xunit;

namespace ReportEngine.Tests {
	public class WebImageRepositoryTests {
		/// <summary>
		/// Derives from MarshalByRefObject so the test calls it through a proxy across domains;
		/// only the string array crosses back.
		/// </summary>
		public class Host : MarshalByRefObject {
			/// <summary>
			/// Two calls with the same color give byte-identical images, so both should map to the
			/// same name.
			/// </summary>
			static Image Png(Color color) {
				Bitmap bmp = new Bitmap(4, 4);
				bmp.SetPixel(1, 2, color);
				MemoryStream ms = new MemoryStream();
				bmp.Save(ms, ImageFormat.Png);
				return Image.FromStream(ms);
			}
			/// <summary>
			/// Keeps two sums modulo 65521 over the saved bytes, a from 1 and b from 0; for a
			/// single byte 5, a = 6 and b = 6, giving "img" + (6 &lt;&lt; 16 | 6) = "img393222".
			/// </summary>
			static string Name(Image img) {
				MemoryStream ms = new MemoryStream();
				img.Save(ms, img.RawFormat);
				uint a = 1, b = 0;
				foreach(byte x in ms.ToArray()) {
					a = (a + x) % 65521;
					b = (b + a) % 65521;
				}
				return "img" + ((b << 16) | a);
			}
			public string[] Run() {
				// The repository reads the current request and the page's application state, so a
				// context is installed and the page processed first.
				HttpContext context = new HttpContext(new SimpleWorkerRequest("view.aspx", "", new StringWriter()));
				HttpContext.Current = context;
				Page page = new Page();
				page.ProcessRequest(context);
				IImageRepository repo = new WebImageRepository(page);
				Image first = Png(Color.Red), second = Png(Color.Red);
				MemoryStream iconStream = new MemoryStream();
				SystemIcons.Application.Save(iconStream);
				Image icon = Image.FromStream(iconStream);
				// The icon's key is taken from its returned URL instead of being recomputed.
				string iconSource = repo.GetImageSource(icon);
				return new[] { Name(first), repo.GetImageSource(first), repo.GetImageSource(second),
					(page.Application[Name(first)] == first).ToString(), repo.GetImageSource(null),
					(page.Application[iconSource.Substring("view.aspx?img=".Length)] == icon).ToString() };
			}
		}
		[Fact]
		public void ImagesGetChecksumUrlsAndStayInApplicationState() {
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			string from = Path.GetDirectoryName(new Uri(typeof(Host).Assembly.CodeBase).LocalPath);
			Directory.CreateDirectory(Path.Combine(dir, "bin"));
			try {
				foreach(string dll in Directory.GetFiles(from, "*.dll"))
					File.Copy(dll, Path.Combine(dir, "bin", Path.GetFileName(dll)));
				// CreateApplicationHost loads Host from the application's bin folder, which is why
				// the assemblies were copied there.
				Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/a", dir);
				string[] results = host.Run();
				Assert.Equal(new[] { "view.aspx?img=" + results[0], "view.aspx?img=" + results[0], "True", "", "True" }, results.Skip(1));
			} finally {
				Directory.Delete(dir, true);
			}
		}
	}
}
