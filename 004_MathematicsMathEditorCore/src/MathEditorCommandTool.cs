/*
 * Classifies editor commands; the eight caret-movement commands listed below count as navigation.
 */
namespace Mathematics.MathEditor.Core
{
  public static class MathEditorCommandTool
  {
    public static bool IsNavigationCommand(MathEditorCommands command)
    {
      switch (command)
      {
        case MathEditorCommands.NavigateLeft:
        case MathEditorCommands.NavigateRight:
        case MathEditorCommands.MoveLeft:
        case MathEditorCommands.MoveRight:
        case MathEditorCommands.NavigateDown:
        case MathEditorCommands.NavigateUp:
        case MathEditorCommands.NavigateStart:
        case MathEditorCommands.NavigateEnd:
          return true;
        // Any other command, including values added to the enum later, counts as non-navigation.
        default:
          return false;
      }
    }
  }
}
