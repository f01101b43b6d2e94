// Stand-in for the maker's library Garrolor.CH.Utils (Result), which is not served here:
// a value or an error message, as the providers, services and controllers pass them on.
using System;

namespace Garrolor.CH.Utils.Result
{
	public sealed class Result<T>
	{
		private readonly T _value;

		private Result(bool success, T value, string error)
		{
			Success = success;
			_value = value;
			Error = error;
		}

		public bool Success { get; }

		public string Error { get; }

		public T Value
		{
			get
			{
				if (!Success)
				{
					throw new InvalidOperationException("The result holds no value: " + Error);
				}

				return _value;
			}
		}

		public static Result<T> FromValue(T value)
		{
			return new Result<T>(true, value, null);
		}

		public static Result<T> FromError(string message)
		{
			return new Result<T>(false, default, string.IsNullOrWhiteSpace(message) ? "Unknown error" : message);
		}

		/// <summary>The error text of a failed result; the value as text of a successful one.</summary>
		public string ToPrettyString()
		{
			return Success ? _value?.ToString() ?? string.Empty : Error;
		}

		public override string ToString()
		{
			return ToPrettyString();
		}
	}
}
