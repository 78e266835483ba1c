/*
 * Extension helpers for reading attribute values from a name-to-value dictionary. A missing string
 * attribute yields the given default, and the float reader parses the string and falls back to its
 * default whenever the parser returns null.
 */
using System.Collections.Generic;

namespace XamSvg.Internals.Utils
{
    public static class XmlExtensions
    {
        public static string GetStringAttribute(this Dictionary<string, string> attributes, string name, string defaultValue = null)
        {
            return attributes.TryGetValue(name, out string result) ? result : defaultValue;
        }

        public static float? GetFloatAttribute(this Dictionary<string, string> attributes, string name, float? defaultValue = null)
        {
            var result = SVGParserUtils.extractFloatAttribute(attributes.GetStringAttribute(name));
            return result ?? defaultValue;
        }
    }
}
