/*
 * Represents a single operator symbol in the math tree, such as a sign, relation or arrow, and
 * draws it as text. The symbol comes from ToString, which returns CustomOperation for the Custom
 * type and otherwise the fixed text from OperationToString. Measure, Draw and SaveMathML all go
 * through ToString. Measure applies per-type margins, colour and font size, measures the text and
 * keeps that raw size in _originalSize. Draw later uses _originalSize to center the text when the
 * element has been given a larger size. OperationFromString maps text back to a type and falls
 * back to Custom.
 */
using System;
using System.Collections.Generic;
using Mathematics.MathEditor.Core.Properties;
using Mathematics.MathEditor.Core.Xml;

namespace Mathematics.MathEditor.Core
{
	public class Operation : MathTreeElement
	{
		/// <summary>
		/// Text size without margins, recorded in Measure. Draw compares against it, so Draw
		/// expects Measure to have run first.
		/// </summary>
		private Size _originalSize;
		private OperationTypes _operationType = OperationTypes.None;

	    public Operation()
			: this(OperationTypes.None)
		{
		}

	    public Operation(OperationTypes operationType)
		{
			// Goes through the property setter. Because the field already starts as None,
			// OnOperationChanged runs here for any type other than None.
			OperationType = operationType;
			// Default padding of 2 on each side. ApplyDefaultStyle replaces it for Equivalence,
			// Equality and Or during Measure.
			Margin = new Thickness
                {
                    Left = 2,
                    Right = 2,
                    Top = 0,
                    Bottom = 0,
                };
		}

	    /// <summary>
	    /// Symbol text used for display and MathML only when OperationType is Custom. It is also
	    /// compared in Compare and carried over in Copy.
	    /// </summary>
	    public string CustomOperation { get; set; }

		public override EditPriorities EditPriority
		{
			get { return EditPriorities.Low; }
		}

		public override bool IsFilled
		{
			get { return true; }
		}

		public OperationTypes OperationType
		{
			get { return _operationType; }
			set
			{
				// Only a real change notifies subclasses through OnOperationChanged.
				if (_operationType != value)
				{
					_operationType = value;
					OnOperationChanged();
				}
			}
		}

		public override void Measure(CallContext callContext)
		{
			// Style is reapplied on every measure. Font sizes for Equivalence and Or are taken
			// from GetParentFontSize, not from this element's own current size.
			ApplyDefaultStyle();

			string s = ToString();
			double baseline;
			var size = GetStringSize(s, FontStyle.Normal, out baseline);
			_originalSize = size;
			// Example: text 10 wide and 16 high, with the default side margins of 2, gives a 14 by
			// 16 element whose middle line is 8.
			SetSize(callContext, new Size
                {
                    Width = size.Width + Margin.Left + Margin.Right,
                    Height = size.Height + Margin.Top + Margin.Bottom
                }
                
                );
            SetMiddleLine(callContext, Size.Height /2);
		}

		public override void Draw(CallContext callContext, Point location, IDrawingContext dc)
		{
			string s = ToString();
			// None yields an empty string, and Custom with no CustomOperation yields null. Nothing
			// is drawn for either.
			if (String.IsNullOrEmpty(s))
				return;
			var point = new Point(location.X, location.Y);
			point.Offset(XOffset, YOffset);
			// Called with the position before the margin shift, so it receives the outer corner of
			// the element box.
			OnDrawingElement(callContext, point, dc);
			point.Offset(Margin.Left, Margin.Top);
			double contentWidth = Size.Width - Margin.Left - Margin.Right;
			double contentHeight = Size.Height - Margin.Top - Margin.Bottom;
			// When the size is larger than the measured text, the text is centered horizontally.
			// Content width 20 and text width 14 shift it by 3.
			if (_originalSize.Width < contentWidth)
				point.X += (contentWidth - _originalSize.Width) / 2;
			// Vertically the text is centered and then moved by half the gap between the middle
			// line and the text center. Content height 24, text height 16 and MiddleLine 14 give 4
			// + (14 - 8) / 2 = 7.
			if (_originalSize.Height < contentHeight)
				point.Y += (contentHeight - _originalSize.Height) / 2 + (MiddleLine - _originalSize.Height / 2) / 2;
            dc.DrawText(s, point, FontFamily, FontStyle.Normal, FontSize, Foreground);
		}

	    public override IMathTreeElement Copy()
		{
			// The type and CustomOperation are copied; any style set by hand is not carried over to
			// the copy.
			return new Operation(OperationType) { CustomOperation = CustomOperation };
		}

		public override CommandResult HandleCommand(MathEditorCommands command, HandleArguments arguments)
		{
            if (!arguments.IsValid)
                return CommandResult.False;

			if (arguments.End.MathTreeElement == this)
			{
				// Backspace just after this symbol, or Delete just before it, removes it. The
				// result carries null as the replacement for this element.
				if (command == MathEditorCommands.Backspace && arguments.End.CaretLocation == CaretLocations.After)
					return new EditCommandResult(true, null, this);
				if (command == MathEditorCommands.Delete && arguments.End.CaretLocation == CaretLocations.Before)
					return new EditCommandResult(true, null, this);
			}
			return base.HandleCommand(command, arguments);
		}

		public override List<IMathTreeElement> GetElements()
		{
			return new List<IMathTreeElement> { this };
		}

