/*
 * Minimal XML node: a name, a text value, attributes found by name, child elements, and
 * serialization through ToString.
 */
using System.Collections.Generic;

namespace Mathematics.MathEditor.Core
{
    public interface IXmlElement
    {
        string Name { get; set; }

        string Value { get; set; }

        IEnumerable<IXmlAttribute> Attributes();

        IXmlAttribute Attribute(string name);

        IEnumerable<IXmlElement> Elements();

        void Add(IXmlElement element);

        string ToString();
    }
}
