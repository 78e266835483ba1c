/*
 * Contract for something that can be shown and hidden.
 */
namespace DaldeNex.MathPad.Droid
{
    interface IMathEditorLayer
    {
        void Show();

        void Hide();
    }
}
