// Stand-in for the servers that the map and PDF endpoints call and that can't be had here, on one HttpListener at
// http://localhost:9090/ (PdfServiceUrl and data/MapServiceConfig.json name it):
// - the PDF/render service, GET /pdf?url=...: a PDF holding the text of the page at url; with &image=true a PNG of the
//   app's render page (.../render?configGuid=...): the geometries of that map config drawn in its style, at its size,
//   transparent elsewhere;
// - a WMS server, GET /wms?request=GetMap&width=...&height=...: a PNG of that size in one plain colour;
// - GET /last: the url the PDF/render service was last asked for; GET /lastconfig: the map config it last rendered.
// The app's pages come from the service whose URL is the first argument (default http://localhost:9081/): the render
// page's map config from its api/Map/config/{guid}, any other page by the url's path and query.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;

namespace Garrolor.CH.GeosProServicesApi.StubServers
{
	public static class Program
	{
		private const string Prefix = "http://localhost:9090/";
		private static readonly Color WmsColor = Color.FromArgb(200, 230, 200);
		private static readonly HttpClient Client = new HttpClient();
		private static Uri _service;
		private static string _last = "";
		private static string _lastConfig = "";

		public static void Main(string[] args)
		{
			_service = new Uri(args.Length > 0 ? args[0] : "http://localhost:9081/");
			var listener = new HttpListener();
			listener.Prefixes.Add(Prefix);
			listener.Start();
			Console.WriteLine($"stand-in PDF/render and WMS servers listening on {Prefix}");
			while (true)
			{
				var context = listener.GetContext();
				Task.Run(() => Serve(context));
			}
		}

		private static void Serve(HttpListenerContext context)
		{
			var query = context.Request.QueryString;
			try
			{
				switch (context.Request.Url.AbsolutePath)
				{
					case "/pdf":
						_last = query["url"];
						var page = new Uri(query["url"]);
						if (query["image"] == "true")
						{
							Answer(context, "image/png", Render(HttpUtility.ParseQueryString(page.Query)["configGuid"]));
						}
						else
						{
							Answer(context, "application/pdf", Pdf(Client.GetStringAsync(new Uri(_service, page.PathAndQuery)).Result));
						}
						break;
					case "/wms":
						// This answers every /wms request with a PNG, whatever its request,
						// FORMAT, LAYERS or BBOX. A WMS server answers GetCapabilities with XML
						// and GetMap in the format asked for.
						using (var image = new Bitmap(int.Parse(query["width"]), int.Parse(query["height"]), PixelFormat.Format32bppArgb))
						{
							Graphics.FromImage(image).Clear(WmsColor);
							Answer(context, "image/png", Png(image));
						}
						break;
					case "/last":
						Answer(context, "text/plain", Encoding.UTF8.GetBytes(_last));
						break;
					case "/lastconfig":
						Answer(context, "application/json", Encoding.UTF8.GetBytes(_lastConfig));
						break;
					default:
						context.Response.StatusCode = 404;
						break;
				}
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine(ex);
				context.Response.StatusCode = 500;
			}
			context.Response.Close();
		}

		/// <summary>The render page: the map config's GeoJSON geometries within its bounding box (minX,minY,maxX,maxY).</summary>
		private static byte[] Render(string configGuid)
		{
			var config = JObject.Parse(_lastConfig = Client.GetStringAsync(new Uri(_service, "api/Map/config/" + configGuid)).Result);
			var box = config.Value<string>("boundingBox").Split(',').Select(value => double.Parse(value, CultureInfo.InvariantCulture)).ToArray();
			int width = config.Value<int>("width"), height = config.Value<int>("height");
			var style = config["style"];
			var fill = new SolidBrush(ColorTranslator.FromHtml(style.Value<string>("fillColor")));
			var stroke = new Pen(ColorTranslator.FromHtml(style.Value<string>("strokeColor")), style.Value<float>("strokeWidth"));
			var circleFill = new SolidBrush(ColorTranslator.FromHtml(style.Value<string>("circleFillColor")));
			var circleStroke = new Pen(ColorTranslator.FromHtml(style.Value<string>("circleStrokeColor")), style.Value<float>("circleStrokeWidth"));
			var radius = style.Value<float>("circleRadius");
			using (var image = new Bitmap(width, height, PixelFormat.Format32bppArgb))
			using (var graphics = Graphics.FromImage(image))
			{
				PointF ToPixel(JToken position) => new PointF(
					(float)((position.Value<double>(0) - box[0]) / (box[2] - box[0]) * width),
					(float)((box[3] - position.Value<double>(1)) / (box[3] - box[1]) * height));

				foreach (var geometry in config["geometry"].Select(json => JObject.Parse(json.Value<string>())))
				{
					var type = geometry.Value<string>("type");
					var parts = Parts(geometry["coordinates"]).Select(part => part.Select(ToPixel).ToArray()).ToList();
					if (type.EndsWith("Polygon"))
					{
						var path = new GraphicsPath(FillMode.Alternate);
						parts.ForEach(path.AddPolygon);
						graphics.FillPath(fill, path);
						graphics.DrawPath(stroke, path);
					}
					else if (type.EndsWith("LineString"))
					{
						parts.ForEach(line => graphics.DrawLines(stroke, line));
					}
					else
					{
						foreach (var point in parts.SelectMany(part => part))
						{
							graphics.FillEllipse(circleFill, point.X - radius, point.Y - radius, 2 * radius, 2 * radius);
							graphics.DrawEllipse(circleStroke, point.X - radius, point.Y - radius, 2 * radius, 2 * radius);
						}
					}
				}
				return Png(image);
			}
		}

		/// <summary>The position lists of GeoJSON coordinates: one for a point, a line or points, one per ring or line otherwise.</summary>
		private static IEnumerable<IEnumerable<JToken>> Parts(JToken coordinates)
		{
			if (coordinates[0].Type != JTokenType.Array) return new[] { new[] { coordinates } };
			if (coordinates[0][0].Type != JTokenType.Array) return new[] { coordinates.Children().AsEnumerable() };
			return coordinates.Children().SelectMany(Parts);
		}

		/// <summary>A one-page PDF holding the text, one line a line, in Helvetica (characters outside ASCII as '?').</summary>
		private static byte[] Pdf(string text)
		{
			var lines = text.Replace("\r", "").Split('\n').Take(60)
				.Select(line => "(" + new string(line.Select(c => c < 32 || c > 126 ? '?' : c).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj T*");
			var content = "BT /F1 10 Tf 12 TL 40 800 Td " + string.Join(" ", lines) + " ET";
			var objects = new[]
			{
				"<< /Type /Catalog /Pages 2 0 R >>",
				"<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
				"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
				"<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
				$"<< /Length {content.Length} >>\nstream\n{content}\nendstream"
			};
			var pdf = new StringBuilder("%PDF-1.4\n");
			var offsets = new List<int>();
			for (var i = 0; i < objects.Length; i++)
			{
				offsets.Add(pdf.Length);
				pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
			}
			var xref = pdf.Length;
			pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
			offsets.ForEach(offset => pdf.Append($"{offset:D10} 00000 n \n"));
			pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
			return Encoding.ASCII.GetBytes(pdf.ToString());
		}

		private static byte[] Png(Image image)
		{
			using (var stream = new MemoryStream())
			{
				image.Save(stream, ImageFormat.Png);
				return stream.ToArray();
			}
		}

		private static void Answer(HttpListenerContext context, string contentType, byte[] body)
		{
			context.Response.ContentType = contentType;
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
		}
	}
}
