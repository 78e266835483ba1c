/*
 * Lays out, draws, edits and exports a base with a raised index. The Base and Index setters keep
 * the children's Parent links in step. Measure positions both children through their offsets, and
 * Draw then gives each child the same origin. Text input and editing commands go first to Base,
 * then to Index, through HandleCommandInSubtree. That method also swaps in replacement children
 * and collapses the power when one child disappears. HandleCommand deals directly with caret moves
 * across the borders between the power, its base and its index.
 */
using System;
using System.Collections.Generic;
using Mathematics.MathEditor.Core.Xml;

namespace Mathematics.MathEditor.Core
{
	/// <summary>
	/// Represents an element that contains base and index elements and displayed in such a way:
	///  n
	/// x
	/// </summary>
	public class Power : MathTreeElement
	{
	    private IMathTreeElement @base;
	    private IMathTreeElement index;

		/// <summary>
		/// Initializes a new instance of the <see cref="Power"/> class.
		/// </summary>
		public Power()
			: this(null, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Power"/> class.
		/// </summary>
		/// <param name="base">The base.</param>
		/// <param name="index">The index.</param>
		public Power(IMathTreeElement @base, IMathTreeElement index)
		{
			Base = @base;
			Index = index;
		}

		public override EditPriorities EditPriority
		{
			get { return EditPriorities.Normal; }
		}

		public IMathTreeElement Base
		{
			get { return @base; }
			set
			{
				
				if (@base != value)
				{
					// The old child is detached only if it still points at this power, so a child
					// already moved under another parent keeps its new link.
					if ((@base != null) && (@base.Parent == this))
						@base.Parent = null;

					@base = value;
					if (value != null)
						value.Parent = this;

					RaiseChanged();
				}

			}
		}

		public IMathTreeElement Index
		{
			get { return index; }
			set
			{
				
				if (index != value)
				{
					if ((index != null) && (index.Parent == this))
						index.Parent = null;

					index = value;
					if (value != null)
						value.Parent = this;

					RaiseChanged();
				}
			}
		}

		public override bool IsFilled
		{
			get
			{
				// A power counts as filled only when both base and index are filled, and both must
				// be set for this check.
				if (!Base.IsFilled)
					return false;

				if (!Index.IsFilled)
					return false;
				
				return true;
			}
		}

		public override void Measure(CallContext callContext)
		{
			// Children are measured first because their sizes drive the layout below.
			Base.Measure(callContext);
			Index.Measure(callContext);

			// Calculate a height, which should be discounted from the base.
            double cutHeight = Math.Min(
                Index.Size.Height / 3,
                @base.Size.Height / 5);

			// Y-offset of the index relative to the top line of the base.
			double yIndexRelativeBase = Index.Size.Height - cutHeight;

			// Example: base height 30 and index height 15 give cutHeight min(5, 6) = 5. The base
			// drops by 10, the index overlaps its top 5 units, and the total height is 10 + 30 =
			// 40.
			Base.YOffset = yIndexRelativeBase;
			Index.YOffset = 0;
			Index.XOffset = @base.Size.Width;
			Base.XOffset = 0;

			Size = new Size
            {
                Width = Base.Size.Width + Index.Size.Width,
                Height = yIndexRelativeBase + @base.Size.Height
            };

			// The middle line follows the base, not the index, so a power lines up with its
			// neighbours by its base.
			MiddleLine = Base.MiddleLine + Base.YOffset;
		}

        public override void Draw(CallContext callContext, Point location, IDrawingContext dc)
		{
			var point = new Point(location.X, location.Y);
			point.Offset(XOffset, YOffset);

		    // Both children get the same origin, and the offsets set in Measure place them.
		    // Measure must therefore have run before Draw.
		    Base.Draw(callContext, point, dc);
            Index.Draw(callContext, point, dc);
		}

		public override IMathTreeElement Copy()
		{
			// Children are copied deeply, and the setters reparent the copies to the new power.
			var copy = new Power();
			if (Base != null)
				copy.Base = Base.Copy();
			if (Index != null)
				copy.Index = Index.Copy();
			return copy;
		}

		public override CommandResult HandleTextInput(string text, HandleArguments arguments)
		{
			CommandResult commandResult;
			// Text is offered to the children first. Because None is passed as the command, a
			// deletion inside the base leaves the caret after the remaining index.
			if (HandleCommandInSubtree(e => e.HandleTextInput(text, arguments), MathEditorCommands.None, arguments, out commandResult))
				return commandResult;

			return base.HandleTextInput(text, arguments);
		}

		public override CommandResult HandleCommand(MathEditorCommands command, HandleArguments arguments)
		{
            if (!arguments.IsValid)
                return CommandResult.False;

            if (arguments.End.MathTreeElement == this)
			{
				// Left from just after the power enters at the end of the index. Right from just
				// before it enters at the start of the base.
				if (command == MathEditorCommands.NavigateLeft)
				{
					if (arguments.End.CaretLocation == CaretLocations.After)
					{
						arguments.SetSelection(Index, CaretLocations.After);	
						return new CommandResult(true);
                    }
				}
				else if (command == MathEditorCommands.NavigateRight)
				{
				    if (arguments.End.CaretLocation == CaretLocations.Before)
				    {
				        arguments.SetSelection(Base, CaretLocations.Before);
				        return new CommandResult(true);
				    }
				}
			}
			// Leaving the index: left from its start goes to the end of the base, and right from
			// its end goes to just after the power.
			if (arguments.End.MathTreeElement == Index)
			{
				if (command == MathEditorCommands.NavigateLeft)
				{
					if (arguments.End.CaretLocation == CaretLocations.Before)
					{
						arguments.SetSelection(@base, CaretLocations.After);
						return new CommandResult(true);
					}
				}
				else if (command == MathEditorCommands.NavigateRight)
				{
					if (arguments.End.CaretLocation == CaretLocations.After)
					{
						arguments.SetSelection(this, CaretLocations.After);
						return new CommandResult(true);
					}
				}
			}
			// From the end of the base, right moves into the start of the index.
			if (arguments.End.MathTreeElement == @base)
			{
				if (command == MathEditorCommands.NavigateRight)
				{
					if (arguments.End.CaretLocation == CaretLocations.After)
					{
						arguments.SetSelection(Index, CaretLocations.Before);
						return new CommandResult(true);
					}
				}
				else if (command == MathEditorCommands.NavigateLeft)
				{
					if (arguments.End.CaretLocation == CaretLocations.Before)
					{
						arguments.SetSelection(this, CaretLocations.Before);
					}
				}
			} 
			CommandResult commandResult;
			// Commands not resolved above go to the children. The default handling runs only if
			// neither child handles the command.
			if (HandleCommandInSubtree(e => e.HandleCommand(command, arguments), command, arguments, out commandResult))
				return commandResult;

			return base.HandleCommand(command, arguments);
		}

		/// <summary>
		/// Returns true when Base or Index handled the call, and puts the result to pass up in
		/// commandResult. An EditCommandResult whose original element is the child, but whose
		/// element differs, replaces that child. If Base becomes null, the caret moves to Index:
		/// before it for Delete, after it otherwise. Index is then reported as the power's
		/// replacement. If Index becomes null, the caret moves after Base, which then replaces the
		/// power.
		/// </summary>
		private bool HandleCommandInSubtree(Func<IMathTreeElement, CommandResult> func, MathEditorCommands command, HandleArguments arguments, out CommandResult commandResult)
		{
			commandResult = null;
			CommandResult result1 = func(Base);
			if (result1.Handled)
			{
				var editCommandResult1 = result1 as EditCommandResult;
			    if (editCommandResult1 != null && editCommandResult1.OriginalElement == Base
			        && editCommandResult1.Element != Base)
			        Base = editCommandResult1.Element;
			    if (@base == null)
				{
					arguments.SetSelection(Index, command == MathEditorCommands.Delete
                                                      ? CaretLocations.Before
                                                      : CaretLocations.After);
					commandResult = new EditCommandResult(true, Index, this);
				}
				else
					commandResult = result1;
				return true;
			}

			CommandResult result2 = func(index);
			if (result2.Handled)
			{
				var editCommandResult2 = result2 as EditCommandResult;
			    if (editCommandResult2 != null && editCommandResult2.OriginalElement == Index
			        && editCommandResult2.Element != Index)
			        Index = editCommandResult2.Element;
			    if (Index == null)
				{
					arguments.SetSelection(@base, CaretLocations.After);
					commandResult = new EditCommandResult(true, @base, this);
				}
				else
					commandResult = result2;
				return true;
			}
			return false;
		}

		public override List<IMathTreeElement> GetElements()
		{
            List<IMathTreeElement> elements = new List<IMathTreeElement> { this };
			// Flattens the subtree in pre-order: the power itself, then all base elements, then
			// all index elements.
			elements.AddRange(@base.GetElements());
			elements.AddRange(index.GetElements());
			return elements;
		}

		public override T Visit<T>(IMathTreeVisitor<T> visitor, MathTreeVisitorEventArgs args)
		{
			return visitor.VisitPower(this, args);
		}

		protected override void DeepWalkDown(Action<IMathTreeElement> visitor)
		{
			Base.DeepWalk(visitor);
			Index.DeepWalk(visitor);
		}

		public override CommandResult HandleMouseDown(Point point, HandleArguments arguments)
		{
			// A mouse press is offered to the base, then to the index, and only then to the
			// default handling.
			var result = @base.HandleMouseDown(point, arguments);
			if (result.Handled)
				return result;
			result = index.HandleMouseDown(point, arguments);
			if (result.Handled)
				return result;
			return base.HandleMouseDown(point, arguments);
		}
	
		/// <summary>
		/// <msup>
		/// <mi>x</mi>
		/// <mi>n</mi>
		/// </msup>
		/// </summary>
		/// <returns></returns>
		public override IXmlElement SaveMathML()
		{
			var e = new XmlElement("msup");
			var e1 = @base.SaveMathML();
			e.Add(e1);
			var e2 = Index.SaveMathML();
			e.Add(e2);
			return e;
		}
	}
}
