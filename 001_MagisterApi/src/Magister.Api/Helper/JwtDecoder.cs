/*
 * Reads the claims of a JWT: it takes the second dot-separated part, turns base64url into padded
 * base64, decodes the bytes as UTF-8 and parses the JSON into a dictionary, skipping the header
 * and signature.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Magister.Api.Helper
{
    public static class JwtDecoder
    {
        public static Dictionary<string, object> DecodeJwtPayload(string jwtInput)
        {
            //Extract the payload (skip header)
            var b64payload = jwtInput.Split('.').Skip(1).FirstOrDefault();

            // Base64url to base64
            b64payload = b64payload.Replace('-', '+').Replace('_', '/');

            // Base64 padding
            int i = b64payload.Length % 4;
            // Example: a length of 22 leaves a remainder of 2, so two '=' are added to reach 24; a
            // remainder of 0 adds none.
            if (i > 0)
                b64payload += new string('=', 4 - i);

            //Convert base64 string to bytearray
            var base64EncodedBytes = Convert.FromBase64String(b64payload);

            //Convert bytearray to string
            var jsonPayload = Encoding.UTF8.GetString(base64EncodedBytes, 0, base64EncodedBytes.Length);

            //Convert string to Dictionary
            try
            {
                // Only JSON parse errors are caught here and give null; bad base64 makes
                // Convert.FromBase64String throw before this point, and input with no '.' has no
                // payload part, so the Replace call throws.
                var decodedValue = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonPayload);
                return decodedValue;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
