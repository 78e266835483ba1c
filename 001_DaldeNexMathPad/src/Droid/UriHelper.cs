/*
 * Splits a query or fragment string into a key-to-value dictionary, which AuthWebViewClient uses
 * to read token parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DaldeNex.MathPad.Droid
{
    /// <summary>
    /// Helper class to deal with uri.
    /// </summary>
    internal static class UriHelper
    {
        public static Dictionary<string, string> DecodeQueryParameters(string uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            // "#a=1&b=x=y;a=2&c" gives a "1,2", b "x=y", c "": repeated keys join with commas,
            // extra '=' stay in the value, and no URL-decoding is done; an empty string gives an
            // empty dictionary.
            return uri.TrimStart(new[] { '?', '#' })
               .Split(new[] { '&', ';', '#' }, StringSplitOptions.RemoveEmptyEntries)
               .Select(parameter => parameter.Split(new[] { '=' }, StringSplitOptions.None))
               .GroupBy(parts => parts[0], parts => parts.Length > 2 ? string.Join("=", parts, 1, parts.Length - 1) : (parts.Length > 1 ? parts[1] : ""))
               .ToDictionary(grouping => grouping.Key, grouping => string.Join(",", grouping));
        }
    }
}
