/*
 * Holds an XML node in memory, with a name, an optional text value, ordered children and a
 * case-insensitive attribute map, and builds such trees from text through Parse. Parse reads one
 * character at a time, tracking with two flags whether it is in an opening tag name, a closing tag
 * name or text, and keeping a stack of open elements so each new element joins its innermost open
 * parent.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace Mathematics.MathEditor.Core
{
    public class XmlElement : IXmlElement
    {
        #region Static methods

        /// <summary>
        /// Hand-written parser for a minimal XML subset: no attributes, declarations, comments or
        /// entity decoding; "/" outside a tag is dropped, and text is kept verbatim unless it is
        /// whitespace alone, such as indentation.
        /// </summary>
        public static IXmlElement Parse(string content)
        {
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            // Trimming lets leading and trailing whitespace or newlines pass the first and last
            // character checks.
            content = content.Trim();

            if (!content.StartsWith("<"))
            {
                throw new ArgumentException("Invalid XML. The first symbol has to be \"<\"/");
            }

            if (!content.EndsWith(">"))
            {
                throw new ArgumentException("Invalid XML. The last symbol has to be \">\"/");
            }

            // Set from "<" until ">" while an opening tag name is read; a "/" straight after "<"
            // hands over to isCloseElementNextName.
            var isElementNextName = false;
            var isCloseElementNextName = false;
            // Both start null; concatenating a character onto null yields just that character.
            string nextName = null;
            string nextValue = null;
            // The first opened element is the result; a second top-level element, as in
            // "<a></a><b></b>", is parsed and checked but not returned.
            XmlElement mainElement = null;
            XmlElement newElement = null;

            var unclosedElements = new Stack<XmlElement>();

            for (var i = 0; i < content.Length; i++)
            {
                var symbol = content[i];

                if (symbol == '<')
                {
                    if (isElementNextName)
                    {
                        throw new ArgumentException("Invalid XML element name.");
                    }

                    isElementNextName = true;

                    // Text is assigned to the innermost open element when the next tag starts, so
                    // "<a>1</a>" gives a the value "1".
                    if (unclosedElements.Any() && !string.IsNullOrWhiteSpace(nextValue))
                    {
                        // Each assignment replaces the last, so with "<a>x<b></b>y</a>" the
                        // element a ends with Value "y".
                        unclosedElements.Peek().Value = nextValue;
                    }

                    nextValue = null;
                }
                else if (symbol == '>')
                {
                    if (!isElementNextName && !isCloseElementNextName)
                    {
                        throw new ArgumentException("Invalid XML element name.");
                    }

                    // Nameless tags such as "<>" and "</>" end here.
                    if (string.IsNullOrEmpty(nextName))
                    {
                        throw new ArgumentException("Invalid XML element name.");
                    }

                    if (isElementNextName)
                    {
                        newElement = new XmlElement(nextName);

                        if (mainElement == null)
                        {
                            mainElement = newElement;
                        }

                        // The new element is attached to its parent before it is pushed, so the
                        // tree follows tag nesting.
                        if (unclosedElements.Any())
                        {
                            unclosedElements.Peek().Add(newElement);
                        }

                        unclosedElements.Push(newElement);
                    }
                    else if (isCloseElementNextName)
                    {
                        // The name must equal the innermost open element's name, compared
                        // case-sensitively, so "<a></b>" and a stray "</a>" throw.
                        var closedElement = unclosedElements.Any() ? unclosedElements.Pop() : null;

                        if (closedElement == null || closedElement.Name != nextName)
                        {
                            throw new ArgumentException("Invalid XML.");
                        }
                    }

                    nextName = null;
                    isElementNextName = false;
                    isCloseElementNextName = false;
                }
                else if (symbol == '/')
                {
                    if (isElementNextName)
                    {
                        // A "/" after a name has started, as in "<a/>", throws, so self-closing
                        // tags are not accepted.
                        if (nextName != null)
                        {
                            throw new ArgumentException("Invalid XML element name.");
                        }

                        isElementNextName = false;
                        isCloseElementNextName = true;
                    }
                }
                else if (isElementNextName || isCloseElementNextName)
                {
                    // Every other character, spaces included, joins the name, so "<a b>" yields an
                    // element named "a b".
                    nextName += symbol.ToString();
                }
                else
                {
                    nextValue += symbol.ToString();
                }
            }

            // Any element still open at the end was never closed.
            if (unclosedElements.Any())
            {
                throw new ArgumentException("Invalid XML. All XML elements must have a closing tag.");
            }

            return mainElement;
        }
        #endregion

        #region Constructors

        public XmlElement(string name)
        {
            Name = name ?? throw new ArgumentNullException("name");
        }

        public XmlElement(string name, string value)
        {
            Name = name ?? throw new ArgumentNullException("name");
            Value = value;
        }
        #endregion

        public string Name { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Returns an array copy, so changes to the result do not reach the element.
        /// </summary>
        public IEnumerable<IXmlAttribute> Attributes()
        {
            return _attributes.Values.ToArray();
        }

        /// <summary>
        /// Lookup ignores case through the map's comparer, and a missing name returns null instead
        /// of throwing.
        /// </summary>
        public IXmlAttribute Attribute(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            IXmlAttribute attribute;
            if (_attributes.TryGetValue(name, out attribute))
            {
                return attribute;
            }

            return null;
        }

        public IEnumerable<IXmlElement> Elements()
        {
            return _elements.ToArray();
        }

        public void Add(IXmlElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            _elements.Add(element);
        }

        /// <summary>
        /// A non-null Value, even an empty one, takes the place of all children; with a null Value
        /// the children are joined in order, and with no children the output is
        /// "&lt;a&gt;&lt;/a&gt;". Text is written without escaping.
        /// </summary>
        public override string ToString()
        {
            var content = Value;

            if (content == null)
            {
                content = _elements.Aggregate(content, (current, element) => current + element.ToString());
            }

            return "<" + Name + ">" + content + "</" + Name + ">";
        }


        #region Fields
        private readonly List<IXmlElement> _elements = new List<IXmlElement>();
        /// <summary>
        /// OrdinalIgnoreCase makes "Id" and "id" the same key.
        /// </summary>
        private readonly Dictionary<string, IXmlAttribute> _attributes = new Dictionary<string, IXmlAttribute>(StringComparer.OrdinalIgnoreCase);
        #endregion
    }
}
