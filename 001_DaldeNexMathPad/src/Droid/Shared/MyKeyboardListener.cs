using System;
using Android.App;
using Android.InputMethodServices;
using Android.Views;
using Java.Lang;

namespace DaldeNex.MathPad.Droid.Shared
{
    /// <summary>
    /// Bridges the on-screen keyboard to the activity. Each key goes to the activity's handler
    /// first; a key the handler does not consume is sent to the focused view (the math editor) as
    /// a key down and a key up, as a hardware key would be.
    /// </summary>
    internal class MyKeyboardListener : Java.Lang.Object, KeyboardView.IOnKeyboardActionListener
    {
        private readonly Activity _activity;
        private readonly Func<Keycode, bool> _onKeyPressed;

        public MyKeyboardListener(Activity activity, Func<Keycode, bool> onKeyPressed)
        {
            _activity = activity;
            _onKeyPressed = onKeyPressed;
        }

        public void OnKey(Keycode primaryCode, Keycode[] keyCodes)
        {
            if (_onKeyPressed(primaryCode))
            {
                return;
            }

            // No focused view means no editor to type into, so the key is dropped.
            var focused = _activity.CurrentFocus;
            if (focused == null)
            {
                return;
            }

            focused.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, primaryCode));
            focused.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, primaryCode));
        }

        public void OnPress(Keycode primaryCode)
        {
        }

        public void OnRelease(Keycode primaryCode)
        {
        }

        public void OnText(ICharSequence text)
        {
        }

        public void SwipeDown()
        {
        }

        public void SwipeLeft()
        {
        }

        public void SwipeRight()
        {
        }

        public void SwipeUp()
        {
        }
    }
}
