/*
 * Holds the editor's caret and selected range as two SelectionPoints. End is the caret and stays
 * set after the first Set call; Start is the anchor and is null when no range exists. SetSelection
 * places a caret and drops the anchor, MoveEnd extends a range and anchors Start at the old caret
 * when none is set, and MoveStart moves the anchor. Each of these calls raises Changed.
 */
using System;

namespace Mathematics.MathEditor.Core
{
  public class Selection
  {
    private SelectionPoint _start;

    private SelectionPoint _end;

    public SelectionPoint Start
    {
      get => this._start;
      private set => this._start = value;
    }

    public SelectionPoint End
    {
      get => this._end;
      private set => this._end = value;
    }

    public event EventHandler Changed;

    public bool IsValid
    {
      get => this.End != null;
    }

    public bool IsRangeSelected
    {
      get
      {
        if (this._start == null)
          return false;
        if (this._end == null)
          return false;
        // A Start identical to End counts as an empty range.
        return !this._start.IsIdenticalTo(this._end);
      }
    }

    public void SetSelection(IMathTreeElement element, CaretLocations caretLocation)
    {
      this._start = null;
      this._end = new SelectionPoint(element, caretLocation);
      this.RaiseChanged();
    }

    public void SetSelection(IMathTreeElement element, int index)
    {
      this._start = null;
      this._end = new SelectionPoint(element, index);
      this.RaiseChanged();
    }

    public void MoveEnd(IMathTreeElement element, CaretLocations caretLocation)
    {
      // Copies the old End through the three-argument constructor, so for a Leaf the caret
      // location is derived again from the index.
      if (this._start == null && this._end != null)
        this._start = new SelectionPoint(this._end.MathTreeElement, this._end.CaretLocation, this._end.Index);
      this._end = new SelectionPoint(element, caretLocation);
      this.RaiseChanged();
    }

    public void MoveEnd(IMathTreeElement element, int index)
    {
      if (this._start == null && this._end != null)
        this._start = new SelectionPoint(this._end.MathTreeElement, this._end.CaretLocation, this._end.Index);
      this._end = new SelectionPoint(element, index);
      this.RaiseChanged();
    }

    public void MoveStart(IMathTreeElement element, CaretLocations caretLocation)
    {
      this._start = new SelectionPoint(element, caretLocation);
      this.RaiseChanged();
    }

    public Rect GetSelectionRect()
    {
      if (!this.IsRangeSelected)
        return Rect.Empty;
      Rect r1 = this._start.GetCaretRect();
      Rect r2 = this._end.GetCaretRect();
      // Spans horizontally between the two carets: carets at X 10 and 4 give X 4 and width 6. The
      // top is the higher caret's and the height is the taller caret's.
      return new Rect(Math.Min(r1.X, r2.X), Math.Min(r1.Y, r2.Y), Math.Abs(r2.X - r1.X), Math.Max(r1.Height, r2.Height));
    }

    private void RaiseChanged()
    {
      EventHandler changed = this.Changed;
      if (changed == null)
        return;
      changed(this, EventArgs.Empty);
    }
  }
}
