/*
 * Hosts one editable math tree: it measures the tree in dp and sets the view size in pixels, draws
 * it through a cached drawing context, turns key presses into editor commands or text input, and
 * turns touches into hit tests on the tree. Every edit goes through HandleOperation, which
 * installs a new root when an edit replaces the old one. Each root change or tree change triggers
 * a relayout, a redraw and the Changed event. The caret and selection layers are shown or hidden
 * according to read-only mode, focus and selection changes. DroidMeasuringContext measures text
 * with the shared paints and reports the results in dp.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.Lang;
using Mathematics.MathEditor.Core;
using Exception = System.Exception;
using Enum = System.Enum;
using Math = System.Math;
using Point = Mathematics.MathEditor.Core.Point;
using Rect = Android.Graphics.Rect;
using Size = Mathematics.MathEditor.Core.Size;
using System;
using System.Linq;

namespace DaldeNex.MathPad.Droid
{
    class MathEditorView : View
    {
        /// <summary>
        /// Every value of the custom key code enum, cached once so that ProcessKeyDown can test
        /// whether a raw key code is one of them.
        /// </summary>
        static readonly CustomKeyCodes[] CustomKeyCodes = (CustomKeyCodes[])Enum.GetValues(typeof(CustomKeyCodes));

        /// <summary>
        /// Reused across draws while Android hands OnDraw the same canvas, and rebuilt when the
        /// canvas differs.
        /// </summary>
        private DroidDrawingContext _lastDroidDrawingContext;
        private IMathTreeElement _mathTree;
        private bool _isReadOnly;
        private string _watermark;
        private float _textSize;

        public event EventHandler Changed;

        public MathEditorView(Context context)
            : base(context)
        {
            // The font size resource is read in pixels, converted to dp and rounded to an integer
            // before it goes through the TextSize setter, so the index font size is also derived
            // here.
            this.TextSize = System.Convert.ToInt32(PxDpConverter.ConvertPixelsToDp(this.Resources.GetDimensionPixelSize(Resource.Dimension.FontSize3)));

            this.Focusable = true;
            this.FocusableInTouchMode = true;
            this.Selection = new Selection();
            // From now on, any selection change makes the caret and selection layers visible
            // again, unless the view is read-only.
            this.Selection.Changed += this.Selection_Changed;
        }

        private void Selection_Changed(object sender, EventArgs e)
        {
            // The layers may still be null if they have not been assigned yet, so each is checked
            // separately.
            if (!this.IsReadOnly)
            {
                IMathEditorLayer caretLayer = this.CaretLayer;
                if (caretLayer != null)
                {
                    caretLayer.Show();
                }

                IMathEditorLayer selectionLayer = this.SelectionLayer;
                if (selectionLayer != null)
                {
                    selectionLayer.Show();
                }
            }
        }

        public IMathTreeElement MathTree
        {
            get { return this._mathTree; }
            set
            {
                // Assigning the same reference again does nothing: there is no redraw and Changed
                // is not raised.
                if (this._mathTree != value)
                {
                    var oldMathTree = this._mathTree;
                    this._mathTree = value;
                    OnMathTreeChanged(oldMathTree, value);
                }
            }
        }

        internal IMathEditorLayer CaretLayer { get; set; }

        internal IMathEditorLayer SelectionLayer { get; set; }

        /// <summary>
        /// Unsubscribes the old root and prepares the new one as a root element: no parent, zero
        /// offsets, the view's watermark and font size, and a subscription to its Changed event.
        /// The selection is kept if its end element is inside the new tree; otherwise the caret
        /// moves inside the new root. A relayout and Changed follow in every case, including when
        /// the new tree is null.
        /// </summary>
        private void OnMathTreeChanged(IMathTreeElement oldMathTree, IMathTreeElement newMathTree)
        {
            if (oldMathTree != null)
            {
                oldMathTree.Changed -= this.MathTree_Changed;
            }
            if (newMathTree != null)
            {
                newMathTree.Parent = null;
                newMathTree.XOffset = 0;
                newMathTree.YOffset = 0;
                var leaf = newMathTree as Leaf;
                if (leaf != null)
                {
                    leaf.Watermark = this.Watermark;
                }
                newMathTree.FontSize = this.TextSize;
                newMathTree.Changed += this.MathTree_Changed;
                bool setSelection = true;
                // For example, if an edit wraps the old root in a new element, the selection end
                // is still found in the new tree's elements and the caret stays where it was.
                var selectionMathElement = this.Selection.End != null ? this.Selection.End.MathTreeElement : null;
                if (selectionMathElement != null)
                {
                    var list = newMathTree.GetElements();
                    if (list.Contains(selectionMathElement))
                    {
                        setSelection = false;
                    }
                }
                if (setSelection)
                {
                    this.Selection.SetSelection(newMathTree, CaretLocations.Inside);
                }
            }
            Redraw();

            this.RaiseChanged();
        }

        private void RaiseChanged()
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invoke.
            var changed = this.Changed;
            if (changed != null) changed.Invoke(this, EventArgs.Empty);
        }

        private void Redraw()
        {
            // RequestLayout is needed because an edit can change the tree's size, and OnMeasure is
            // where that size becomes the view's size. Invalidate alone would redraw within the
            // old bounds.
            RequestLayout();
            Invalidate();
        }

        private void MathTree_Changed(object sender, EventArgs e)
        {
            this.Redraw();
            this.RaiseChanged();
        }

        public Selection Selection { get; private set; }

        public bool IsReadOnly
        {
            get { return this._isReadOnly; }
            set
            {
                // Showing or hiding the layers happens only when the flag actually flips.
                if (this._isReadOnly != value)
                {
                    this._isReadOnly = value;
                    if (value)
                    {
                        this.HideCaretAndSelection();
                    }
                    else
                    {
                        this.ShowCaretAndSelection();
                    }
                }
            }
        }

        public string Watermark
        {
            get { return this._watermark; }
            set
            {
                this._watermark = value;
                // Only a Leaf root shows a watermark. A non-leaf root keeps the stored value, and
                // OnMathTreeChanged copies it to a later Leaf root.
                var leaf = this.MathTree as Leaf;
                if (leaf != null)
                {
                    leaf.Watermark = value;
                }
            }
        }

        public IMathTreeBuilderListener MathTreeBuilderListener { get; set; }

        public float TextSize
        {
            get { return this._textSize; }
            set
            {
                this._textSize = value;
                // The index font size difference is a quarter of the text size, rounded by
                // Convert.ToInt32 to the nearest even integer on ties. For example, 18 gives 4.5
                // and then 4, and 22 gives 5.5 and then 6. The value is set through the type Init,
                // not on this view.
                Init.IndexFontSizeDifference = Convert.ToInt32((value * 1.0f) / 4.0f);
                var mathTree = this.MathTree;
                if (mathTree != null)
                {
                    mathTree.FontSize = this.TextSize;
                }
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            // The canvas is cleared to transparent on every pass, so nothing is left over when
            // there is no tree.
            canvas.DrawColor(Color.Transparent);
            var mathTree = this.MathTree;

            if (mathTree != null)
            {
                if (this._lastDroidDrawingContext == null || this._lastDroidDrawingContext.Canvas != canvas)
                {
                    this._lastDroidDrawingContext = new DroidDrawingContext(canvas, this.Context, MainActivity.Paints);
                }
                // The listener hears the start and the end of each pass, so the icon hit boxes it keeps are the latest drawn.
                this.MathTreeBuilderListener?.DrawStart();
                // The tree is drawn from the origin in dp. The CallContext carries the listener so
                // that elements can call back into it while they draw.
                mathTree.Draw(new CallContext(this.MathTreeBuilderListener), ZeroPoint, this._lastDroidDrawingContext);
                this.MathTreeBuilderListener?.DrawEnd();
            }
        }

        private static readonly Point ZeroPoint = new Point(0.0, 0.0);

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The width offered by the parent is passed to the tree in dp as the available width
            // for its layout.
            var widthDp = PxDpConverter.ConvertPixelsToDp(MeasureSpec.GetSize(widthMeasureSpec));
            var mathTree = this.MathTree;
            // When there is no tree, the base measure sets the dimension.
            if (mathTree != null)
            {
                mathTree.Measure(new CallContext(this.MathTreeBuilderListener, widthDp, DroidDrawingContext.GetParenthesisWidth));
                // Two dp are added to the measured size before the conversion to pixels. For
                // example, a tree of 100 by 40 dp asks for 102 by 42 dp. The size is then forced
                // with Exactly, so the parent's height spec is not consulted.
                var width = Convert.ToInt32(PxDpConverter.ConvertDpToPixel(Convert.ToSingle(mathTree.Size.Width + 2)));
                var height = Convert.ToInt32(PxDpConverter.ConvertDpToPixel(Convert.ToSingle(mathTree.Size.Height + 2)));
                base.OnMeasure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
            }
            else
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            }
        }

        /// <summary>
        /// Read-only views, and keys that ProcessKeyDown rejects, return false without calling the
        /// base handler. With a valid selection, a key first maps to a command or to fixed text. A
        /// command is tried before text, and text input is the fallback. Anything not consumed, or
        /// any key pressed with an invalid selection, goes to the base handler.
        /// </summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (this.IsReadOnly)
            {
                return false;
            }
            bool processed = this.ProcessKeyDown(keyCode, e);
            if (!processed) return false;
            if (this.Selection.IsValid)
            {
                string text = null;
                MathEditorCommands? command = null;
                // Keys pressed with any modifier are not matched here. For example, Shift+Del is
                // not Backspace and can only act through its Unicode character.
                if (e.Modifiers == MetaKeyStates.None)
                {
                    if (keyCode == Keycode.Del)
                    {
                        command = MathEditorCommands.Backspace;
                    }
                    else if (keyCode == Keycode.ForwardDel)
                    {
                        command = MathEditorCommands.Delete;
                    }
                    else if (keyCode == Keycode.Semicolon)
                    {
                        command = MathEditorCommands.InsertColon;
                    }
                    else if (keyCode == (Keycode)Droid.CustomKeyCodes.MixedFraction)
                    {
                        command = MathEditorCommands.InsertEmptyFraction;
                    }
                    else if (keyCode == (Keycode)Droid.CustomKeyCodes.Power)
                    {
                        command = MathEditorCommands.InsertPower;
                    }
                    else if (keyCode == (Keycode)Droid.CustomKeyCodes.Sub)
                    {
                        command = MathEditorCommands.InsertSub;
                    }
                    else if (keyCode == (Keycode)Droid.CustomKeyCodes.SquareMathRoot)
                    {
                        command = MathEditorCommands.TakeSquareMathRoot;
                    }
                    else if (keyCode == (Keycode)Droid.CustomKeyCodes.Pi)
                    {
                        text = "π";
                    }
                    else if (keyCode == (Keycode)Droid.CustomKeyCodes.InfinitySign)
                    {
                        text = "∞";
                    }
                    else if (keyCode == (Keycode)Droid.CustomKeyCodes.Factorial)
                    {
                        text = "!";
                    }
                    else if (keyCode == (Keycode)Droid.CustomKeyCodes.Less)
                    {
                        command = MathEditorCommands.InsertInequalityLessThan;
                    }
                    else if (keyCode == (Keycode)Droid.CustomKeyCodes.LessOrEqual)
                    {
                        command = MathEditorCommands.InsertInequalityLessThanOrEqualTo;
                    }
                    else if (keyCode == (Keycode)Droid.CustomKeyCodes.Greater)
                    {
                        command = MathEditorCommands.InsertInequalityGreaterThan;
                    }
                    else if (keyCode == (Keycode)Droid.CustomKeyCodes.GreaterOrEqual)
                    {
                        command = MathEditorCommands.InsertInequalityGreaterThanOrEqualTo;
                    }
                }
                // A key that produces a character replaces any fixed text chosen above. Custom
                // keys that produce no character keep their π, ∞ or ! text.
                if (e.UnicodeChar != 0)
                {
                    text = ((char)e.UnicodeChar).ToString();
                    // Input is normalised to the resource's decimal separator. If the separator is
                    // ",", a typed "." becomes ",". If it is ".", a typed "," becomes ".". A typed
                    // character that already matches is left as it is.
                    if (text == "," && this.Context.GetString(Resource.String.DecimalSeparator) != text)
                    {
                        text = ".";
                    }
                    else if (text == "." && this.Context.GetString(Resource.String.DecimalSeparator) != text)
                    {
                        text = ",";
                    }
                    // Characters map to commands only when the key code has not already chosen
                    // one.
                    if (command == null)
                    {
                        if (text.Equals("*"))
                        {
                            command = MathEditorCommands.InsertMulti;
                        }
                        else if (text.Equals("+"))
                        {
                            command = MathEditorCommands.InsertPlus;
                        }
                        else if (text.Equals("^"))
                        {
                            command = MathEditorCommands.InsertPower;
                        }
                        else if (text.Equals("/"))
                        {
                            command = MathEditorCommands.InsertDivision;
                        }
                        else if (text.Equals(":"))
                        {
                            command = MathEditorCommands.InsertColon;
                        }
                        else if (text.Equals("="))
                        {
                            command = MathEditorCommands.InsertEquality;
                        }
                        else if (text.Equals("-"))
                        {
                            command = MathEditorCommands.InsertMinus;
                        }
                        else if (text.Equals(">"))
                        {
                            command = MathEditorCommands.InsertInequalityGreaterThan;
                        }
                        else if (text.Equals("<"))
                        {
                            command = MathEditorCommands.InsertInequalityLessThan;
                        }
                        else if (text.Equals("("))
                        {
                            command = MathEditorCommands.OpenParenthesis;
                        }
                        else if (text.Equals(")"))
                        {
                            command = MathEditorCommands.CloseParenthesis;
                        }
                    }
                }
                if (command != null)
                {
                    // If the command is not handled, control falls through to insert the same
                    // text. For example, an unhandled "+" command is then inserted as the text
                    // "+".
                    if (this.HandleOperation(
                        el =>
                        {
                            // The SelectionTracking is created and disposed around a single
                            // command, so it spans exactly one edit.
                            using (var selectionTracking = new SelectionTracking(Selection))
                            {
                                return el.HandleCommand(command.Value, new HandleArguments(selectionTracking));
                            }
                        })) return true;
                }
                // Characters starting with backspace or carriage return are never inserted as
                // text. Once text is inserted, the result is returned directly without calling the
                // base handler.
                if (!string.IsNullOrEmpty(text) && !text.StartsWith("\b", StringComparison.Ordinal) && !text.StartsWith("\r", StringComparison.Ordinal))
                {
                    return this.HandleOperation(el =>
                    {
                        using (var selectionTracking = new SelectionTracking(Selection))
                        {
                            return el.HandleTextInput(text,
                                                      new HandleArguments(selectionTracking));
                        }
                    });
                }
            }
            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// Runs an edit against the root. When the edit is handled and reports that the root itself
        /// was replaced, the replacement becomes the new root through the MathTree setter. A null
        /// replacement becomes an empty Leaf, so the view always keeps a root. Edits deeper in the
        /// tree leave the root reference as it is.
        /// </summary>
        private bool HandleOperation(Func<IMathTreeElement, CommandResult> func)
        {

            bool handled = false;
            var mathTree = this.MathTree;
            if (mathTree != null)
            {
                var result = func.Invoke(mathTree);
                handled = result.Handled;
                var editResult = result as EditCommandResult;
                if (editResult != null && handled)
                {
                    if (editResult.OriginalElement == mathTree && editResult.Element != mathTree)
                    {
                        this.MathTree = editResult.Element ?? new Leaf();
                    }
                }
            }
            return handled;
        }

        /// <summary>
        /// In editable mode the caret and selection also follow the focus.
        /// </summary>
        protected override void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect)
        {
            if (!this.IsReadOnly)
            {
                base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
                // HasFocus is read after the base call, so the view's actual focus state decides
                // the outcome rather than the gainFocus argument.
                if (this.HasFocus)
                {
                    this.ShowCaretAndSelection();
                }
                else
                {
                    this.HideCaretAndSelection();
                }
            }
            else
            {
                base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
            }
        }

        private void ShowCaretAndSelection()
        {
            IMathEditorLayer caretLayer = this.CaretLayer;
            if (caretLayer != null)
            {
                caretLayer.Show();
            }
            IMathEditorLayer selectionLayer = this.SelectionLayer;
            if (selectionLayer != null)
            {
                selectionLayer.Show();
            }
        }

        private void HideCaretAndSelection()
        {
            IMathEditorLayer caretLayer = this.CaretLayer;
            if (caretLayer != null)
            {
                caretLayer.Hide();
            }
            IMathEditorLayer selectionLayer = this.SelectionLayer;
            if (selectionLayer != null)
            {
                selectionLayer.Hide();
            }
        }


        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!this.IsReadOnly)
            {
                // Focus is requested even when there is no tree, so that later key presses reach
                // this view.
                base.RequestFocusFromTouch();
                var x = e.GetX();
                var y = e.GetY();
                var mathTree = this.MathTree;
                if (mathTree != null)
                {
                    // Touch coordinates are converted to dp, the same units used for the tree's
                    // layout and drawing.
                    var dpX = PxDpConverter.ConvertPixelsToDp(x);
                    var dpY = PxDpConverter.ConvertPixelsToDp(y);
                    using (var selectionTracking = new SelectionTracking(this.Selection))
                    {
                        var handleArgs = new HandleArguments(selectionTracking);
                        var result = mathTree.HandleMouseDown(new Point(dpX, dpY), handleArgs);
                        if (result.Handled) return true;
                    }
                }
            }
            return base.OnTouchEvent(e);
        }

        /// <summary>
        /// Accepts Del, ForwardDel, any custom key code and printing keys, and rejects everything
        /// else. For example, an arrow key is not a printing key, so OnKeyDown returns false for
        /// it.
        /// </summary>
        private bool ProcessKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.ForwardDel || keyCode == Keycode.Del)
            {
                return true;
            }
            // The comparison is done on integer values because the custom key codes are a separate
            // enum cast onto Keycode values.
            if (CustomKeyCodes.Any(k => (int)k == (int)keyCode))
            {
                return true;
            }
            return e.IsPrintingKey;
        }

        public override bool OnCheckIsTextEditor()
        {
            // The view does not report itself as a text editor to the input method framework, so
            // input reaches it through OnKeyDown.
            return false;
        }
    }

    /// <summary>
    /// Measures text with the shared paints and reports every result in dp.
    /// </summary>
    class DroidMeasuringContext : IMeasuringContext
    {
        private readonly Paints _paints;
        public DroidMeasuringContext(Paints paints)
        {
            if (paints == null)
            {
                throw new ArgumentNullException("paints");
            }
            this._paints = paints;
        }

        public TextSize GetTextSize(string text, FontFamily fontFamily, FontStyle fontStyle, double fontSize)
        {
            // Each call gets its own paint for the font and disposes of it after measuring.
            var paint = this._paints.GetDisposablePaint(fontFamily, fontStyle, fontSize);
            var result = GetTextSize(text, paint);
            paint.Dispose();
            return result;
        }

        /// <summary>
        /// The width comes from MeasureText. The height is |ascent| + |descent| and the baseline is
        /// |ascent|, all converted from pixels to dp. For example, an ascent of -30 and a descent
        /// of 8 give a height of 38 px and a baseline of 30 px before the conversion.
        /// </summary>
        public static TextSize GetTextSize(string text, Paint paint)
        {
            using (Paint.FontMetrics metrix = paint.GetFontMetrics())
            {
                var size = new Size(paint.MeasureText(text), Math.Abs(metrix.Ascent) + Math.Abs(metrix.Descent));
                size.Height = PxDpConverter.ConvertPixelsToDp(Convert.ToSingle(size.Height));
                size.Width = PxDpConverter.ConvertPixelsToDp(Convert.ToSingle(size.Width));
                double baseline = PxDpConverter.ConvertPixelsToDp(Math.Abs(metrix.Ascent));
                return new TextSize { Size = size, Baseline = baseline };
            }
        }
    }
}
