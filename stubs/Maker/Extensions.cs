// Stand-in for the maker's library Garrolor.CH.Utils (Extensions), which is not served here:
// the extension methods that the service calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garrolor.CH.Utils.Extensions
{
	public static class ExceptionExtensions
	{
		/// <summary>The messages of the exception and of all its inner exceptions, outermost first, joined by " ---> ".</summary>
		public static string GetFullMessage(this Exception exception)
		{
			var messages = new List<string>();
			Collect(exception, messages);
			return string.Join(" ---> ", messages.Where(message => !string.IsNullOrWhiteSpace(message)).Distinct());
		}

		private static void Collect(Exception exception, IList<string> messages)
		{
			if (exception == null)
			{
				return;
			}

			messages.Add(exception.Message);
			if (exception is AggregateException aggregate)
			{
				foreach (var inner in aggregate.InnerExceptions)
				{
					Collect(inner, messages);
				}
			}
			else
			{
				Collect(exception.InnerException, messages);
			}
		}
	}

	public static class DictionaryExtensions
	{
		/// <summary>The value under the key, or defaultValue when the key (or the dictionary) is missing.</summary>
		public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default)
		{
			if (dictionary == null || key == null)
			{
				return defaultValue;
			}

			return dictionary.TryGetValue(key, out var value) ? value : defaultValue;
		}
	}
}
