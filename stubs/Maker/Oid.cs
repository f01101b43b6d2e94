// Stand-in for the maker's library Garrolor.CH.Utils.GeosPro (Oid), which is not served here:
// makes the OID of a new row: an INTERLIS 1 style OID, one fetched from an OID service, or a GUID.
using System;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using Garrolor.CH.Utils.Extensions;
using Garrolor.CH.Utils.Result;
using Newtonsoft.Json.Linq;

namespace Garrolor.CH.Utils.GeosPro.Oid
{
	public enum OidType
	{
		Expli1,
		StandardOid,
		Generic
	}

	public static class Generator
	{
		private const string Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		private const string LettersAndDigits = Letters + "0123456789";
		private const int Expli1Length = 16;

		private static readonly HttpClient OidServiceClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		/// <param name="type">which kind of OID</param>
		/// <param name="uri">StandardOid only: the OID service's request, e.g. {url}/get?prefix={prefix},count=1</param>
		public static Result<string> CreateOid(OidType type, Uri uri)
		{
			switch (type)
			{
				case OidType.Expli1:
					return Result<string>.FromValue(CreateExpli1Oid());
				case OidType.StandardOid:
					return FetchStandardOid(uri);
				case OidType.Generic:
					return Result<string>.FromValue(Guid.NewGuid().ToString());
				default:
					return Result<string>.FromError($"Unknown OID type '{type}'.");
			}
		}

		/// <summary>16 characters, upper case letters and digits, starting with a letter (an OID is also a valid XML name).</summary>
		private static string CreateExpli1Oid()
		{
			var bytes = new byte[Expli1Length];
			using (var random = RandomNumberGenerator.Create())
			{
				random.GetBytes(bytes);
			}

			var chars = new char[Expli1Length];
			chars[0] = Letters[bytes[0] % Letters.Length];
			for (var i = 1; i < Expli1Length; i++)
			{
				chars[i] = LettersAndDigits[bytes[i] % LettersAndDigits.Length];
			}

			return new string(chars);
		}

		private static Result<string> FetchStandardOid(Uri uri)
		{
			if (uri == null)
			{
				return Result<string>.FromError("No OID service address given for a STANDARDOID.");
			}

			try
			{
				using (var response = OidServiceClient.GetAsync(uri).ConfigureAwait(false).GetAwaiter().GetResult())
				{
					var body = response.Content == null ? string.Empty : response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode)
					{
						return Result<string>.FromError($"The OID service {uri} answered {(int) response.StatusCode} {response.ReasonPhrase}: {body}");
					}

					var oid = ReadFirstOid(body);
					return string.IsNullOrEmpty(oid)
						? Result<string>.FromError($"The OID service {uri} answered no OID.")
						: Result<string>.FromValue(oid);
				}
			}
			catch (Exception ex)
			{
				return Result<string>.FromError($"The OID service {uri} could not be asked: {ex.GetFullMessage()}");
			}
		}

		/// <summary>The first OID of the answer: plain text (one OID a line), a JSON string or a JSON array of strings.</summary>
		private static string ReadFirstOid(string body)
		{
			var text = (body ?? string.Empty).Trim();
			if (text.StartsWith("[") || text.StartsWith("\""))
			{
				var token = JToken.Parse(text);
				var first = token.Type == JTokenType.Array ? token.First : token;
				return first?.ToString().Trim();
			}

			return text.Split(new[] { '\r', '\n', ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Trim()).FirstOrDefault(line => line.Length > 0);
		}
	}
}
