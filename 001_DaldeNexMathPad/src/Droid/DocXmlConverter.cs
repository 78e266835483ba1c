/*
 * Turns a small XML document into a vertical stack of Android views. Top-level p elements become
 * paragraph stacks and br elements become empty layouts. Top-level math elements become math
 * editors built from their first child parsed as MathML, and other top-level elements are skipped.
 * Inside a paragraph, text nodes become text views, b elements become bold text views and math
 * elements become editors, and anything else is dropped. Views that carry layout parameters are
 * added with them so their margins apply.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using Android.Graphics;
using Android.Widget;
using Mathematics.MathEditor.Core;
using Android.Content;
using Android.Views;

using View = Android.Views.View;

namespace DaldeNex.MathPad.Droid
{
    /// <summary>
    /// Convert QuestionText to Android View.
    /// </summary>
    internal class DocXmlConverter
    {
        public const string DocTag = "doc";
        public const string ParagraphTag = "p";
        public const string LineBreakTag = "br";
        public const string BoldTag = "b";
        public const string MathTag = "math";

        private readonly Context _context;

        public DocXmlConverter(Context context)
        {
            _context = context;
        }

        public View Convert(string docXml)
        {
            var linearLayout = new LinearLayout(_context);
            linearLayout.Orientation = Android.Widget.Orientation.Vertical;
            // XElement.Parse throws XmlException on malformed input; the root's own name is not
            // checked.
            var xml = System.Xml.Linq.XElement.Parse(docXml);
            foreach (var element in xml.Elements())
            {
                // Names are compared by LocalName and case-insensitively, so <P> or a namespaced p
                // also match.
                if (ParagraphTag.Equals(element.Name.LocalName, StringComparison.InvariantCultureIgnoreCase))
                {
                    var paragraph = GetParagraph(element);
                    AddView(linearLayout, paragraph);
                }
                else if (LineBreakTag.Equals(element.Name.LocalName, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The empty layout is the marker for a line break in the stack.
                    linearLayout.AddView(new LinearLayout(_context));
                }
                else if (MathTag.Equals(element.Name.LocalName, StringComparison.InvariantCultureIgnoreCase))
                {
                    var mathEditor = GetMathEditor(element);
                    AddView(linearLayout, mathEditor);
                }
            }

            return linearLayout;
        }

        private View GetParagraph(XElement xml)
        {
            // Create view for paragraph
            var linearLayout = new LinearLayout(_context);
            linearLayout.Orientation = Android.Widget.Orientation.Vertical;
            var lolp = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
            // SetMargins takes pixels, so this gap does not scale with screen density.
            lolp.SetMargins(0, 3, 0, 3);
            linearLayout.LayoutParameters = lolp;

            // Process all childs
            foreach (var node in xml.Nodes())
            {
                var view = GetView(node);
                // GetView returns null for comments and unknown elements, which are then skipped.
                if (view != null)
                {
                    AddView(linearLayout, view);
                }
            }

            return linearLayout;
        }

        /// <summary>
        /// Passing the view's own parameters keeps the margins and gravity set in GetParagraph and
        /// GetMathEditor; otherwise the parent's defaults would be used.
        /// </summary>
        private static void AddView(LinearLayout linearLayout, View view)
        {
            if (view.LayoutParameters != null)
            {
                linearLayout.AddView(view, view.LayoutParameters);
            }
            else
            {
                linearLayout.AddView(view);
            }
        }

        private View GetView(XNode node)
        {
            if (node.NodeType == XmlNodeType.Text)
            {
                // Create label for text
                return GetTextView(((XText)node).Value);
            }

            if (node.NodeType == XmlNodeType.Element)
            {
                var element = (XElement)node;
                if (MathTag.Equals(element.Name.LocalName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return GetMathEditor(element);
                }

                if (BoldTag.Equals(element.Name.LocalName, StringComparison.InvariantCultureIgnoreCase))
                {
                    // element.Value joins all descendant text, so markup nested inside b is
                    // flattened into plain bold text.
                    var bold = GetTextView(element.Value);
                    bold.SetTypeface(null, TypefaceStyle.Bold);
                    return bold;
                }
            }

            return null;
        }

        private TextView GetTextView(string text)
        {
            var textView = new TextView(_context);
            // Pixels divided by density give the scaled-pixel size TextSize expects, as for chat
            // headers.
            var textSize = _context.Resources.GetDimension(Resource.Dimension.AnswerTextSize) / _context.Resources.DisplayMetrics.Density;
            textView.TextSize = textSize;
            textView.Text = text;
            return textView;
        }

        private MathEditorLayout GetMathEditor(XElement xml)
        {
            // First() throws InvalidOperationException when the math element has no child element;
            // DisableFormatting serialises the MathML without added whitespace.
            var mathTree = MathTree.ParseMathMl(xml.Elements().First().ToString(SaveOptions.DisableFormatting));
            var mathEditor = MathEditorLayout.Create(_context, mathTree);
            mathEditor.SetBackgroundResource(Resource.Drawable.whiteroundedtag);
            // Padding and margins are in pixels, so this spacing does not scale with density.
            mathEditor.SetPadding(4, 3, 4, 3);
            var layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
            layoutParams.Gravity = GravityFlags.NoGravity;
            layoutParams.SetMargins(5, 5, 5, 5);
            mathEditor.LayoutParameters = layoutParams;
            return mathEditor;
        }
    }
}
