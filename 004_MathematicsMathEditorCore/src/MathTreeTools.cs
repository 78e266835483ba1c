/*
 * Splits and joins flat Rows of math elements around operations of a given type, such as the part
 * after the last equivalence arrow. The copy helpers leave the input row unchanged. They return
 * null when the input is not a Row or nothing lies in range, the single copied element when only
 * one remains, and otherwise a new Row. AddElement instead appends to the given Row in place, and
 * the EndsWith checks use CopyLastElement to inspect the final clause.
 */
using System;
using System.Linq;

namespace Mathematics.MathEditor.Core
{
  public static class MathTreeTools
  {
    public static IMathTreeElement CopyLastElement(IMathTreeElement mathTree, OperationTypes splitByOperation)
    {
      Row row = mathTree as Row;
      if (row == null)
        return null;
      // Matches only elements whose exact runtime type is Operation, so subclasses of Operation
      // are never treated as split points.
      IMathTreeElement element = row.Elements.LastOrDefault(e =>
      {
        if (e.GetType() == typeof (Operation))
          return ((Operation) e).OperationType == splitByOperation;
        return false;
      });
      if (element == null)
        return null;
      // Example: [x, ⇔, x, ∈, ∅] split on Equivalence gives splitIndex 1, and the loop copies x, ∈
      // and ∅ into a new three-element Row.
      int splitIndex = row.Elements.IndexOf(element);
      if (splitIndex == row.Elements.Count - 1)
        return null;
      if (row.Elements.Count - splitIndex + 1 == 1)
        return row.Elements[splitIndex + 1].Copy();
      Row result = new Row();
      for (int index = splitIndex + 1; index < row.Elements.Count; ++index)
        result.Elements.Add(row.Elements[index].Copy());
      if (result.Elements.Count == 0)
        return null;
      if (result.Elements.Count == 1)
        return result.Elements[0];
      return result;
    }

    public static IMathTreeElement CopyElementAfter(IMathTreeElement mathTree, IMathTreeElement element, OperationTypes splitByOperation)
    {
      Row row = mathTree as Row;
      if (row == null)
        return null;
      // IndexOf finds the first equal entry; an element not in the row gives null.
      int elementIndex = row.Elements.IndexOf(element);
      if (elementIndex < 0)
        return null;
      if (elementIndex == row.Elements.Count - 1)
        return null;
      if (row.Elements.Count - elementIndex + 1 == 1)
      {
        IMathTreeElement next = row.Elements[elementIndex + 1];
        Operation operation = next as Operation;
        if (operation != null && operation.OperationType == splitByOperation)
          return null;
        return next.Copy();
      }
      Row result = new Row();
      // Copying stops at the next split operation, which is left out. Example: [a, +, b, =, c]
      // after a, split on Equality, copies + and b.
      for (int index = elementIndex + 1; index < row.Elements.Count; ++index)
      {
        IMathTreeElement current = row.Elements[index];
        Operation operation = current as Operation;
        if (operation != null && operation.OperationType == splitByOperation)
          break;
        result.Elements.Add(current.Copy());
      }
      if (result.Elements.Count == 0)
        return null;
      if (result.Elements.Count == 1)
        return result.Elements[0];
      return result;
    }

    /// <summary>
    /// Copies elements before the given one back to the previous operation of the given type. The
    /// loop walks backwards and puts each copy first, so the copies keep the row's order.
    /// </summary>
    public static IMathTreeElement CopyElementBefore(IMathTreeElement mathTree, IMathTreeElement element, OperationTypes splitByOperation)
    {
      Row row = mathTree as Row;
      if (row == null)
        return null;
      int elementIndex = row.Elements.IndexOf(element);
      // An element at the start of the row, or not in it, has nothing before it.
      if (elementIndex <= 0)
        return null;
      if (elementIndex == 1)
      {
        IMathTreeElement previous = row.Elements[elementIndex - 1];
        Operation operation = previous as Operation;
        if (operation != null && operation.OperationType == splitByOperation)
          return null;
        return previous.Copy();
      }
      Row result = new Row();
      for (int index = elementIndex - 1; index >= 0; --index)
      {
        IMathTreeElement current = row.Elements[index];
        Operation operation = current as Operation;
        if (operation != null && operation.OperationType == splitByOperation)
          break;
        result.Elements.Insert(0, current.Copy());
      }
      if (result.Elements.Count == 0)
        return null;
      if (result.Elements.Count == 1)
        return result.Elements[0];
      return result;
    }

    /// <summary>
    /// Appends operation and element to mathTree when it is a Row, changing that row in place; any
    /// other tree is first wrapped in a new Row. A Row element is flattened, and its children are
    /// added as the same objects, not as copies.
    /// </summary>
    public static IMathTreeElement AddElement(IMathTreeElement mathTree, Operation operation, IMathTreeElement element)
    {
      Row row = mathTree as Row;
      if (row == null)
      {
        row = new Row();
        row.Elements.Add(mathTree);
      }
      row.Elements.Add(operation);
      Row elementRow = element as Row;
      if (elementRow != null)
      {
        foreach (IMathTreeElement child in elementRow.Elements)
          row.Elements.Add(child);
      }
      else
        row.Elements.Add(element);
      return row;
    }

    public static void TakeStyle(IMathTreeElement source, IMathTreeElement target)
    {
      // Both arguments must be non-null; only size, family and foreground are copied, not the
      // background.
      target.FontSize = source.FontSize;
      target.FontFamily = source.FontFamily;
      target.Foreground = source.Foreground;
    }

    public static bool EndsWithNoSolution(IMathTreeElement mathTree)
    {
      // Null when there is no Equivalence or nothing follows the last one, so a bare 'x ∈ ∅'
      // without ⇔ gives false.
      Row row = CopyLastElement(mathTree, OperationTypes.Equivalence) as Row;
      if (row != null && row.Elements.Count == 3)
      {
        Leaf variable = row.Elements[0] as Leaf;
        Operation operation = row.Elements[1] as Operation;
        Leaf set = row.Elements[2] as Leaf;
        // The first Leaf's value is not checked; any single leaf counts as the variable.
        if (variable != null && operation != null && (operation.OperationType == OperationTypes.ElementOf && set != null) && set.Value == "∅")
          return true;
      }
      return false;
    }

    public static bool EndsWithAllRealNumbers(IMathTreeElement mathTree)
    {
      Row row = CopyLastElement(mathTree, OperationTypes.Equivalence) as Row;
      if (row != null && row.Elements.Count == 3)
      {
        Leaf variable = row.Elements[0] as Leaf;
        Operation operation = row.Elements[1] as Operation;
        Leaf set = row.Elements[2] as Leaf;
        if (variable != null && operation != null && (operation.OperationType == OperationTypes.ElementOf && set != null) && set.Value == "ℝ")
          return true;
      }
      return false;
    }
  }
}
