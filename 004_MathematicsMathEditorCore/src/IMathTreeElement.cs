/*
 * Defines what every node of the math tree offers: layout state (Size, offsets, MiddleLine,
 * margins, fonts) alongside Measure and Draw, editing through handlers that return a
 * CommandResult, MathML output, copying and comparison, and traversal through GetElements,
 * DeepWalk and the visitor.
 */
using System;
using System.Collections.Generic;

namespace Mathematics.MathEditor.Core
{
    public interface IMathTreeElement
    {
        #region Interface implementation

        #region IMathTreeElement

        event EventHandler Changed;

        IMathTreeElement Parent { get; set; }

        bool IsFilled { get; }

        bool IsReadOnly { get; set; }

        Size Size { get; set; }

        double XOffset { get; set; }

        double YOffset { get; set; }

        double MiddleLine { get; set; }

        Brush Foreground { get; set; }

        Brush Background { get; set; }

        double FontSize { get; set; }

        FontFamily FontFamily { get; set; }

        Thickness Margin { get; set; }

        EditPriorities EditPriority { get; }

        Dictionary<string, object> Properties { get; }

        void Measure(CallContext callContext);

        void Draw(CallContext callContext, Point location, IDrawingContext dc);

        bool Contains(Point point);

        IMathTreeElement Copy();

        IMathTreeElement Delete(IMathTreeElement element);

        CommandResult HandleCommand(MathEditorCommands command, HandleArguments arguments);

        CommandResult HandleTextInput(string text, HandleArguments arguments);

        CommandResult Paste(IMathTreeElement mathTreeElement, HandleArguments arguments);

        CommandResult HandleMouseDown(Point point, HandleArguments arguments);

        /// <summary>
        /// One of two MathML outputs: this one builds an IXmlElement tree, while SaveMathMl returns
        /// text and can leave out the math tag.
        /// </summary>
        IXmlElement SaveMathML();

        string SaveMathMl(bool useMathTag);

        void RaiseChanged();

        List<IMathTreeElement> GetElements();

        Point GetAbsolutePosition();

        /// <summary>
        /// Entry point for IMathTreeVisitor&lt;T&gt;, which has one method per concrete element
        /// type and returns T.
        /// </summary>
        T Visit<T>(IMathTreeVisitor<T> visitor, MathTreeVisitorEventArgs args);

        void DeepWalk(Action<IMathTreeElement> visitor);

        /// <summary>
        /// Every validator records its failures on the one validation object passed in, as the
        /// parenthesis validators do with MarkInvalid.
        /// </summary>
        void Validate(List<IMathTreeElementValidator> validators, MathTreeElementValidation validation);

        bool Compare(IMathTreeElement element);
        #endregion
        #endregion
    }
}
