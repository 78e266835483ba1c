/*
 * Marks one caret position as a tree element, a caret location and, inside a Leaf, a character
 * index. For a Leaf the constructor derives the location from the index and ignores the one passed
 * in, so Before, After and Custom stay consistent with the text. GetCaretRect turns the point into
 * a one-unit-wide rectangle by summing parent offsets and measuring characters.
 */
using System;

namespace Mathematics.MathEditor.Core
{
  public class SelectionPoint
  {
    public SelectionPoint(IMathTreeElement mathTreeElement, CaretLocations caretLocation, int index)
    {
      this.MathTreeElement = mathTreeElement;
      Leaf leaf = this.MathTreeElement as Leaf;
      if (leaf != null)
      {
        string text = leaf.Value ?? "";
        // Empty text gives Before, an index equal to the length gives After, index 0 gives Before,
        // and anything else is Custom. Example: in "12", index 1 is Custom and index 2 is After.
        caretLocation = text.Length <= 0 ? CaretLocations.Before : (text.Length != index ? (index != 0 ? CaretLocations.Custom : CaretLocations.Before) : CaretLocations.After);
      }
      this.CaretLocation = caretLocation;
      this.Index = index;
    }

    public SelectionPoint(IMathTreeElement mathTreeElement, CaretLocations caretLocation)
      : this(mathTreeElement, caretLocation, SelectionPoint.getIndex(mathTreeElement, caretLocation))
    {
    }

    private static int getIndex(
      IMathTreeElement mathTreeElement,
      CaretLocations caretLocation)
    {
      Leaf leaf = mathTreeElement as Leaf;
      // After maps to the text length and every other location to 0; non-leaves and empty leaves
      // get 0.
      return leaf != null && !string.IsNullOrEmpty(leaf.Value) ? (caretLocation != CaretLocations.After ? 0 : leaf.Value.Length) : 0;
    }

    public SelectionPoint(IMathTreeElement element, int index)
      : this(element, CaretLocations.Custom, index)
    {
    }

    public IMathTreeElement MathTreeElement { get; private set; }

    public CaretLocations CaretLocation { get; private set; }

    public int Index { get; private set; }

    public Rect GetCaretRect()
    {
      IMathTreeElement element = this.MathTreeElement;
      if (element == null)
        return Rect.Empty;
      // Offsets are relative to the parent, so summing them up the chain gives the position in the
      // root's space.
      double xoffset = element.XOffset;
      double yoffset = element.YOffset;
      for (IMathTreeElement parent = this.MathTreeElement.Parent; parent != null; parent = parent.Parent)
      {
        xoffset += parent.XOffset;
        yoffset += parent.YOffset;
      }
      Leaf leaf = element as Leaf;
      if (leaf != null)
      {
        if (leaf.IsEmptyLeaf)
        {
          // The caret stays at the left edge only for a top-level, editable empty leaf with a
          // watermark; otherwise it is centred in the leaf.
          if (leaf.Parent != null || leaf.IsReadOnly || string.IsNullOrEmpty(leaf.Watermark))
            xoffset += element.Size.Width / 2.0;
        }
        else
        {
          string text = leaf.Value;
          // Each character is measured alone, italic where Leaf.IsItalic says so and it is no
          // decimal separator, so kerning between characters is ignored. Index must not exceed
          // the text length.
          for (int index = 0; index < this.Index; ++index)
          {
            char ch = text[index];
            FontStyle fontStyle = leaf.FontStyle;
            if (!Leaf.IsDecimalSeparator(ch) && Leaf.IsItalic(ch))
              fontStyle = FontStyle.Italic;
            xoffset += leaf.GetWidth(Convert.ToString(ch), fontStyle);
          }
        }
      }
      else if (this.CaretLocation == CaretLocations.After)
        xoffset += element.Size.Width;
      return new Rect(xoffset, yoffset, 1.0, element.Size.Height);
    }

    public bool IsEmptyLeaf
    {
      get
      {
        Leaf leaf = this.MathTreeElement as Leaf;
        return leaf != null && string.IsNullOrEmpty(leaf.Value);
      }
    }

    public bool IsIdenticalTo(SelectionPoint end)
    {
      if (end == null)
        return false;
      // Elements are compared by reference, so an equal copy at another node does not match.
      return this.CaretLocation == end.CaretLocation && this.MathTreeElement == end.MathTreeElement && this.Index == end.Index;
    }
  }
}
