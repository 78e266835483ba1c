// Stand-in for Android's LayoutInflater XML reader: builds the view tree of a layout file from the app's Resources
// folder, creating each view through its (Context, IAttributeSet) constructor and setting the attributes it has.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using Android.Content;
using Android.Support.Design.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Runtime
{
	/// <summary>The attributes of one layout element, handed to the view's (Context, IAttributeSet) constructor.</summary>
	public sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
	{
		readonly XElement _element;

		internal XmlAttributeSet(XElement element)
		{
			_element = element;
		}

		public string GetAttributeValue(string namespaceUri, string name) => (string)_element.Attribute(XName.Get(name, namespaceUri ?? ""));
	}

	internal static class LayoutInflation
	{
		/// <summary>Element name -> view type, filled as names are met.</summary>
		static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

		/// <summary>[Register] Java names of the view classes in the loaded assemblies, found once.</summary>
		static Dictionary<string, Type> _registered;

		/// <summary>
		/// AndroidHost.LayoutInflaterHook: the layout's view tree. The top view gets layout params of root's kind when root
		/// is given (it is not attached here; SetContentView and LayoutInflater attach it), none when root is null.
		/// </summary>
		internal static View Inflate(Context context, int layoutId, ViewGroup root)
		{
			var element = XDocument.Load(AppResources.FindFile("layout", layoutId)).Root;
			return CreateView(context, element, root);
		}

		static View CreateView(Context context, XElement element, ViewGroup parent)
		{
			var view = Construct(ViewType(element.Name.LocalName), context, new XmlAttributeSet(element));
			if (parent != null)
			{
				view.LayoutParameters = CreateLayoutParams(parent, element);
			}
			ApplyAttributes(context, view, element);
			if (view is ViewGroup group)
			{
				foreach (var child in element.Elements())
				{
					group.AddView(CreateView(context, child, group));
				}
			}
			return view;
		}

		static View Construct(Type type, Context context, IAttributeSet attrs)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			try
			{
				var withAttrs = type.GetConstructor(flags, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
				if (withAttrs != null)
				{
					return (View)withAttrs.Invoke(new object[] { context, attrs });
				}
				return (View)type.GetConstructor(flags, null, new[] { typeof(Context) }, null).Invoke(new object[] { context });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		/// <summary>
		/// Framework names (TextView, ...) in Android.Widget, Android.Views or Android.Webkit; [Register] names
		/// (mathpad.droid.MathEditorLayout); full managed names (ShowView.AnimatedPathView); Java names whose packages
		/// spelled with capitals are the managed namespace (android.support.v7.widget.Toolbar, refractored.controls.CircleImageView),
		/// com.google.android.gms.* being Android.Gms.*.
		/// </summary>
		static Type ViewType(string name)
		{
			if (_types.TryGetValue(name, out var type))
			{
				return type;
			}
			var assemblies = AppDomain.CurrentDomain.GetAssemblies().Append(AppResources.AppAssembly).Distinct().ToList();
			if (_registered == null)
			{
				_registered = new Dictionary<string, Type>();
				foreach (var assembly in assemblies)
				{
					foreach (var candidate in LoadableTypes(assembly))
					{
						var register = candidate.GetCustomAttribute<RegisterAttribute>(false);
						if (register != null && typeof(View).IsAssignableFrom(candidate))
						{
							_registered[register.Name] = candidate;
						}
					}
				}
			}

			string[] candidates;
			if (!name.Contains('.'))
			{
				candidates = new[] { "Android.Widget." + name, "Android.Views." + name, "Android.Webkit." + name };
			}
			else
			{
				var java = name.StartsWith("com.google.android.", StringComparison.Ordinal) ? name.Substring("com.google.".Length) : name;
				var parts = java.Split('.');
				var managed = string.Join(".", parts.Select(p => char.ToUpperInvariant(p[0]) + p.Substring(1)));
				candidates = new[] { name, managed };
			}
			if (!_registered.TryGetValue(name, out type))
			{
				type = candidates.SelectMany(c => assemblies.Select(a => a.GetType(c))).FirstOrDefault(t => t != null && typeof(View).IsAssignableFrom(t));
			}
			if (type == null)
			{
				throw new InvalidOperationException("Binary XML file: Error inflating class " + name);
			}
			_types[name] = type;
			return type;
		}

		static IEnumerable<Type> LoadableTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null);
			}
		}

		/// <summary>
		/// The parent's own LayoutParams class (LinearLayout.LayoutParams, RelativeLayout.LayoutParams), else margin
		/// params, from layout_width/height, layout_weight and layout_gravity.
		/// </summary>
		static ViewGroup.LayoutParams CreateLayoutParams(ViewGroup parent, XElement element)
		{
			var width = LayoutSize((string)element.Attribute(AppResources.AndroidNs + "layout_width"));
			var height = LayoutSize((string)element.Attribute(AppResources.AndroidNs + "layout_height"));
			for (var type = parent.GetType(); type != typeof(ViewGroup); type = type.BaseType)
			{
				var paramsType = type.GetNestedType("LayoutParams");
				if (paramsType != null && typeof(ViewGroup.LayoutParams).IsAssignableFrom(paramsType))
				{
					var layoutParams = (ViewGroup.LayoutParams)Activator.CreateInstance(paramsType, width, height);
					if (layoutParams is LinearLayout.LayoutParams linear)
					{
						var weight = (string)element.Attribute(AppResources.AndroidNs + "layout_weight");
						linear.Weight = weight == null ? 0 : float.Parse(weight, System.Globalization.CultureInfo.InvariantCulture);
						linear.Gravity = Gravity((string)element.Attribute(AppResources.AndroidNs + "layout_gravity"));
					}
					return layoutParams;
				}
			}
			return new ViewGroup.MarginLayoutParams(width, height);
		}

		static int LayoutSize(string value)
		{
			switch (value)
			{
				case null:
				case "wrap_content":
					return ViewGroup.LayoutParams.WrapContent;
				case "match_parent":
				case "fill_parent":
					return ViewGroup.LayoutParams.MatchParent;
			}
			return (int)Math.Round(AppResources.ParseDimension(value));
		}

		static GravityFlags Gravity(string value)
		{
			var gravity = GravityFlags.NoGravity;
			foreach (var part in (value ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries))
			{
				switch (part.Trim())
				{
					case "center": gravity |= GravityFlags.Center; break;
					case "center_horizontal": gravity |= GravityFlags.CenterHorizontal; break;
					case "center_vertical": gravity |= GravityFlags.CenterVertical; break;
					case "left": case "start": gravity |= GravityFlags.Left; break;
					case "right": case "end": gravity |= GravityFlags.Right; break;
					case "top": gravity |= GravityFlags.Top; break;
					case "bottom": gravity |= GravityFlags.Bottom; break;
				}
			}
			return gravity;
		}

		/// <summary>The attributes the app's layouts use; others (inputType, stepSize, ads:*) are read by no code here.</summary>
		static void ApplyAttributes(Context context, View view, XElement element)
		{
			foreach (var attribute in element.Attributes())
			{
				var value = attribute.Value;
				switch (attribute.Name.LocalName)
				{
					case "id":
						view.Id = AppResources.ResolveReference(value);
						break;
					case "visibility":
						view.Visibility = value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
						break;
					case "enabled":
						view.Enabled = value == "true";
						break;
					case "clickable":
						view.Clickable = value == "true";
						break;
					case "orientation" when view is LinearLayout linear:
						linear.Orientation = value == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
						break;
					case "text" when view is TextView textView:
						textView.Text = AppResources.ResolveText(value);
						break;
					case "hint" when view is TextView textView:
						textView.Hint = AppResources.ResolveText(value);
						break;
					case "src" when view is ImageView imageView:
						imageView.SetImageResource(AppResources.ResolveReference(value));
						break;
					case "numStars" when view is RatingBar ratingBar:
						ratingBar.NumStars = int.Parse(value);
						break;
					case "headerLayout" when view is NavigationView navigationView:
						// As in NavigationView, the header is a view inside it: in the tree and in GetHeaderView(0).
						var header = Inflate(context, AppResources.ResolveReference(value), null);
						navigationView.HeaderViews.Add(header);
						navigationView.AddView(header);
						break;
					case "menu" when view is NavigationView navigationView:
						AppResources.FillMenu(navigationView.Menu, AppResources.ResolveReference(value));
						break;
				}
			}
		}
	}
}
