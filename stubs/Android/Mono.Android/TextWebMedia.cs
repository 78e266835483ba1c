// Stand-in for Mono.Android's Android.Text (Html, spans), Android.Text.Method, Android.Text.Style, Android.Webkit,
// Android.Media and Android.Provider types: plain CLR state; WebView loading is handed to the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.Net.Http;
using Android.Runtime;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Android.Text
{
	public enum FromHtmlOptions
	{
		ModeLegacy = 0,
		ModeCompact = 63,
	}

	[Flags]
	public enum SpanTypes
	{
		InclusiveExclusive = 17,
		InclusiveInclusive = 18,
		ExclusiveExclusive = 33,
		ExclusiveInclusive = 34,
	}

	public interface ISpanned : ICharSequence
	{
	}

	public class SpannableStringBuilder : Java.Lang.Object, ISpanned
	{
		internal class Span
		{
			public Java.Lang.Object What;
			public int Start;
			public int End;
			public SpanTypes Flags;
		}

		readonly string _text;
		internal readonly List<Span> Spans = new List<Span>();

		public SpannableStringBuilder(ICharSequence text)
		{
			_text = text?.ToString() ?? "";
			if (text is SpannableStringBuilder other)
			{
				Spans.AddRange(other.Spans.Select(s => new Span { What = s.What, Start = s.Start, End = s.End, Flags = s.Flags }));
			}
		}

		internal SpannableStringBuilder(string text)
		{
			_text = text;
		}

		public char CharAt(int index) => _text[index];
		public int Length() => _text.Length;
		public override string ToString() => _text;
		public IEnumerator<char> GetEnumerator() => _text.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => _text.GetEnumerator();

		public Java.Lang.Object[] GetSpans(int queryStart, int queryEnd, Class kind)
		{
			return Spans.Where(s => s.Start < queryEnd && s.End > queryStart && (kind == null || kind.Type.IsInstanceOfType(s.What)))
				.Select(s => s.What).ToArray();
		}

		public SpanTypes GetSpanFlags(Java.Lang.Object what) => Spans.FirstOrDefault(s => s.What == what)?.Flags ?? 0;
		public int GetSpanEnd(Java.Lang.Object what) => Spans.FirstOrDefault(s => s.What == what)?.End ?? -1;
		public int GetSpanStart(Java.Lang.Object what) => Spans.FirstOrDefault(s => s.What == what)?.Start ?? -1;

		public void RemoveSpan(Java.Lang.Object what)
		{
			Spans.RemoveAll(s => s.What == what);
		}

		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
			Spans.RemoveAll(s => s.What == what);
			Spans.Add(new Span { What = what, Start = start, End = end, Flags = flags });
		}
	}

	public class Html : Java.Lang.Object
	{
		static readonly Regex Tag = new Regex(@"<(/?)([a-zA-Z0-9]+)([^>]*)>", RegexOptions.Compiled);
		static readonly Regex Href = new Regex(@"href\s*=\s*(""([^""]*)""|'([^']*)')", RegexOptions.Compiled);

		public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

		/// <summary>Plain text of the markup: tags dropped, br/p as line breaks, entities decoded, each a href as a URLSpan.</summary>
		public static ISpanned FromHtml(string source, FromHtmlOptions flags)
		{
			// The flags argument is ignored, and only br, closing p and a have any effect. Android
			// also turns b, i, font and other tags into style spans, and in legacy mode it ends a
			// paragraph with two line breaks, not one.
			var text = new StringBuilder();
			var links = new List<Tuple<string, int, int>>();
			string openHref = null;
			int openStart = 0, position = 0;
			source = source ?? "";
			foreach (Match tag in Tag.Matches(source))
			{
				text.Append(WebUtility.HtmlDecode(source.Substring(position, tag.Index - position)));
				position = tag.Index + tag.Length;
				var closing = tag.Groups[1].Value == "/";
				var name = tag.Groups[2].Value.ToLowerInvariant();
				if (name == "br" || (name == "p" && closing))
				{
					text.Append('\n');
				}
				else if (name == "a" && !closing)
				{
					var href = Href.Match(tag.Groups[3].Value);
					openHref = href.Success ? (href.Groups[2].Success ? href.Groups[2].Value : href.Groups[3].Value) : null;
					openStart = text.Length;
				}
				else if (name == "a" && closing && openHref != null)
				{
					links.Add(Tuple.Create(WebUtility.HtmlDecode(openHref), openStart, text.Length));
					openHref = null;
				}
			}
			text.Append(WebUtility.HtmlDecode(source.Substring(position)));
			var result = new SpannableStringBuilder(text.ToString());
			foreach (var link in links)
			{
				result.SetSpan(new URLSpan(link.Item1), link.Item2, link.Item3, SpanTypes.ExclusiveExclusive);
			}
			return result;
		}
	}
}

