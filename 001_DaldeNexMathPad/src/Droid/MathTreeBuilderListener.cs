/*
 * Listens to a math tree's measure and draw passes to give a details icon to each Operation
 * element whose properties hold an "Explanation" key. During measuring it enlarges that element's
 * size and moves its middle line. During drawing it paints the icon and records its hit box, and
 * the list of boxes is cleared at the start of each draw pass. HandleClick finds the box under a
 * point and opens a dialog built from the element's SolutionExplanation. The dialog shows the step
 * transition, one editor per explanation sequence with its own listener, and converted document
 * content. DetailIcon pairs an element with its box, and SolutionExplanation builds the trees from
 * two solution steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Mathematics.MathEditor.Core;
using Android.Views;
using Android.Content;
using DaldeNex.ServiceContract;
using Android.Runtime;
using Android.OS;
using Android.Widget;

namespace DaldeNex.MathPad.Droid
{
    class MathTreeBuilderListener : IMathTreeBuilderListener
    {
        private readonly MathEditorLayout _mathEditor;
        private readonly LayoutInflater _layoutInflater;
        private readonly Activity _context;
        private readonly float _detailsMargin;
        /// <summary>
        /// The icon's size in the same units as element sizes. The extra space reserved around it
        /// also adds twice the margin read from resources.
        /// </summary>
        private readonly double DetailsIndicatorHeight = 26.0;
        private readonly double DetailsIndicatorWidth = 26.0;
        /// <summary>
        /// Hit boxes from the latest draw pass, in drawing coordinates, which HandleClick searches
        /// in order.
        /// </summary>
        private readonly List<DetailIcon> _icons = new List<DetailIcon>();

        public MathTreeBuilderListener(MathEditorLayout mathEditor, LayoutInflater layoutInflater, Activity context)
        {
            _detailsMargin = context.Resources.GetDimension(Resource.Dimension.MarginDetails);
            _mathEditor = mathEditor;
            _layoutInflater = layoutInflater;
            _context = context;
        }

        /// <summary>
        /// Reserves room for the icon. Width is raised to at least icon plus two margins, and
        /// height always grows by that amount. For example, with a margin of 5 the reserve is 36,
        /// so a 20 by 30 element becomes 36 by 66.
        /// </summary>
        public Size ChangingSize(IMathTreeElement mathTreeElement, Size size)
        {
            if (this.ShowDetailsIcon(mathTreeElement))
            {
                var width = this.DetailsIndicatorWidth + (this._detailsMargin * 2);
                var height = this.DetailsIndicatorWidth + (this._detailsMargin * 2);
                if (size.Width < width)
                {
                    size.Width = width;
                }
                size.Height += height;
            }
            return size;
        }

        private bool ShowDetailsIcon(IMathTreeElement mathTreeElement)
        {
            var operation = mathTreeElement as Operation;
            if (operation != null && mathTreeElement.Properties.ContainsKey("Explanation"))
            {
                return true;
            }
            return false;
        }

        public double ChangingMiddleLine(MathTreeElement mathTreeElement, double middleLine)
        {
            if (this.ShowDetailsIcon(mathTreeElement))
            {
                var width = this.DetailsIndicatorWidth + (this._detailsMargin * 2);
                // middleLine - w/2 + w simplifies to middleLine + w/2. For example, with w = 36
                // the middle line moves down by 18.
                middleLine = middleLine - width / 2 + width;
            }
            return middleLine;
        }

        /// <summary>
        /// Centres the icon horizontally over the element: left = X + (element width - reserve) /
        /// 2. The bitmap goes one margin in from left and from the top, converted to pixels. The
        /// recorded box uses the unconverted left and Y, so clicks must be given in the same units
        /// as the drawing locations. Nothing is drawn or recorded unless the context is a
        /// DroidDrawingContext.
        /// </summary>
        public void DrawingElement(MathTreeElement mathTreeElement, Point location, IDrawingContext drawingContext)
        {
            if (this.ShowDetailsIcon(mathTreeElement))
            {
                var width = this.DetailsIndicatorWidth + (this._detailsMargin * 2);
                var height = this.DetailsIndicatorWidth + (this._detailsMargin * 2);
                var droidDrawingContext = drawingContext as DroidDrawingContext;
                if (droidDrawingContext != null)
                {
                    var left = location.X + (mathTreeElement.Size.Width - width) / 2;
                    var x = Convert.ToInt32(PxDpConverter.ConvertDpToPixel(Convert.ToSingle(left + _detailsMargin)));
                    var y = Convert.ToInt32(PxDpConverter.ConvertDpToPixel(Convert.ToSingle(location.Y + _detailsMargin)));
                    droidDrawingContext.DrawBitmap(Resource.Drawable.ic_details, x, y);
                    // Boxes accumulate across all elements drawn in one pass and are discarded
                    // only when DrawStart runs again.
                    this._icons.Add(new DetailIcon()
                    {
                        MathTreeElement = mathTreeElement,
                        Rect = new Rect(new Point(left, location.Y), new Size(width, height))
                    });
                }
            }
        }

        public void DrawStart()
        {
            this.Clear();
        }

        public void Clear()
        {
            this._icons.Clear();
        }

        public void DrawEnd()
        {
        }

        public bool HandleClick(Point point)
        {
            // If boxes overlap, the first one recorded wins. A box whose element has no
            // SolutionExplanation returns false.
            var detail = this._icons.FirstOrDefault(e => e.Rect.Contains(point));
            if (detail != null)
            {
                var explanation = detail.Explanation;
                if (explanation != null)
                {
                    this.ShowExplanationPopup(explanation);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a read-only editor showing the from step, the operation and the to step in white.
        /// Each explanation tree gets its own editor in dark green with a new listener, so icons
        /// inside those trees open their own dialogs. Document XML is converted and appended as a
        /// view. Any exception is reported to Analytics and then rethrown to the caller.
        /// </summary>
        private void ShowExplanationPopup(SolutionExplanation explanation)
        {
            try
            {
                Android.App.AlertDialog.Builder dialogue =
                    new AlertDialog.Builder(this._context);
                View viewInflated =
                    this._layoutInflater.Inflate(Resource.Layout.popup_solution_details, null);

                var mathEditor = viewInflated.FindViewById<MathEditorLayout>(Resource.Id.mathEditorLayout1);
                mathEditor.MathEditorView.IsReadOnly = true;
                mathEditor.MathEditorView.MathTree = explanation.GetStepsMathTree();
                mathEditor.MathEditorView.MathTree.Foreground = Brush.White;

                var explanationLayout = viewInflated.FindViewById<LinearLayout>(Resource.Id.detailsLayout);
                var exMathTrees = explanation.GetExplanationMathTrees();
                if (exMathTrees != null)
                {
                    foreach (var exMathTree in exMathTrees)
                    {
                        var exMathEditor = MathEditorLayout.Create(this._context, exMathTree);
                        exMathEditor.MathEditorView.MathTree.Foreground = Brush.DarkGreen;
                        exMathEditor.MathEditorView.MathTreeBuilderListener = new MathTreeBuilderListener(
                            exMathEditor, this._layoutInflater, this._context);

                        explanationLayout.AddView(exMathEditor);
                        var layoutParams = (ViewGroup.MarginLayoutParams)exMathEditor.LayoutParameters;
                        // Margins are set in raw pixel values, after AddView, so that
                        // LayoutParameters is the instance the layout created.
                        layoutParams.SetMargins(20, 15, 20, 15);
                        layoutParams.Width = LinearLayout.LayoutParams.WrapContent;
                        layoutParams.Height = LinearLayout.LayoutParams.WrapContent;
                        exMathEditor.LayoutParameters = layoutParams;
                    }
                }
                var docXmlString = explanation.GetDocXml();
                if (!string.IsNullOrEmpty(docXmlString))
                {
                    var cnv = new DocXmlConverter(this._context);
                    var docView = cnv.Convert(docXmlString);
                    explanationLayout.AddView(docView);
                    var layoutParams = (ViewGroup.MarginLayoutParams)docView.LayoutParameters;
                    layoutParams.SetMargins(20, 15, 20, 15);
                    layoutParams.Width = LinearLayout.LayoutParams.WrapContent;
                    layoutParams.Height = LinearLayout.LayoutParams.WrapContent;
                }

                dialogue.SetView(viewInflated);
                dialogue.SetCancelable(true)
                    .SetPositiveButton(Resource.String.MessageBoxOkButton, (o, e) => { });

                // The dialog is skipped for a finishing activity, because showing a dialog on one
                // fails.
                if (this._context.IsFinishing) return;
                dialogue.Create().Show();
            }
            catch (Exception ex)
            {
                Analytics.OnException("Unable to show Explanation popup in MathTreeBuilderListener.", ex);
                throw;
            }

        }
    }

    class DetailIcon
    {
        public MathTreeElement MathTreeElement { get; set; }
        public Rect Rect { get; set; }
        /// <summary>
        /// Read from the element's properties each time it is accessed. It is null when there is no
        /// element, no "Explanation" key, or a value of another type.
        /// </summary>
        public SolutionExplanation Explanation
        {
            get
            {
                if (this.MathTreeElement != null)
                {
                    object obj;
                    this.MathTreeElement.Properties.TryGetValue("Explanation", out obj);
                    return obj as SolutionExplanation;
                }
                return null;
            }
        }
    }

    class SolutionExplanation
    {
        private readonly SolutionStepDto _fromStep;
        private readonly SolutionStepDto _toStep;
        private readonly OperationTypes _operationType;

        public SolutionExplanation(SolutionStepDto fromStep, SolutionStepDto toStep, OperationTypes operationType)
        {
            this._fromStep = fromStep;
            this._toStep = toStep;
            this._operationType = operationType;
        }

        /// <summary>
        /// Parses both steps' MathML and places the operation sign between them in a single row.
        /// </summary>
        public IMathTreeElement GetStepsMathTree()
        {
            var row = new Row();
            row.Elements.Add(MathTree.ParseMathMl(this._fromStep.MathMl));
            var operation = new Operation(this._operationType);
            row.Elements.Add(operation);
            row.Elements.Add(MathTree.ParseMathMl(this._toStep.MathMl));

            return row;
        }

        /// <summary>
        /// Builds one tree per explanation sequence, using the sequence's format to pick the
        /// operation type. It returns null rather than an empty list when there is no explanation
        /// or no sequences, and the caller checks for null.
        /// </summary>
        public IEnumerable<IMathTreeElement> GetExplanationMathTrees()
        {
            if (this._toStep.StepExplanation != null && this._toStep.StepExplanation.Sequences != null && this._toStep.StepExplanation.Sequences.Any())
            {
                var list = new List<IMathTreeElement>(this._toStep.StepExplanation.Sequences.Count());
                foreach (var sequence in this._toStep.StepExplanation.Sequences)
                {
                    var step = MathTree.StepsToMathTree(sequence.Steps.ToArray(), MathTree.GetOperationType(sequence.Format));
                    list.Add(step);
                }
                return list;
            }

            return null;
        }

        public string GetDocXml()
        {
            // Only the to step carries the explanation document, and null is returned when it has
            // no explanation.
            if(this._toStep.StepExplanation != null)
            {
                return this._toStep.StepExplanation.DocXml;
            }

            return null;
        }
    }
}
