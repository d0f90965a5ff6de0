/*
 * Splits a query string into a case-insensitive NameValueCollection of name/value pairs, cutting
 * on '&' and on the first '=' of each pair.
 */
using System;
using System.Collections.Specialized;
using System.Text;

namespace MilaRo.DeviceDiscovery.Utilities
{
    public class UrlParamParser 
    {
        public const string TAG = "UrlParamParser";

        public static NameValueCollection GetQueryString(string queryString)
		{
			return GetQueryString(queryString, null, true);
        }

		/// <summary>
		/// queryString must not be null, and every '?' is removed first, wherever it appears.
		/// Tracing "?a=1&amp;b=2=3&amp;c": a gets "1", b gets "2=3" because only the first '='
		/// splits, and c, having no '=', gets a null value. A repeated name keeps its last value.
		/// </summary>
		public static NameValueCollection GetQueryString(string queryString, Encoding encoding, bool isEncoded)
        {
			queryString = queryString.Replace("?", "");
            NameValueCollection result = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
			if (!string.IsNullOrEmpty(queryString))
			{
				int length = queryString.Length;
				for (int i = 0; i < length; i++)
				{
					// After the inner loop, i points at the '&' that ended the pair or at length,
					// and the for loop's i++ steps past it.
					int startIndex = i;
					int equalsIndex = -1;
					while (i < length)
					{
						char c = queryString[i];
                        if (c == '=')
						{
                            if (equalsIndex < 0)
                            {
                                equalsIndex = i;
                            }
						}
						else if (c == '&')
						{
							break;
						}
						i++;
					}
					string name = null;
					string value = null;
					if (equalsIndex >= 0)
					{
						name = queryString.Substring(startIndex, equalsIndex - startIndex);
                        value = queryString.Substring(equalsIndex + 1, i - equalsIndex - 1);
                    }
					else
					{
						name = queryString.Substring(startIndex, i - startIndex);
                    }

					if(isEncoded ==true)
					{
						result[name] = value;
                    } else {
						result[name] = value;
                    }
					// A trailing '&' adds an empty value under a null name, so "a=1&" keeps a="1".
					if (i == length - 1 && queryString[i] == '&')
					{
						result[null] = string.Empty;
					}
				}
			}
			return result;
        }
    }
}
