/*
 * Tests whether an element is, or lies inside, the index of a Power, Subscript or MathRoot by
 * comparing it with the parent's Index reference.
 */
using System;

namespace Mathematics.MathEditor.Core
{
  public static class MathTreeExtensions
  {
    public static bool IsIndex(this IMathTreeElement element)
    {
      if (element == null)
        return false;
      if (element.Parent == null)
        return false;
      Power power = element.Parent as Power;
      if (power != null && power.Index == element)
        return true;
      Subscript subscript = element.Parent as Subscript;
      if (subscript != null && subscript.Index == element)
        return true;
      MathRoot mathRoot = element.Parent as MathRoot;
      return mathRoot != null && mathRoot.Index == element;
    }

    public static bool IsInIndex(this IMathTreeElement element, out IMathTreeElement index)
    {
      index = null;
      // Starts at the element itself and climbs through its parents, so index receives the nearest
      // enclosing index; for a root index nested inside a power index, the inner one is returned.
      for (IMathTreeElement current = element; current != null; current = current.Parent)
      {
        if (IsIndex(current))
        {
          index = current;
          return true;
        }
      }
      return false;
    }
  }
}
