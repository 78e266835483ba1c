// The files import these namespaces; their classes (XmlElement, MathMLParser, ...) live in Mathematics.MathEditor.Core.
namespace Mathematics.MathEditor.Core.Xml
{
}

namespace Mathematics.MathEditor.Core.MathML
{
}
