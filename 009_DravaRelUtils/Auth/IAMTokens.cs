/*
 * Holds an access token together with its refresh token, optional id token, token type and
 * absolute expiry time. It can be built from explicit values, from a lifetime in seconds counted
 * from an issue time, or from the string dictionary of a token endpoint response. IsExpired
 * compares the expiry with the app clock plus a safety margin.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DravaRel.Utils.Services;

namespace DravaRel.Utils.Auth
{
    public class IAMTokens
    {
        public IAMTokens(string accessToken, string refreshToken, DateTime expiryDate)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            ExpiryDate = expiryDate;
        }

        /// <summary>
        /// Expiry is issuedAt plus expiresIn seconds; an issue time of 10:00:00 with 3600 gives
        /// 11:00:00.
        /// </summary>
        public IAMTokens(string accessToken, string refreshToken, int expiresIn, DateTime issuedAt)
            : this(accessToken, refreshToken, issuedAt.AddSeconds(expiresIn))
        {
        }

        public IAMTokens(IDictionary<string, string> tokenResponse)
        {
            if (tokenResponse == null)
            {
                throw new ArgumentNullException(nameof(tokenResponse));
            }

            // A missing or empty access_token throws, while the other fields become null when
            // missing or empty.
            AccessToken = Value(tokenResponse, "access_token")
                ?? throw new ArgumentException("Tokenantwoord bevat geen access_token", nameof(tokenResponse));
            RefreshToken = Value(tokenResponse, "refresh_token");
            IdToken = Value(tokenResponse, "id_token");
            TokenType = Value(tokenResponse, "token_type");

            // A missing or unparseable expires_in counts as zero. The tokens are then expired on
            // creation, and any later IsExpired call with a non-negative margin returns true.
            var expiresIn = int.TryParse(Value(tokenResponse, "expires_in"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var seconds)
                ? seconds
                : 0;
            // Expiry counts from AppDateTime.Now at parse time, not from any server-supplied issue
            // time.
            ExpiryDate = AppDateTime.Now.AddSeconds(expiresIn);
        }

        public string AccessToken { get; }

        public string RefreshToken { get; }

        public DateTime ExpiryDate { get; }

        public string IdToken { get; }

        public string TokenType { get; }

        /// <summary>
        /// Returns true once the expiry falls within the margin; with 30 seconds, a token expiring
        /// at 11:00:00 counts as expired from 10:59:30.
        /// </summary>
        public bool IsExpired(TimeSpan margin) => AppDateTime.Now + margin >= ExpiryDate;

        /// <summary>
        /// An empty string is treated the same as a missing key.
        /// </summary>
        private static string Value(IDictionary<string, string> dictionary, string key)
            => dictionary.TryGetValue(key, out var value) && !string.IsNullOrEmpty(value) ? value : null;
    }
}
