// Stand-in for Mono.Android's Android.InputMethodServices Keyboard and KeyboardView: keys as plain state, touches mapped
// to keys and handed to the listener. Keyboard(Context, xmlId) asks the host (AndroidHost.KeyboardLoader) for the keys.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.InputMethodServices
{
	public class Keyboard : Java.Lang.Object
	{
		/// <summary>Placeholder until the keyboard XML reader exists: the keys come from AndroidHost.KeyboardLoader (else none).</summary>
		public Keyboard(Context context, int xmlLayoutResId)
		{
			XmlLayoutResId = xmlLayoutResId;
			Keys = AndroidHost.KeyboardLoader?.Invoke(context, xmlLayoutResId) ?? new List<Key>();
		}

		public int XmlLayoutResId { get; }
		public virtual IList<Key> Keys { get; }

		public class Row : Java.Lang.Object
		{
			public Row(Keyboard parent)
			{
				Parent = parent;
			}

			public Keyboard Parent { get; }
		}

		public class Key : Java.Lang.Object
		{
			public Key(Row parent)
			{
				Parent = parent;
			}

			public Row Parent { get; }
			public IList<int> Codes { get; set; } = new List<int>();
			public string Label { get; set; }
			public Drawable Icon { get; set; }
			public bool Pressed { get; set; }
			public int X { get; set; }
			public int Y { get; set; }
			public int Width { get; set; }
			public int Height { get; set; }

			public bool IsInside(int x, int y) => x >= X && x < X + Width && y >= Y && y < Y + Height;
		}
	}

	public class KeyboardView : View
	{
		Keyboard _keyboard;
		Keyboard.Key _pressedKey;

		public KeyboardView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public KeyboardView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		public KeyboardView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
		}

		public KeyboardView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public virtual Keyboard Keyboard
		{
			get { return _keyboard; }
			set
			{
				_keyboard = value;
				Invalidate();
			}
		}

		public virtual IOnKeyboardActionListener OnKeyboardActionListener { get; set; }
		public virtual bool PreviewEnabled { get; set; } = true;

		public virtual bool HandleBack() => false;

		protected virtual bool OnLongPress(Keyboard.Key popupKey) => false;

		/// <summary>Down presses the key under the finger; Up releases it and sends its first code to the listener.</summary>
		public override bool OnTouchEvent(MotionEvent me)
		{
			if (_keyboard == null)
			{
				return false;
			}
			int x = (int)me.GetX(), y = (int)me.GetY();
			switch (me.Action)
			{
				case MotionEventActions.Down:
					_pressedKey = null;
					foreach (var key in _keyboard.Keys)
					{
						if (key.IsInside(x, y))
						{
							_pressedKey = key;
							key.Pressed = true;
							if (key.Codes.Count > 0)
							{
								OnKeyboardActionListener?.OnPress((Keycode)key.Codes[0]);
							}
							Invalidate();
							break;
						}
					}
					return true;
				case MotionEventActions.Up:
					var pressed = _pressedKey;
					_pressedKey = null;
					if (pressed != null)
					{
						pressed.Pressed = false;
						Invalidate();
						if (pressed.Codes.Count > 0)
						{
							var codes = new Keycode[pressed.Codes.Count];
							for (int i = 0; i < codes.Length; i++)
							{
								codes[i] = (Keycode)pressed.Codes[i];
							}
							OnKeyboardActionListener?.OnKey(codes[0], codes);
							OnKeyboardActionListener?.OnRelease(codes[0]);
						}
					}
					return true;
			}
			// Move and Cancel fall through to View, so the key pressed on Down is still sent on Up
			// wherever the finger ends.
			return base.OnTouchEvent(me);
		}

		/// <summary>Public here as Mono.Android exposes it (a new slot over View.OnDraw); the draw pass calls it.</summary>
		public new virtual void OnDraw(Canvas canvas)
		{
			if (_keyboard == null)
			{
				return;
			}
			var paint = new Paint();
			foreach (var key in _keyboard.Keys)
			{
				if (key.Label != null)
				{
					canvas.DrawText(key.Label, key.X + key.Width / 2, key.Y + key.Height / 2, paint);
				}
			}
		}

		internal override void DrawCore(Canvas canvas)
		{
			OnDraw(canvas);
		}

		public interface IOnKeyboardActionListener : IJavaObject
		{
			void OnKey(Keycode primaryCode, Keycode[] keyCodes);
			void OnPress(Keycode primaryCode);
			void OnRelease(Keycode primaryCode);
			void OnText(ICharSequence text);
			void SwipeDown();
			void SwipeLeft();
			void SwipeRight();
			void SwipeUp();
		}
	}
}