namespace Android.Text.Method
{
	public interface IMovementMethod : IJavaObject
	{
	}

	/// <summary>
	/// This class holds no behaviour. On Android, LinkMovementMethod makes taps on ClickableSpans
	/// in a TextView call their OnClick.
	/// </summary>
	public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
	{
		public LinkMovementMethod()
		{
		}

		public static IMovementMethod Instance { get; } = new LinkMovementMethod();
	}
}

namespace Android.Text.Style
{
	public abstract class CharacterStyle : Java.Lang.Object
	{
	}

	public abstract class ClickableSpan : CharacterStyle
	{
		protected ClickableSpan()
		{
		}

		public abstract void OnClick(View widget);
	}

	public class URLSpan : ClickableSpan
	{
		public URLSpan(string url)
		{
			URL = url;
		}

		public string URL { get; }

		/// <summary>Opens the address with a VIEW intent, as Android does.</summary>
		public override void OnClick(View widget)
		{
			widget.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(URL)));
		}
	}
}

namespace Android.Webkit
{
	public class SslErrorHandler : Java.Lang.Object
	{
		public bool Cancelled { get; private set; }

		public virtual void Cancel()
		{
			Cancelled = true;
		}

		/// <summary>
		/// This method is empty, so Cancelled is left as it was. On Android, Proceed lets the page
		/// load continue despite the certificate error.
		/// </summary>
		public virtual void Proceed()
		{
		}
	}

	public abstract class WebSettings : Java.Lang.Object
	{
		public abstract bool JavaScriptEnabled { get; set; }
	}

	internal class PlainWebSettings : WebSettings
	{
		public override bool JavaScriptEnabled { get; set; }
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual void OnPageFinished(WebView view, string url)
		{
		}

		public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
		{
		}

		public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
		{
			handler.Cancel();
		}
	}

	public class WebView : FrameLayout
	{
		public WebView(Context context) : base(context)
		{
		}

		public WebView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
		{
		}

		public virtual WebSettings Settings { get; } = new PlainWebSettings();
		public WebViewClient WebViewClient { get; private set; }
		public string Url { get; set; }

		public virtual void SetWebViewClient(WebViewClient client)
		{
			WebViewClient = client;
		}

		/// <summary>Placeholder until the host fetches pages: remembers the address and hands it to AndroidHost.WebViewLoader.</summary>
		public virtual void LoadUrl(string url)
		{
			Url = url;
			AndroidHost.WebViewLoader?.Invoke(this, WebViewClient, url);
		}

		/// <summary>Placeholder: no page state to release.</summary>
		public virtual void Destroy()
		{
		}
	}
}

namespace Android.Media
{
	public enum Orientation
	{
		Undefined = 0,
		Normal = 1,
		Rotate180 = 3,
		Rotate90 = 6,
		Rotate270 = 8,
	}

	public class ExifInterface : Java.Lang.Object
	{
		public const string TagOrientation = "Orientation";

		public ExifInterface(string filename)
		{
			FileName = filename;
		}

		public string FileName { get; }

		/// <summary>Placeholder: no EXIF reading, every tag answers its default.</summary>
		public virtual int GetAttributeInt(string tag, int defaultValue) => defaultValue;
	}
}

namespace Android.Provider
{
	public sealed class MediaStore : Java.Lang.Object
	{
		public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
		public const string ExtraOutput = "output";

		public sealed class Images : Java.Lang.Object
		{
			public sealed class Media : Java.Lang.Object
			{
				/// <summary>
				/// cr is ignored, and the file at the URI's local path is decoded directly. Android
				/// opens the URI through the ContentResolver, which also serves content URIs.
				/// </summary>
				public static Bitmap GetBitmap(ContentResolver cr, Android.Net.Uri url) => BitmapFactory.DecodeFile(url.LocalPath, null);
			}
		}
	}
}
