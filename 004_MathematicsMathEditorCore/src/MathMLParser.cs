/*
 * Builds a math editor tree from MathML text. Parse picks the tree element that matches each tag
 * name, copies the tag's attributes into it as properties, then calls the element's Visit with the
 * XML node carried in the arguments' UserState. That call comes back to the matching Visit method
 * here, which reads the node's text or children and fills the element, parsing each child by
 * calling Parse again, so the recursion alternates between Parse and the Visit methods. Tables are
 * turned into a system by ParseTable and skip Visit. Unknown tags and wrong child counts throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mathematics.MathEditor.Core
{
    public class MathMLParser : IMathTreeVisitor<IMathTreeElement>
    {
        public MathMLParser()
        {

        }

        /// <summary>
        /// Entry point: the text is read into an XML tree by XmlElement, then converted starting
        /// from its root node.
        /// </summary>
        public IMathTreeElement Parse(string content)
        {
            IXmlElement element = XmlElement.Parse(content);
            return Parse(element);
        }

        private IMathTreeElement Parse(IXmlElement xml)
        {
            string name = xml.Name;
            // Attribute values are kept as strings typed as object; a duplicate attribute name
            // would make ToDictionary throw.
            Dictionary<string, object> properties
                = xml.Attributes()
                    .ToDictionary(x => x.Name, y => (object)y.Value);
            // Tag names are matched case-sensitively here, unlike in IsNullOrEmpty and ParseTable.
            if (name.Equals("math"))
            {
                var elements = xml.Elements().ToList();
                // An empty math root yields an empty Leaf, and a single child is returned on its
                // own, so the math tag's attributes are dropped in both cases. Only two or more
                // children are wrapped in a Row, which VisitRow fills.
                if (elements.Count == 0)
                {
                    return new Leaf();
                }
                else if (elements.Count == 1)
                {
                    return Parse(elements.FirstOrDefault());
                }
                Row row = new Row();
                row.SetProperties(properties);
                return row.Visit(this, new MathTreeVisitorEventArgs(xml));
            }
            else if (name.Equals("mn") || name.Equals("mi"))
            {
                Leaf leaf = new Leaf();
                leaf.SetProperties(properties);
                return leaf.Visit(this, new MathTreeVisitorEventArgs(xml));
            }
            else if (name.Equals("mo"))
            {
                IMathTreeElement operation;
                // Only the exact texts "(" and ")" become parenthesis elements; any other operator
                // text, including other brackets, becomes an Operation.
                if (xml.Value == "(")
                {
                    operation = new LeftParenthesis();
                }
                else if (xml.Value == ")")
                {
                    operation = new RightParenthesis();
                }
                else
                {
                    operation = new Operation();
                }
                ((MathTreeElement)operation).SetProperties(properties);
                return operation.Visit(this, new MathTreeVisitorEventArgs(xml));
            }
            else if (name.Equals("mrow"))
            {
                Row row = new Row();
                row.SetProperties(properties);
                return row.Visit(this, new MathTreeVisitorEventArgs(xml));
            }
            else if (name.Equals("mfrac"))
            {
                Fraction fraction = new Fraction();
                fraction.SetProperties(properties);
                return fraction.Visit(this, new MathTreeVisitorEventArgs(xml));
            }
            else if (name.Equals("msup"))
            {
                Power power = new Power();
                power.SetProperties(properties);
                return power.Visit(this, new MathTreeVisitorEventArgs(xml));
            }
            else if (name.Equals("msub"))
            {
                Subscript subscript = new Subscript();
                subscript.SetProperties(properties);
                return subscript.Visit(this, new MathTreeVisitorEventArgs(xml));
            }
            else if (name.Equals("mroot"))
            {
                MathRoot mathRoot = new MathRoot();
                mathRoot.SetProperties(properties);
                return mathRoot.Visit(this, new MathTreeVisitorEventArgs(xml));
            }
            else if (name.Equals("msqrt"))
            {
                SquareMathRoot squareMathRoot = new SquareMathRoot();
                squareMathRoot.SetProperties(properties);
                return squareMathRoot.Visit(this, new MathTreeVisitorEventArgs(xml));
            }
            else if (name.Equals(MathMLTags.MStyle))
            {
                // mstyle is unwrapped to its single child and its own attributes are not applied;
                // zero children or several children throw.
                List<IXmlElement> elements = xml.Elements().ToList();
                if (elements.Count == 1)
                {
                    return Parse(elements[0]);
                }
                else
                {
                    throw new Exception("Unable to Parse MathML. Unexpected count of elements under MStyle tag.");
                }
            }
            else if (name.Equals("mfenced"))
            {
                IXmlAttribute openAttribute = xml.Attribute("open");
                IXmlAttribute closeAttribute = xml.Attribute("close");
                // An mfenced that opens with "{", has no close attribute or an empty one, and
                // holds only an mtable is read as a system through ParseTable. The mtable's
                // attributes are used and the mfenced's are dropped.
                if (openAttribute != null && openAttribute.Value == "{")
                {
                    if (closeAttribute == null || string.IsNullOrEmpty(closeAttribute.Value))
                    {
                        List<IXmlElement> elements = xml.Elements().ToList();
                        if (elements.Count == 1 && elements[0].Name == "mtable")
                        {
                            return Parse(elements[0]);
                        }
                    }
                }
                // Every other mfenced becomes a Fenced; its open and close attributes reach it
                // only through SetProperties.
                Fenced fenced = new Fenced();
                fenced.SetProperties(properties);
                return fenced.Visit(this, new MathTreeVisitorEventArgs(xml));
            }
            else if (name.Equals("mtable"))
            {
                return ParseTable(xml, properties);
            }
            else
            {
                throw new Exception(string.Format("Unable to Parse MathML. Unknown xml element name: {0}. Xml: {1}", name, xml));
            }
        }

        /// <summary>
        /// Reports whether a node holds no content: true for null, for a math root with no
        /// children, or for one whose only child is an mi with empty text. Names are matched
        /// ignoring case. Any other node gives false, including an empty tag that is not math. For
        /// example, &lt;math&gt;&lt;mi/&gt;&lt;/math&gt; gives true and
        /// &lt;math&gt;&lt;mn/&gt;&lt;/math&gt; gives false.
        /// </summary>
        public static bool IsNullOrEmpty(IXmlElement xml)
        {
            if (xml == null)
            {
                return true;
            }
            if ("math".Equals(xml.Name, StringComparison.InvariantCultureIgnoreCase))
            {
                var elements = xml.Elements().ToList();
                if (elements.Count == 0)
                {
                    return true;
                }
                else if (elements.Count == 1)
                {
                    var element = elements[0];
                    if ("mi".Equals(element.Name, StringComparison.InvariantCultureIgnoreCase) && string.IsNullOrEmpty(element.Value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public IMathTreeElement VisitLeaf(Leaf element, MathTreeVisitorEventArgs args)
        {
            // UserState carries the XML node that Parse passed in; each Visit method needs it and
            // throws an ArgumentException when it is absent.
            IXmlElement xml = args.UserState as IXmlElement;
            if (xml == null)
            {
                throw new ArgumentException("UserState must contain XElement object");
            }
            // Identifiers and numbers both become a Leaf that holds the node's text.
            element.Value = xml.Value;
            return element;
        }

        public IMathTreeElement VisitRow(Row element, MathTreeVisitorEventArgs args)
        {
            IXmlElement xml = args.UserState as IXmlElement;
            if (xml == null)
            {
                throw new ArgumentException("UserState must contain XElement object");
            }
            // Children are appended in document order, and each is parsed recursively.
            foreach (var childElement in xml.Elements())
            {
                IMathTreeElement childElt = Parse(childElement);
                element.Elements.Add(childElt);
            }
            return element;
        }

        public IMathTreeElement VisitFraction(Fraction element, MathTreeVisitorEventArgs args)
        {
            IXmlElement xml = args.UserState as IXmlElement;
            if (xml == null)
            {
                throw new ArgumentException("UserState must contain XElement object");
            }
            List<IXmlElement> elements = xml.Elements().ToList();
            // Exactly two children are accepted; the first becomes the numerator and the second
            // the denominator.
            if (elements.Count != 2)
            {
                throw new Exception("Expected fraction with 2 elements");
            }
            element.Numerator = Parse(elements[0]);
            element.Denominator = Parse(elements[1]);
            return element;
        }

        public IMathTreeElement VisitOperation(Operation element, MathTreeVisitorEventArgs args)
        {
            IXmlElement xml = args.UserState as IXmlElement;
            if (xml == null)
            {
                throw new ArgumentException("UserState must contain XElement object");
            }
            // Operator text that maps to a known OperationType is stored as that type; any other
            // text is Custom and keeps the raw text.
            element.OperationType = Operation.OperationFromString(xml.Value);
            if (element.OperationType == OperationTypes.Custom)
            {
                element.CustomOperation = xml.Value;
            }
            return element;
        }

        public IMathTreeElement VisitSystemAnd(SystemAnd element, MathTreeVisitorEventArgs args)
        {
            IXmlElement xml = args.UserState as IXmlElement;
            if (xml == null)
            {
                throw new ArgumentException("UserState must contain XElement object");
            }
            throw new NotImplementedException();
        }


        public IMathTreeElement VisitFenced(Fenced element, MathTreeVisitorEventArgs args)
        {
            IXmlElement xml = args.UserState as IXmlElement;
            if (xml == null)
            {
                throw new ArgumentException("UserState must contain XElement object");
            }
            List<IXmlElement> elements = xml.Elements().ToList();
            // An empty mfenced gets an empty Leaf as its child so the fence has an element. More
            // than one child throws instead of being wrapped in a row.
            if (elements.Count == 0)
            {
                element.Element = new Leaf();
            }
            else if (elements.Count == 1)
            {
                element.Element = Parse(elements[0]);
            }
            else
            {
                throw new Exception("Unexpected fenced element count");
            }
            return element;
        }

        public IMathTreeElement VisitRightParenthesis(RightParenthesis element, MathTreeVisitorEventArgs args)
        {
            IXmlElement xml = args.UserState as IXmlElement;
            if (xml == null)
            {
                throw new ArgumentException("UserState must contain XElement object");
            }
            // Parentheses carry no content to read, so the node is only checked.
            return element;
        }

        public IMathTreeElement VisitLeftParenthesis(LeftParenthesis element, MathTreeVisitorEventArgs args)
        {
            IXmlElement xml = args.UserState as IXmlElement;
            if (xml == null)
            {
                throw new ArgumentException("UserState must contain XElement object");
            }
            return element;
        }

        public IMathTreeElement VisitPower(Power element, MathTreeVisitorEventArgs args)
        {
            IXmlElement xml = args.UserState as IXmlElement;
            if (xml == null)
            {
                throw new ArgumentException("UserState must contain XElement object");
            }
            List<IXmlElement> elements = xml.Elements().ToList();
            if (elements.Count != 2)
            {
                throw new Exception("Expected power with 2 elements");
            }
            // The first child becomes the base and the second the superscript.
            element.Base = Parse(elements[0]);
            element.Index = Parse(elements[1]);
            return element;
        }

        public IMathTreeElement VisitSubscript(Subscript element, MathTreeVisitorEventArgs args)
        {
            IXmlElement xml = args.UserState as IXmlElement;
            if (xml == null)
            {
                throw new ArgumentException("UserState must contain XElement object");
            }
            List<IXmlElement> elements = xml.Elements().ToList();
            if (elements.Count != 2)
            {
                throw new Exception("Expected subscript with 2 elements");
            }
            // The first child becomes the base and the second the subscript.
            element.Base = Parse(elements[0]);
            element.Index = Parse(elements[1]);
            return element;
        }

        public IMathTreeElement VisitLine(Line element, MathTreeVisitorEventArgs args)
        {
            IXmlElement xml = args.UserState as IXmlElement;
            if (xml == null)
            {
                throw new ArgumentException("UserState must contain XElement object");
            }
            throw new NotImplementedException();
        }

        public IMathTreeElement VisitBrace(Brace element, MathTreeVisitorEventArgs args)
        {
            IXmlElement xml = args.UserState as IXmlElement;
            if (xml == null)
            {
                throw new ArgumentException("UserState must contain XElement object");
            }
            throw new NotImplementedException();
        }

        public IMathTreeElement VisitMathRoot(MathRoot element, MathTreeVisitorEventArgs args)
        {
            IXmlElement xml = args.UserState as IXmlElement;
            if (xml == null)
            {
                throw new ArgumentException("UserState must contain XElement object");
            }
            List<IXmlElement> elements = xml.Elements().ToList();
            if (elements.Count != 2)
            {
                throw new Exception("Expected math root with 2 elements");
            }
            // mroot lists the radicand before the index, in the same order as here.
            element.Radicand = Parse(elements[0]);
            element.Index = Parse(elements[1]);
            return element;
        }

        public IMathTreeElement VisitSquareMathRoot(SquareMathRoot element, MathTreeVisitorEventArgs args)
        {
            IXmlElement xml = args.UserState as IXmlElement;
            if (xml == null)
            {
                throw new ArgumentException("UserState must contain XElement object");
            }
            List<IXmlElement> elements = xml.Elements().ToList();
            // Exactly one child is accepted, so an msqrt with several children parses only if they
            // are wrapped in an mrow.
            if (elements.Count != 1)
            {
                throw new Exception("Expected square math root with 1 element");
            }
            element.Radicand = Parse(elements[0]);
            return element;
        }

        public IMathTreeElement VisitRadicalSymbol(RadicalSymbol element, MathTreeVisitorEventArgs args)
        {
            IXmlElement xml = args.UserState as IXmlElement;
            if (xml == null)
            {
                throw new ArgumentException("UserState must contain XElement object");
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Turns an mtable into a SystemAnd with at most one entry per row, using the mtable's own
        /// properties. Only mtr children count, rows without an mtd are skipped, and only the first
        /// child of each cell is parsed. For example, three mtr that each hold one filled mtd give
        /// a SystemAnd of three elements in row order.
        /// </summary>
        private IMathTreeElement ParseTable(IXmlElement xml, Dictionary<string, object> properties)
        {
            List<IMathTreeElement> parsedTable = new List<IMathTreeElement>();
            foreach (IXmlElement row in xml
                                .Elements()
                                .Where(e => string.Equals(e.Name, "mtr", StringComparison.InvariantCultureIgnoreCase)))
            {
                var rowElements = row.Elements().Where(e => string.Equals(e.Name, "mtd", StringComparison.InvariantCultureIgnoreCase)).ToList();
                if (rowElements.Count != 0)
                {
                    // A row with two or more cells throws, because each row becomes a single entry
                    // of the system.
                    if (rowElements.Count > 1)
                    {
                        throw new Exception("MTable with multiple columns is not supported");
                    }
                    // An empty cell is skipped like a row with no mtd.
                    var cell = rowElements[0].Elements().FirstOrDefault();
                    if (cell != null)
                    {
                        parsedTable.Add(Parse(cell));
                    }
                }
            }
            // The system is built only after every row has parsed, and a table that yields no
            // entries at all throws.
            if (parsedTable.Any())
            {
                SystemAnd system = new SystemAnd();
                system.SetProperties(properties);
                foreach (var elt in parsedTable)
                {
                    system.Elements.Add(elt);
                }
                return system;
            }
            throw new Exception("Unable to parse MTable element");
        }

        public IMathTreeElement VisitLabel(Label element, MathTreeVisitorEventArgs args)
        {
            IXmlElement xml = args.UserState as IXmlElement;
            if (xml == null)
            {
                throw new ArgumentException("UserState must contain XElement object");
            }
            throw new NotImplementedException();
        }
    }
}