		public override T Visit<T>(IMathTreeVisitor<T> visitor, MathTreeVisitorEventArgs args)
		{
			return visitor.VisitOperation(this, args);
		}

		protected override void DeepWalkDown(Action<IMathTreeElement> visitor)
		{
		}

		public override bool Compare(IMathTreeElement element)
		{
			if (base.Compare(element) == false)
				return false;

			// Both the type and the custom text must match, so two Custom operations with
			// different text are not equal.
			if (((Operation)element).OperationType != OperationType || ((Operation)element).CustomOperation != CustomOperation)
				return false;

			return true;
		}

		public override IXmlElement SaveMathML()
		{
			// Written as an mo element that holds the displayed symbol, so a Custom operation
			// writes its CustomOperation text.
			return new XmlElement("mo", ToString());
		}

		public override string ToString()
		{
			if (OperationType == OperationTypes.Custom)
				return CustomOperation;

			return OperationToString(OperationType);
		}

		protected virtual void OnOperationChanged()
		{
		}


		private void ApplyDefaultStyle()
		{
			// These are separate ifs, but the three types exclude each other, so at most one block
			// applies. Every other type keeps whatever Margin it already has.
			if (_operationType == OperationTypes.Equivalence)
			{
				Margin = new Thickness
                {
                    Left = 10,
                    Right = 10,
                    Top = 0,
                    Bottom = 0,
                };
				Foreground = Brush.Green;
				double? f = GetParentFontSize();
				// Without a parent font size, the current FontSize is left unchanged.
				if (f != null)
					FontSize = f.Value - 1;
			}
			if (_operationType == OperationTypes.Equality)
			{
				Margin = new Thickness
                {
                    Left = 4,
                    Right = 4,
                    Top = 0,
                    Bottom = 0,
                };
			}
			if (_operationType == OperationTypes.Or)
			{
				Margin = new Thickness
				{
					Left = 8,
					Right = 8,
					Top = 0,
					Bottom = 0,
				};
				Foreground = Brush.Blue;
				double? f = GetParentFontSize();
				if (f != null)
					FontSize = f.Value - 3;
			}
		}

		/// <summary>
		/// Custom and any type not listed fall through to the placeholder text at the end. ToString
		/// handles Custom before it calls this.
		/// </summary>
		public static string OperationToString(OperationTypes operation)
		{
			if (operation == OperationTypes.None)
				return "";
			if (operation == OperationTypes.Dot)
				return "·";
			if (operation == OperationTypes.TimesSign)
				return "×";
			if (operation == OperationTypes.Star)
				return "*";
			if (operation == OperationTypes.Minus)
				return "−";
			if (operation == OperationTypes.Division)
				return ":";
			if (operation == OperationTypes.Plus)
				return "+";
			if (operation == OperationTypes.Equality)
				return "=";
			if (operation == OperationTypes.Inequality)
				return "≠";
			if (operation == OperationTypes.Equivalence)
				return "⇔";
			if (operation == OperationTypes.Impication)
				return "→";
			if (operation == OperationTypes.LessThan)
				return "<";
			if (operation == OperationTypes.GreaterThan)
				return ">";
			if (operation == OperationTypes.LessThanOrEqualTo)
				return "≤";
			if (operation == OperationTypes.GreaterThanOrEqualTo)
				return "≥";
			// Or and And come from the Messages resources, unlike the fixed symbols around them.
			if (operation == OperationTypes.Or)
				return Messages.or;
			if (operation == OperationTypes.And)
				return Messages.and;
			if (operation == OperationTypes.Undefined)
				return "?";
			if (operation == OperationTypes.ElementOf)
				return "∈";

			return "<not set symbol>";
		}

		/// <summary>
		/// Several inputs map to one type: ASCII '-' gives Minus, and '/' or '÷' gives Division.
		/// These do not round-trip through OperationToString, which returns '−' and ':'. Any
		/// unmatched text, including null, gives Custom, and the caller must then store the text in
		/// CustomOperation.
		/// </summary>
		public static OperationTypes OperationFromString(string operation)
		{
			if (operation == "")
				return OperationTypes.None;
			if (operation == "·")
				return OperationTypes.Dot;
			if (operation == "×")
				return OperationTypes.TimesSign;
			if (operation == "*")
				return OperationTypes.Star;
			if (operation == "−" || operation == "-")
				return OperationTypes.Minus;
			if (operation == ":" || operation == "/" || operation == "÷")
				return OperationTypes.Division;
			if (operation == "+")
				return OperationTypes.Plus;
			if (operation == "=")
				return OperationTypes.Equality;
			if (operation == "≠")
				return OperationTypes.Inequality;
			if (operation == "⇔")
				return OperationTypes.Equivalence;
			if (operation == "→")
				return OperationTypes.Impication;
			if (operation == "<")
				return OperationTypes.LessThan;
			if (operation == ">")
				return OperationTypes.GreaterThan;
			if (operation == "≤")
				return OperationTypes.LessThanOrEqualTo;
			if (operation == "≥")
				return OperationTypes.GreaterThanOrEqualTo;
			// Or and And are matched against fixed literals here, while OperationToString reads
			// them from Messages. A round trip works only when those resources hold the same text.
			if (operation == "или")
				return OperationTypes.Or;
			if (operation == "и")
				return OperationTypes.And;
			if (operation == "?")
				return OperationTypes.Undefined;
			if (operation == "∈")
				return OperationTypes.ElementOf;
			return OperationTypes.Custom;
		}

	}
}
