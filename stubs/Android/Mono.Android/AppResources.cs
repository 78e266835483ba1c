// Stand-in for the Android resource system: reads the app's Resources folder (values, layouts, menus, keyboard XML,
// drawables) and its manifest, with the ids of the app's generated Resource class, and sets the AndroidHost hooks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.InputMethodServices;
using Android.Views;
using Bitmap = Android.Graphics.Bitmap;
using BitmapFactory = Android.Graphics.BitmapFactory;

namespace Android.Runtime
{
	public static class AppResources
	{
		internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

		/// <summary>Resource class names of the generated Resource class that differ from the XML type names.</summary>
		static readonly Dictionary<string, string> TypeNames = new Dictionary<string, string>
		{
			{ "Dimension", "dimen" },
			{ "Attribute", "attr" },
			{ "Animation", "anim" },
		};

		/// <summary>"layout/Main" -> id, and id -> ("layout", "Main").</summary>
		static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
		static readonly Dictionary<int, KeyValuePair<string, string>> _names = new Dictionary<int, KeyValuePair<string, string>>();

		static readonly Dictionary<int, string> _strings = new Dictionary<int, string>();
		static readonly Dictionary<int, float> _dimensions = new Dictionary<int, float>();
		static readonly Dictionary<int, int> _colors = new Dictionary<int, int>();

		/// <summary>The folder read by Load (layout/, values/, xml/, menu/, drawable/).</summary>
		public static string ResourcesDirectory { get; private set; }

		/// <summary>The app's assembly given to Load; inflation looks up the app's own views in it.</summary>
		public static Assembly AppAssembly { get; private set; }

		/// <summary>
		/// Called once by the host at start: reads the ids of the app's Resource class, values/*.xml and the manifest
		/// (Properties/AndroidManifest.xml beside the resources folder), and sets AndroidHost's StringLookup,
		/// DimensionLookup, ColorLookup, LayoutInflaterHook, KeyboardLoader and VersionName.
		/// resourcesDirectory null means the Resources folder beside the app's dll.
		/// </summary>
		public static void Load(Assembly appAssembly, string resourcesDirectory)
		{
			AppAssembly = appAssembly;
			ResourcesDirectory = resourcesDirectory ?? Path.Combine(Path.GetDirectoryName(appAssembly.Location), "Resources");
			ReadIds(appAssembly.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null));
			foreach (var file in Directory.GetFiles(Path.Combine(ResourcesDirectory, "values"), "*.xml"))
			{
				ReadValues(XDocument.Load(file).Root);
			}

