/*
 * Passes a SelectionTracking to command handlers and forwards selection reads and caret moves to
 * its Selection, which is looked up again on every call. Each forwarded Set or Move raises the
 * selection's Changed event, so the tracking object records the new End in its history.
 */
namespace Mathematics.MathEditor.Core
{
  public class HandleArguments
  {
    public HandleArguments(SelectionTracking selectionTracking)
    {
      this.SelectionTracking = selectionTracking;
    }

    public SelectionTracking SelectionTracking { get; private set; }

    public bool IsValid
    {
      get
      {
        // Valid means the selection has an End (the caret); Start may still be null when no range
        // is selected.
        return this.Selection.IsValid;
      }
    }

    public SelectionPoint Start
    {
      get
      {
        return this.Selection.Start;
      }
    }

    public SelectionPoint End
    {
      get
      {
        return this.Selection.End;
      }
    }

    public void SetSelection(
      IMathTreeElement mathTreeElement,
      CaretLocations caretLocation)
    {
      this.Selection.SetSelection(mathTreeElement, caretLocation);
    }

    public void SetSelection(IMathTreeElement mathTreeElement, int index)
    {
      this.Selection.SetSelection(mathTreeElement, index);
    }

    public void MoveEnd(IMathTreeElement mathTreeElement, int index)
    {
      this.Selection.MoveEnd(mathTreeElement, index);
    }

    public void MoveEnd(
      IMathTreeElement mathTreeElement,
      CaretLocations caretLocation)
    {
      this.Selection.MoveEnd(mathTreeElement, caretLocation);
    }

    public void MoveStart(
      IMathTreeElement mathTreeElement,
      CaretLocations caretLocation)
    {
      this.Selection.MoveStart(mathTreeElement, caretLocation);
    }

    public Selection Selection
    {
      get
      {
        return this.SelectionTracking.Selection;
      }
    }
  }
}
