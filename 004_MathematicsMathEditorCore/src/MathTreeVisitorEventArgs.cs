/*
 * Carries an optional caller-supplied state object into visitor calls; the parameterless
 * constructor leaves UserState null.
 */
namespace Mathematics.MathEditor.Core
{
    public class MathTreeVisitorEventArgs
    {
        public MathTreeVisitorEventArgs()
        {
        }
        public MathTreeVisitorEventArgs(object userState) : this()
        {
            this.UserState = userState;
        }
        public object UserState { get; set; }
    }
}
