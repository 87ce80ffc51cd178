/*
 * Builds a product/version user agent value from an app name, the app version and a device
 * description. Also holds default headers to stamp onto outgoing requests.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using Plugin.DeviceInfo.Abstractions;

namespace DravaRel.Utils.Piwik
{
    public class UserAgent
    {
        public UserAgent(string name, string version, string comment)
        {
            // A blank name throws, and a blank version becomes "0.0.0".
            Name = string.IsNullOrWhiteSpace(name) ? throw new ArgumentException("Geen naam opgegeven", nameof(name)) : name;
            Version = string.IsNullOrWhiteSpace(version) ? "0.0.0" : version;
            Comment = comment;
        }

        public string Name { get; }
        public string Version { get; }
        public string Comment { get; }

        /// <summary>
        /// Example: name App, version 1.2 and comment "Model; Platform 14" give "App/1.2 (Model;
        /// Platform 14)". A blank comment drops the parentheses.
        /// </summary>
        public override string ToString()
            => string.IsNullOrWhiteSpace(Comment) ? $"{Name}/{Version}" : $"{Name}/{Version} ({Comment})";
    }

    public static class UserAgentExtensions
    {
        public static UserAgent CreateUserAgent(this string clientName, IDeviceInfo deviceInfo)
        {
            // Without device info the comment is null, so ToString leaves it out.
            var comment = deviceInfo == null ? null : $"{deviceInfo.Model}; {deviceInfo.Platform} {deviceInfo.Version}";
            return new UserAgent(clientName, Xamarin.Essentials.AppInfo.VersionString, comment);
        }
    }

    public class DefaultRequestHeaders
    {
        private readonly Dictionary<string, string> headers;

        public DefaultRequestHeaders(IDictionary<string, string> headers)
        {
            // Copied into a case-insensitive dictionary, so later changes to the caller's
            // dictionary are not seen here. Source keys differing only in case make this
            // constructor throw.
            this.headers = headers == null
                ? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                : new Dictionary<string, string>(headers, StringComparer.OrdinalIgnoreCase);
        }

        public IReadOnlyDictionary<string, string> Headers => headers;

        public void ApplyTo(HttpRequestHeaders requestHeaders)
        {
            foreach (var header in headers)
            {
                // Removing first makes each value replace an existing header instead of adding a
                // second value. TryAddWithoutValidation skips format checks, and its false result
                // is ignored.
                requestHeaders.Remove(header.Key);
                requestHeaders.TryAddWithoutValidation(header.Key, header.Value);
            }
        }
    }
}
