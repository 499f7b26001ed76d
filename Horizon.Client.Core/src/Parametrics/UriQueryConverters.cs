/*
 * Converts raw query-string values into the object type picked by a UriQueryConverters member. It
 * also defines the exception that parameter handling raises, carrying an exit code and an optional
 * message for the user.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Primitives;

namespace Horizon.Client.Parametrics;

static class UriQueryConvert {

	public static object ToBoolean(StringValues value) => value.ToString().ToBoolean();

	/// <summary>
	/// Drops null or whitespace-only entries and unescapes the rest, so "a%20b" and " " give a
	/// one-item list holding "a b".
	/// </summary>
	public static object ToStringArray(StringValues value) => value.Where(v => !string.IsNullOrWhiteSpace(v)).Select(v => Uri.UnescapeDataString(v)).ToList();

	/// <summary>
	/// Any member other than Boolean or StringArray falls back to the comma-joined string form of
	/// the values.
	/// </summary>
	public static object Convert(this UriQueryConverters converter, StringValues value) =>
		converter switch {
			UriQueryConverters.Boolean     => ToBoolean(value),
			UriQueryConverters.StringArray => ToStringArray(value),
			_                              => value.ToString()
		};
} // static class

public class ParametricException : Exception {

	public ExitCode ExitCode { get; private init; }

	public string UserMessage { get; private init; }

	public ParametricException(ExitCode exitCode, string message, string userMessage = null)
		: base(message) {
		this.ExitCode    = exitCode;
		this.UserMessage = userMessage;
	}
}