			var manifest = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(ResourcesDirectory)), "Properties", "AndroidManifest.xml");
			if (File.Exists(manifest))
			{
				var root = XDocument.Load(manifest).Root;
				AndroidHost.VersionName = (string)root.Attribute(AndroidNs + "versionName") ?? AndroidHost.VersionName;
				Context.DefaultPackageName = (string)root.Attribute("package") ?? Context.DefaultPackageName;
			}

			AndroidHost.StringLookup = id => Lookup(_strings, id);
			AndroidHost.DimensionLookup = id => Lookup(_dimensions, id);
			AndroidHost.ColorLookup = id => Lookup(_colors, id);
			AndroidHost.LayoutInflaterHook = LayoutInflation.Inflate;
			AndroidHost.KeyboardLoader = LoadKeyboard;
		}

		/// <summary>The resource name of an id (e.g. "main_fab" for Resource.Id.main_fab), null when it is none of the app's.</summary>
		public static string GetName(int id) => _names.TryGetValue(id, out var name) ? name.Value : null;

		/// <summary>The id of a resource by XML type and name (GetId("id", "main_fab")), 0 when there is none.</summary>
		public static int GetId(string type, string name) => _ids.TryGetValue(type + "/" + name, out var id) ? id : 0;

		static T Lookup<T>(Dictionary<int, T> values, int id)
		{
			if (values.TryGetValue(id, out var value))
			{
				return value;
			}
			throw new KeyNotFoundException("Resources$NotFoundException: resource ID #0x" + id.ToString("x"));
		}

		static void ReadIds(Type resourceClass)
		{
			foreach (var nested in resourceClass.GetNestedTypes())
			{
				var type = TypeNames.TryGetValue(nested.Name, out var renamed) ? renamed : nested.Name.ToLowerInvariant();
				foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
				{
					if (field.FieldType == typeof(int))
					{
						var id = (int)field.GetValue(null);
						_ids[type + "/" + field.Name] = id;
						_names[id] = new KeyValuePair<string, string>(type, field.Name);
					}
				}
			}
		}

		static void ReadValues(XElement resources)
		{
			foreach (var element in resources.Elements())
			{
				var name = (string)element.Attribute("name");
				switch (element.Name.LocalName)
				{
					case "string":
						_strings[GetId("string", name)] = Unescape(element.Value);
						break;
					case "dimen":
						_dimensions[GetId("dimen", name)] = ParseDimension(element.Value.Trim());
						break;
					case "color":
						_colors[GetId("color", name)] = ParseColor(element.Value.Trim());
						break;
				}
			}
		}

		/// <summary>aapt's string escapes: surrounding quotes, \n, \t, \' and \".</summary>
		static string Unescape(string text)
		{
			text = text.Trim();
			if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
			{
				text = text.Substring(1, text.Length - 2);
			}
			return text.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\\\", "\\");
		}

		/// <summary>The id a reference names: "@+id/x", "@id/x", "@string/x", "@layout/x", ...</summary>
		internal static int ResolveReference(string value)
		{
			var slash = value.IndexOf('/');
			var type = value.Substring(1, slash - 1).TrimStart('+');
			var id = GetId(type, value.Substring(slash + 1));
			if (id == 0)
			{
				throw new KeyNotFoundException("No resource found that matches the given name: " + value);
			}
			return id;
		}

		/// <summary>A text attribute: "@string/x" gives the string, anything else is literal.</summary>
		internal static string ResolveText(string value)
		{
			return value.StartsWith("@string/", StringComparison.Ordinal) ? Lookup(_strings, ResolveReference(value)) : value;
		}

		/// <summary>A dimension in px: "@dimen/x", or a number with dp, dip, sp, px, pt, in or mm, through the fixed DisplayMetrics.</summary>
		internal static float ParseDimension(string value)
		{
			if (value.StartsWith("@dimen/", StringComparison.Ordinal))
			{
				return Lookup(_dimensions, ResolveReference(value));
			}
			var metrics = Resources.System.DisplayMetrics;
			var unitStart = value.Length;
			while (unitStart > 0 && char.IsLetter(value[unitStart - 1]))
			{
				unitStart--;
			}
			var number = float.Parse(value.Substring(0, unitStart), CultureInfo.InvariantCulture);
			switch (value.Substring(unitStart))
			{
				case "dp":
				case "dip":
					return number * metrics.Density;
				case "sp":
					return number * metrics.ScaledDensity;
				case "pt":
					return number * (int)metrics.DensityDpi / 72f;
				case "in":
					return number * (int)metrics.DensityDpi;
				case "mm":
					return number * (int)metrics.DensityDpi / 25.4f;
			}
			return number;
		}

		/// <summary>"#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB" as an ARGB int; "@color/x" as that colour.</summary>
		static int ParseColor(string value)
		{
			if (value.StartsWith("@color/", StringComparison.Ordinal))
			{
				return Lookup(_colors, ResolveReference(value));
			}
			var hex = value.Substring(1);
			if (hex.Length <= 4)
			{
				hex = string.Concat(hex.Select(c => new string(c, 2)));
			}
			var argb = uint.Parse(hex, NumberStyles.HexNumber);
			return unchecked((int)(hex.Length == 6 ? 0xFF000000 | argb : argb));
		}

		/// <summary>The file of a file-based resource (layout, xml, menu, drawable), found by its name in its folder.</summary>
		internal static string FindFile(string type, int id)
		{
			if (!_names.TryGetValue(id, out var name) || name.Key != type)
			{
				throw new KeyNotFoundException("Resources$NotFoundException: " + type + " resource ID #0x" + id.ToString("x"));
			}
			var folder = Path.Combine(ResourcesDirectory, type);
			return Directory.GetFiles(folder).First(f => string.Equals(Path.GetFileNameWithoutExtension(f), name.Value, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>The drawable's PNG decoded (BitmapFactory.DecodeResource), null when no app resources are loaded.</summary>
		internal static Bitmap DecodeDrawable(int id)
		{
			return ResourcesDirectory == null ? null : BitmapFactory.DecodeFile(FindFile("drawable", id), null);
		}

		/// <summary>Fills a menu from menu/*.xml: each item (also inside groups) with its id, title and visibility.</summary>
		internal static void FillMenu(IMenu menu, int menuId)
		{
			var order = 0;
			foreach (var item in XDocument.Load(FindFile("menu", menuId)).Root.Descendants("item"))
			{
				var group = item.Parent.Name.LocalName == "group" ? (string)item.Parent.Attribute(AndroidNs + "id") : null;
				var title = (string)item.Attribute(AndroidNs + "title");
				var menuItem = menu.Add(group == null ? 0 : ResolveReference(group), ResolveReference((string)item.Attribute(AndroidNs + "id")), order++,
					new Java.Lang.String(title == null ? "" : ResolveText(title)));
				menuItem.SetVisible((string)item.Attribute(AndroidNs + "visible") != "false");
			}
		}

		/// <summary>
		/// Keyboard(Context, xmlId): the rows stacked from the top, keys left to right; keyWidth, keyHeight, horizontalGap
		/// and verticalGap from the key, its row or the keyboard, "%p" of the display width or a dimension.
		/// </summary>
		static IList<Keyboard.Key> LoadKeyboard(Context context, int xmlId)
		{
			var keyboard = XDocument.Load(FindFile("xml", xmlId)).Root;
			var displayWidth = context.Resources.DisplayMetrics.WidthPixels;
			var keys = new List<Keyboard.Key>();
			var y = 0;
			foreach (var rowElement in keyboard.Elements("Row"))
			{
				var row = new Keyboard.Row(null);
				int x = 0, rowHeight = 0;
				foreach (var keyElement in rowElement.Elements("Key"))
				{
					var width = KeyboardDimension(displayWidth, "keyWidth", displayWidth / 10, keyElement, rowElement, keyboard);
					var height = KeyboardDimension(displayWidth, "keyHeight", displayWidth / 10, keyElement, rowElement, keyboard);
					x += KeyboardDimension(displayWidth, "horizontalGap", 0, keyElement, rowElement, keyboard);
					var key = new Keyboard.Key(row)
					{
						Codes = ((string)keyElement.Attribute(AndroidNs + "codes") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
							.Select(c => int.Parse(c.Trim(), CultureInfo.InvariantCulture)).ToList(),
						Label = (string)keyElement.Attribute(AndroidNs + "keyLabel"),
						X = x,
						Y = y,
						Width = width,
						Height = height,
					};
					var icon = (string)keyElement.Attribute(AndroidNs + "keyIcon");
					if (icon != null)
					{
						key.Icon = new BitmapDrawable(DecodeDrawable(ResolveReference(icon)));
					}
					keys.Add(key);
					x += width;
					rowHeight = Math.Max(rowHeight, height);
				}
				y += rowHeight + KeyboardDimension(displayWidth, "verticalGap", 0, rowElement, keyboard);
			}
			return keys;
		}

		/// <summary>The first of the elements that has the attribute decides; "%p" is a fraction of the display width.</summary>
		static int KeyboardDimension(int displayWidth, string attribute, int defaultValue, params XElement[] elements)
		{
			foreach (var element in elements)
			{
				var value = (string)element.Attribute(AndroidNs + attribute);
				if (value != null)
				{
					return value.EndsWith("%p", StringComparison.Ordinal)
						? (int)Math.Round(displayWidth * float.Parse(value.Substring(0, value.Length - 2), CultureInfo.InvariantCulture) / 100)
						: (int)Math.Round(ParseDimension(value));
				}
			}
			return defaultValue;
		}
	}
}
