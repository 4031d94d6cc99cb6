/*
 * Splits an http URL at its first '?' into a base URL and a collection of name/value parameters,
 * with names lowercased so lookups by GetParam and the helpers built on it ignore case. Instances
 * come only from Create, which returns null for strings not starting with "http".
 */
using System;
using System.Collections.Specialized;


namespace LANVARIO.MelsaNex
{
    // Knows how to parse a URL with params such as 
    //  "http://server/service?param1=value1&param2=value2&param3=value3"
    // into:
    //    base URL:    http://server/service
    //    params:      (param1, value1), (param2, value2), (param3, value3)
    // The parser does not handle repeating params or params with no value.
    public class WebServiceUrl
    {
        #region Fields

        /// <summary>
        /// Set once by the constructor; BaseUrl and ParamsString stay null when the URL has no '?'.
        /// </summary>
        string _url;
        string _baseUrl;
        string _paramsString;
        NameValueCollection _params =
            new NameValueCollection();

        #endregion

        #region Constructor

        /// <summary>
        /// Private, so Create's http check cannot be bypassed.
        /// </summary>
        WebServiceUrl(string url)
        {
            // Initialize the URL
            _url = url;
            int index = url.IndexOf('?');
            if (index != -1)
            {
                // Separate into base URL and parameter list
                _baseUrl = url.Substring(0, index);
                _paramsString = url.Substring(index + 1);

                // Separate the parameters
                string[] p =
                    _paramsString.Split(new char[] { '&' },
                        StringSplitOptions.RemoveEmptyEntries);

                // Add each param to the collection
                foreach (string s in p)
                {
                    // Entries without '=' are dropped.
                    if (s.Contains("="))
                    {
                        // Splits at the first '=' only, so "filter=x=y" stores key "filter" with
                        // value "x=y".
                        string[] values = s.Split(new char[] { '=' }, 2);
                        // A repeated key is appended by NameValueCollection, and Get then returns
                        // its values joined with commas.
                        _params.Add(values[0].Trim().ToLowerInvariant(),
                            values[1].Trim());
                    }
                }
            }
        }

        #endregion

        #region Methods

        public static WebServiceUrl Create(string url)
        {
            // Case-sensitive prefix test using the current culture; "https" passes, "HTTP" does
            // not.
            if (url.StartsWith("http"))
            {
                return new WebServiceUrl(url);
            }
            return null;
        }

        #endregion

        #region Properties

        public string Url
        {
            get { return _url; }
        }

        public string BaseUrl
        {
            get { return _baseUrl; }
        }

        public string ParamsString
        {
            get { return _paramsString; }
        }

        public NameValueCollection Params
        {
            get { return _params; }
        }

        public bool HasParams
        {
            get { return Params.Count != 0; }
        }

        #endregion

        #region Operations

        public string GetParam(String key)
        {
            return Params.Get(key.ToLowerInvariant());
        }

        public string GetParamUseDefaultIfNullOrEmpty(String key, String defaultValue)
        {
            string param = GetParam(key);
            if (String.IsNullOrEmpty(param))
            {
                param = defaultValue;
            }
            return param;
        }

        public bool HasParamWithValueIgnoreCase(String key, String value)
        {
            string param = GetParam(key);
            // A missing parameter gives null, which never equals value, so the result is false.
            return value.Equals(param,
                StringComparison.InvariantCultureIgnoreCase);
        }

        #endregion

    }
}
