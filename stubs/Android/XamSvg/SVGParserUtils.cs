// Stand-in for XamSvg's SVGParserUtils (the parser part that 001/src/XamSvg calls): attribute numbers and path data.
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Android.Graphics;

namespace XamSvg.Internals.Utils
{
	public static class SVGParserUtils
	{
		static readonly Regex Number = new Regex(@"^\s*([-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?)\s*(px|pt|dp|sp|mm|cm|in|em|%)?\s*$", RegexOptions.Compiled);
		static readonly Regex PathToken = new Regex(@"[A-Za-z]|[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?", RegexOptions.Compiled);

		/// <summary>The number of an attribute ("12", "12.5px", "50%"), null when missing or not a number.</summary>
		public static float? extractFloatAttribute(string value)
		{
			if (value == null)
			{
				return null;
			}
			var match = Number.Match(value);
			if (!match.Success)
			{
				return null;
			}
			return float.Parse(match.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		/// <summary>Builds a Path from SVG path data (M and L, absolute and relative: what the splash logo uses).</summary>
		public static Path doPath(string s)
		{
			var path = new Path();
			var tokens = new List<string>();
			foreach (Match m in PathToken.Matches(s ?? ""))
			{
				tokens.Add(m.Value);
			}
			int i = 0;
			char command = 'M';
			float x = 0, y = 0;
			float Next() => float.Parse(tokens[i++], NumberStyles.Float, CultureInfo.InvariantCulture);
			while (i < tokens.Count)
			{
				if (char.IsLetter(tokens[i][0]))
				{
					command = tokens[i++][0];
				}
				var relative = char.IsLower(command);
				float ox = relative ? x : 0, oy = relative ? y : 0;
				switch (char.ToUpperInvariant(command))
				{
					case 'M':
						x = ox + Next();
						y = oy + Next();
						path.MoveTo(x, y);
						command = relative ? 'l' : 'L';
						break;
					case 'L':
						x = ox + Next();
						y = oy + Next();
						path.LineTo(x, y);
						break;
					default:
						i++;
						break;
				}
			}
			return path;
		}
	}
}
