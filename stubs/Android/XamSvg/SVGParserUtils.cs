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
		static readonly Regex PathToken = new Regex(@"[MmLlHhVvCcSsQqTtZz]|[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?", RegexOptions.Compiled);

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

		/// <summary>Builds a Path from SVG path data (M L H V C S Q T Z, absolute and relative).</summary>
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
			float x = 0, y = 0, startX = 0, startY = 0, lastCtrlX = 0, lastCtrlY = 0;
			char previous = ' ';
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
						startX = x;
						startY = y;
						command = relative ? 'l' : 'L';
						break;
					case 'L':
						x = ox + Next();
						y = oy + Next();
						path.LineTo(x, y);
						break;
					case 'H':
						x = ox + Next();
						path.LineTo(x, y);
						break;
					case 'V':
						y = oy + Next();
						path.LineTo(x, y);
						break;
					case 'C':
					{
						float x1 = ox + Next(), y1 = oy + Next(), x2 = ox + Next(), y2 = oy + Next();
						x = ox + Next();
						y = oy + Next();
						path.CubicTo(x1, y1, x2, y2, x, y);
						lastCtrlX = x2;
						lastCtrlY = y2;
						break;
					}
					case 'S':
					{
						var smooth = "CcSs".IndexOf(previous) >= 0;
						float x1 = smooth ? 2 * x - lastCtrlX : x, y1 = smooth ? 2 * y - lastCtrlY : y;
						float x2 = ox + Next(), y2 = oy + Next();
						x = ox + Next();
						y = oy + Next();
						path.CubicTo(x1, y1, x2, y2, x, y);
						lastCtrlX = x2;
						lastCtrlY = y2;
						break;
					}
					case 'Q':
					{
						float x1 = ox + Next(), y1 = oy + Next();
						x = ox + Next();
						y = oy + Next();
						path.QuadTo(x1, y1, x, y);
						lastCtrlX = x1;
						lastCtrlY = y1;
						break;
					}
					case 'T':
					{
						var smooth = "QqTt".IndexOf(previous) >= 0;
						float x1 = smooth ? 2 * x - lastCtrlX : x, y1 = smooth ? 2 * y - lastCtrlY : y;
						x = ox + Next();
						y = oy + Next();
						path.QuadTo(x1, y1, x, y);
						lastCtrlX = x1;
						lastCtrlY = y1;
						break;
					}
					case 'Z':
						path.Close();
						x = startX;
						y = startY;
						if (i < tokens.Count && !char.IsLetter(tokens[i][0]))
						{
							i++;
						}
						break;
					default:
						i++;
						break;
				}
				previous = command;
			}
			return path;
		}
	}
}
