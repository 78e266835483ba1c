/*
 * Reports whether a command was handled; True and False build a new instance on each read rather
 * than sharing one.
 */
namespace Mathematics.MathEditor.Core
{
  public class CommandResult
  {
    public CommandResult(bool handled)
    {
      this.Handled = handled;
    }

    public bool Handled { get; private set; }

    public static CommandResult False
    {
      get
      {
        return new CommandResult(false);
      }
    }

    public static CommandResult True
    {
      get
      {
        return new CommandResult(true);
      }
    }
  }
}
