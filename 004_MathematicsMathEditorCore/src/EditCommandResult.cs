/*
 * A command result that also carries the element an edit produced and the element it started from;
 * either may be null.
 */
namespace Mathematics.MathEditor.Core
{
  public class EditCommandResult : CommandResult
  {
    public EditCommandResult(bool handled, IMathTreeElement element, IMathTreeElement originalElement)
      : base(handled)
    {
      this.Element = element;
      this.OriginalElement = originalElement;
    }

    public IMathTreeElement Element { get; private set; }

    public IMathTreeElement OriginalElement { get; private set; }
  }
}
