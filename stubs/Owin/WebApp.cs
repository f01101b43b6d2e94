// Stand-in for the Microsoft.Owin.Hosting and Microsoft.Owin.Host.HttpListener packages, which are not served here:
// WebApp.Start runs the startup on an app builder, then serves its pipeline over System.Net.HttpListener.
// Each HttpListenerContext becomes an HttpRequestMessage, goes through the pipeline (an HttpMessageInvoker over
// the handlers, ending in the HttpServer of app.UseWebApi), and the HttpResponseMessage is copied back.
// Requests are served concurrently, each on a task. Disposing the returned object stops the listener.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Owin.Builder;
using Owin;

namespace Microsoft.Owin.Hosting
{
	public static class WebApp
	{
		/// <param name="url">e.g. http://localhost:9081/ or http://+:9081/ (a missing trailing '/' is added)</param>
		/// <param name="startup">e.g. Startup.Configuration</param>
		public static IDisposable Start(string url, Action<IAppBuilder> startup)
		{
			if (string.IsNullOrWhiteSpace(url))
			{
				throw new ArgumentNullException(nameof(url));
			}

			if (startup == null)
			{
				throw new ArgumentNullException(nameof(startup));
			}

			var prefix = url.EndsWith("/") ? url : url + "/";
			var builder = new AppBuilder();
			builder.Properties["host.Addresses"] = new List<string> { prefix };
			startup(builder);
			var host = new HttpListenerHost(prefix, builder);
			host.Start();
			return host;
		}
	}

	internal sealed class HttpListenerHost : IDisposable
	{
		private const string IsLocalKey = "MS_IsLocal";

		private readonly HttpListener _listener = new HttpListener();
		private readonly AppBuilder _builder;
		private readonly HttpMessageInvoker _invoker;
		private readonly CancellationTokenSource _stopping = new CancellationTokenSource();
		private Task _loop;

		public HttpListenerHost(string prefix, AppBuilder builder)
		{
			_builder = builder;
			_invoker = new HttpMessageInvoker(builder.Build(), false);
			_listener.Prefixes.Add(prefix);
		}

		public void Start()
		{
			_listener.Start();
			_loop = Task.Run(ListenAsync);
		}

		public void Dispose()
		{
			if (_stopping.IsCancellationRequested)
			{
				return;
			}

			_stopping.Cancel();
			try
			{
				_listener.Stop();
				_listener.Close();
			}
			catch (ObjectDisposedException)
			{
			}

			try
			{
				_loop?.Wait(TimeSpan.FromSeconds(5));
			}
			catch (AggregateException)
			{
			}

			_invoker.Dispose();
			_builder.DisposeMiddleware();
		}

		private async Task ListenAsync()
		{
			while (!_stopping.IsCancellationRequested)
			{
				HttpListenerContext context;
				try
				{
					context = await _listener.GetContextAsync().ConfigureAwait(false);
				}
				catch (Exception) when (_stopping.IsCancellationRequested)
				{
					return;
				}
				catch (HttpListenerException)
				{
					continue;
				}

				var _ = Task.Run(() => ServeAsync(context));
			}
		}

		private async Task ServeAsync(HttpListenerContext context)
		{
			try
			{
				using (var request = await ToRequestMessageAsync(context.Request).ConfigureAwait(false))
				using (var response = await _invoker.SendAsync(request, _stopping.Token).ConfigureAwait(false))
				{
					await CopyResponseAsync(response, context.Response, request.Method == HttpMethod.Head).ConfigureAwait(false);
				}
			}
			catch (Exception ex)
			{
				TryAnswerError(context.Response, ex);
			}
			finally
			{
				try
				{
					context.Response.Close();
				}
				catch (Exception)
				{
					// the client is gone
				}
			}
		}

		private static async Task<HttpRequestMessage> ToRequestMessageAsync(HttpListenerRequest listenerRequest)
		{
			var request = new HttpRequestMessage(new HttpMethod(listenerRequest.HttpMethod), listenerRequest.Url);
			if (listenerRequest.HasEntityBody)
			{
				// The whole request body is copied into memory before the pipeline sees the
				// request. Katana's HttpListener server instead hands the listener's input stream
				// on as the OWIN request body.
				using (var body = new MemoryStream())
				{
					await listenerRequest.InputStream.CopyToAsync(body).ConfigureAwait(false);
					request.Content = new ByteArrayContent(body.ToArray());
				}
			}

			foreach (var name in listenerRequest.Headers.AllKeys)
			{
				var value = listenerRequest.Headers[name];
				if (request.Headers.TryAddWithoutValidation(name, value))
				{
					continue;
				}

				// A content header (Content-Type, Content-Length...): a request without a body gets an empty content to carry it.
				if (request.Content == null)
				{
					request.Content = new ByteArrayContent(new byte[0]);
				}

				if (string.Equals(name, "Content-Length", StringComparison.OrdinalIgnoreCase))
				{
					continue; // the content knows its length
				}

				request.Content.Headers.TryAddWithoutValidation(name, value);
			}

			var isLocal = listenerRequest.IsLocal;
			request.Properties[IsLocalKey] = new Lazy<bool>(() => isLocal);
			return request;
		}

		private static async Task CopyResponseAsync(HttpResponseMessage response, HttpListenerResponse listenerResponse, bool isHead)
		{
			listenerResponse.StatusCode = (int) response.StatusCode;
			if (!string.IsNullOrEmpty(response.ReasonPhrase))
			{
				listenerResponse.StatusDescription = response.ReasonPhrase;
			}

			foreach (var header in response.Headers)
			{
				CopyHeader(listenerResponse, header.Key, header.Value);
			}

			// The response body is likewise buffered in full and sent with its length set.
			// Katana's server instead gives the pipeline the listener's output stream to write to
			// directly.
			var body = response.Content == null ? new byte[0] : await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
			if (response.Content != null)
			{
				foreach (var header in response.Content.Headers)
				{
					CopyHeader(listenerResponse, header.Key, header.Value);
				}
			}

			var hasBody = !isHead && response.StatusCode != HttpStatusCode.NoContent && response.StatusCode != HttpStatusCode.NotModified;
			listenerResponse.ContentLength64 = hasBody ? body.Length : 0;
			if (hasBody && body.Length > 0)
			{
				await listenerResponse.OutputStream.WriteAsync(body, 0, body.Length).ConfigureAwait(false);
			}
		}

		private static void CopyHeader(HttpListenerResponse listenerResponse, string name, IEnumerable<string> values)
		{
			switch (name.ToLowerInvariant())
			{
				case "content-length":
				case "transfer-encoding":
				case "connection":
				case "keep-alive":
					return; // the listener writes these itself
				case "content-type":
					listenerResponse.ContentType = string.Join(", ", values);
					return;
			}

			foreach (var value in values)
			{
				listenerResponse.AppendHeader(name, value);
			}
		}

		private static void TryAnswerError(HttpListenerResponse listenerResponse, Exception ex)
		{
			try
			{
				var body = System.Text.Encoding.UTF8.GetBytes("Internal server error: " + ex.Message);
				listenerResponse.StatusCode = (int) HttpStatusCode.InternalServerError;
				listenerResponse.ContentType = "text/plain; charset=utf-8";
				listenerResponse.ContentLength64 = body.Length;
				listenerResponse.OutputStream.Write(body, 0, body.Length);
			}
			catch (Exception)
			{
				// headers already sent or the client is gone
			}
		}
	}
}
