/*
 * Splits a URL or a bare query string into a dictionary of parameters, keyed by the text before
 * '=' and valued by the text after it.
 */
using System;
using System.Collections.Generic;

namespace Magister.Core.Helper
{
    public static class UrlHelper
    {
        public static Dictionary<string,string> GetQueryParameters(string dataWithQuery)
        {
            Dictionary<string, string> parameterDictionary = new Dictionary<string, string>();

            var urlParts = dataWithQuery.Split('?');
            if (urlParts.Length > 0)
            {
                // The text after the first '?' is the query; without a '?' the whole input is
                // used. For example, "x=1&y" gives {x:"1", y:""}.
                string parameters = urlParts.Length > 1 ? urlParts[1] : urlParts[0];

                if (!string.IsNullOrEmpty(parameters))
                {
                    foreach (string param in parameters.Split('&'))
                    {
                        if (!string.IsNullOrEmpty(param))
                        {
                            if (param.IndexOf('=') > -1)
                            {
                                var values = param.Split('=');
                                // Dictionary.Add throws ArgumentException on a repeated key, so
                                // "a=1&a=2" fails instead of keeping one of the values.
                                parameterDictionary.Add(values[0], values[1]);
                            }
                            else
                            {
                                parameterDictionary.Add(param, string.Empty);
                            }
                        }
                    }
                }
            }
            return parameterDictionary;
        }
    }
}
