/*
 * Records each caret End that the Selection reports through its Changed event, so callers can ask
 * whether a position was reached before. The constructor subscribes and Dispose detaches the same
 * handler.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Mathematics.MathEditor.Core
{
public class SelectionTracking : IDisposable
{
  private readonly Selection selection;
  private readonly List<SelectionPoint> selectionEndHistory;

  public SelectionTracking(Selection selection)
  {
    this.selection = selection;
    this.selectionEndHistory = new List<SelectionPoint>();
    selection.Changed += new EventHandler(this.selection_Changed);
  }

  public Selection Selection
  {
    get
    {
      return this.selection;
    }
  }

  public bool ContainsEndInHistory(SelectionPoint end)
  {
    // Matching uses IsIdenticalTo, so a point counts only when element, location and index all
    // agree.
    return this.selectionEndHistory.Any(e => e.IsIdenticalTo(end));
  }

  public void Dispose()
  {
    this.selection.Changed -= new EventHandler(this.selection_Changed);
  }

  private void selection_Changed(object sender, EventArgs e)
  {
    // A null End is not added, and the history is never trimmed.
    if (this.selection.End != null)
      this.selectionEndHistory.Add(this.selection.End);
  }
}
}
