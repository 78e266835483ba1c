/*
 * A mutable name and value pair for one XML attribute.
 */
namespace Mathematics.MathEditor.Core
{
    public interface IXmlAttribute
    {
        string Name { get; set; }

        string Value { get; set; }
    }
}
