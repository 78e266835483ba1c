using System;
using System.Linq;

namespace Mathematics.MathEditor.Core
{
  /// <summary>
  /// Copies pieces of a flat Row split at operations; results hold copies, never the original
  /// nodes.
  /// </summary>
  public static class MathTreeTools
  {
    /// <summary>
    /// Copies everything after the last operation of the given type. Returns null when the tree is
    /// not a Row, has no such operation or ends with it; a single remaining element is returned
    /// unwrapped. For "a = b + c" split at "=", the result is a Row of "b + c".
    /// </summary>
    public static IMathTreeElement CopyLastElement(IMathTreeElement mathTree, OperationTypes splitByOperation)
    {
      Row row = mathTree as Row;
      if (row == null)
        return (IMathTreeElement) null;
      IMathTreeElement element = (IMathTreeElement) Enumerable.LastOrDefault<IMathTreeElement>(row.Elements, (Func<IMathTreeElement, bool>) (e =>
      {
        if (e.GetType() == typeof (Operation))
          return ((Operation) e).OperationType == splitByOperation;
        return false;
      }));
      if (element == null)
        return (IMathTreeElement) null;
      int index1 = row.Elements.IndexOf(element);
      if (index1 == row.Elements.Count - 1)
        return (IMathTreeElement) null;
      // Count - index + 1 is at least 2 here, so this branch is never taken.
      if (row.Elements.Count - index1 + 1 == 1)
        return row.Elements[index1 + 1].Copy();
      Row row1 = new Row();
      for (int index2 = index1 + 1; index2 < row.Elements.Count; ++index2)
        row1.Elements.Add(row.Elements[index2].Copy());
      if (row1.Elements.Count == 0)
        return (IMathTreeElement) null;
      if (row1.Elements.Count == 1)
        return row1.Elements[0];
      return (IMathTreeElement) row1;
    }

    /// <summary>
    /// Copies elements after the given one up to the next operation of the given type. Null when
    /// the element is absent, last, or followed directly by that operation.
    /// </summary>
    public static IMathTreeElement CopyElementAfter(IMathTreeElement mathTree, IMathTreeElement element, OperationTypes splitByOperation)
    {
      Row row = mathTree as Row;
      if (row == null)
        return (IMathTreeElement) null;
      int index1 = row.Elements.IndexOf(element);
      if (index1 < 0)
        return (IMathTreeElement) null;
      if (index1 == row.Elements.Count - 1)
        return (IMathTreeElement) null;
      // Same arithmetic as above; never true.
      if (row.Elements.Count - index1 + 1 == 1)
      {
        IMathTreeElement element1 = row.Elements[index1 + 1];
        Operation operation = element1 as Operation;
        if (operation != null && operation.OperationType == splitByOperation)
          return (IMathTreeElement) null;
        return element1.Copy();
      }
      Row row1 = new Row();
      for (int index2 = index1 + 1; index2 < row.Elements.Count; ++index2)
      {
        IMathTreeElement element1 = row.Elements[index2];
        Operation operation = element1 as Operation;
        if (operation != null && operation.OperationType == splitByOperation)
          break;
        row1.Elements.Add(element1.Copy());
      }
      if (row1.Elements.Count == 0)
        return (IMathTreeElement) null;
      if (row1.Elements.Count == 1)
        return row1.Elements[0];
      return (IMathTreeElement) row1;
    }

    /// <summary>
    /// Copies elements before the given one back to the previous operation of the given type. The
    /// loop walks backwards and puts each copy first, so the copies keep the row's order.
    /// </summary>
    public static IMathTreeElement CopyElementBefore(IMathTreeElement mathTree, IMathTreeElement element, OperationTypes splitByOperation)
    {
      Row row = mathTree as Row;
      if (row == null)
        return (IMathTreeElement) null;
      int index1 = row.Elements.IndexOf(element);
      if (index1 <= 0)
        return (IMathTreeElement) null;
      if (index1 == 1)
      {
        IMathTreeElement element1 = row.Elements[index1 - 1];
        Operation operation = element1 as Operation;
        if (operation != null && operation.OperationType == splitByOperation)
          return (IMathTreeElement) null;
        return element1.Copy();
      }
      Row row1 = new Row();
      for (int index2 = index1 - 1; index2 >= 0; --index2)
      {
        IMathTreeElement element1 = row.Elements[index2];
        Operation operation = element1 as Operation;
        if (operation != null && operation.OperationType == splitByOperation)
          break;
        row1.Elements.Insert(0, element1.Copy());
      }
      if (row1.Elements.Count == 0)
        return (IMathTreeElement) null;
      if (row1.Elements.Count == 1)
        return row1.Elements[0];
      return (IMathTreeElement) row1;
    }

    /// <summary>
    /// Appends an operation and an element, wrapping a non-Row tree in a new Row first. The tree
    /// passed in is changed in place, and a Row element's children are moved in without copying.
    /// </summary>
    public static IMathTreeElement AddElement(IMathTreeElement mathTree, Operation operation, IMathTreeElement element)
    {
      Row row = mathTree as Row;
      if (row == null)
      {
        row = new Row();
        row.Elements.Add(mathTree);
      }
      row.Elements.Add((IMathTreeElement) operation);
      Row row1 = element as Row;
      if (row1 != null)
      {
        foreach (IMathTreeElement element1 in row1.Elements)
          row.Elements.Add(element1);
      }
      else
        row.Elements.Add(element);
      return (IMathTreeElement) row;
    }

    /// <summary>
    /// Copies size, family and colour only.
    /// </summary>
    public static void TakeStyle(IMathTreeElement source, IMathTreeElement target)
    {
      target.FontSize = source.FontSize;
      target.FontFamily = source.FontFamily;
      target.Foreground = source.Foreground;
    }

    /// <summary>
    /// True when the last part after an equivalence has exactly the form "leaf ∈ ∅".
    /// </summary>
    public static bool EndsWithNoSolution(IMathTreeElement mathTree)
    {
      Row row = CopyLastElement(mathTree, OperationTypes.Equivalence) as Row;
      if (row != null && row.Elements.Count == 3)
      {
        Leaf element1 = row.Elements[0] as Leaf;
        Operation operation = row.Elements[1] as Operation;
        Leaf element2 = row.Elements[2] as Leaf;
        if (element1 != null && operation != null && (operation.OperationType == OperationTypes.ElementOf && element2 != null) && element2.Value == "∅")
          return true;
      }
      return false;
    }

    /// <summary>
    /// True when the last part after an equivalence has exactly the form "leaf ∈ ℝ".
    /// </summary>
    public static bool EndsWithAllRealNumbers(IMathTreeElement mathTree)
    {
      Row row = CopyLastElement(mathTree, OperationTypes.Equivalence) as Row;
      if (row != null && row.Elements.Count == 3)
      {
        Leaf element1 = row.Elements[0] as Leaf;
        Operation operation = row.Elements[1] as Operation;
        Leaf element2 = row.Elements[2] as Leaf;
        if (element1 != null && operation != null && (operation.OperationType == OperationTypes.ElementOf && element2 != null) && element2.Value == "ℝ")
          return true;
      }
      return false;
    }
  }
}
