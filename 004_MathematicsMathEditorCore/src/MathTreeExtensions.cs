using System;

namespace Mathematics.MathEditor.Core
{
  public static class MathTreeExtensions
  {
    /// <summary>
    /// True only when the element is the Index child itself of a Power, Subscript or MathRoot,
    /// compared by reference.
    /// </summary>
    public static bool IsIndex(this IMathTreeElement element)
    {
      if (element == null)
        return false;
      if (element.Parent == null)
        return false;
      Power parent1 = element.Parent as Power;
      if (parent1 != null && (object) parent1.Index == (object) element)
        return true;
      Subscript parent2 = element.Parent as Subscript;
      if (parent2 != null && (object) parent2.Index == (object) element)
        return true;
      MathRoot parent3 = element.Parent as MathRoot;
      return parent3 != null && (object) parent3.Index == (object) element;
    }

    /// <summary>
    /// Walks up through the ancestors and returns the nearest one that is an index, so content
    /// nested inside an index counts.
    /// </summary>
    public static bool IsInIndex(this IMathTreeElement element, out IMathTreeElement index)
    {
      index = (IMathTreeElement) null;
      for (IMathTreeElement element1 = element; element1 != null; element1 = element1.Parent)
      {
        if (IsIndex(element1))
        {
          index = element1;
          return true;
        }
      }
      return false;
    }
  }
}
