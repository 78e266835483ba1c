/*
 * Carries the tree-builder listener and optional layout limits into building calls; with the
 * one-argument constructor, MaxWidth and GetParenthesisWidth stay null.
 */
using System;

namespace Mathematics.MathEditor.Core
{
  public class CallContext
  {
    public CallContext(IMathTreeBuilderListener mathTreeBuilderListener)
    {
      this.MathTreeBuilderListener = mathTreeBuilderListener;
    }

    public CallContext(IMathTreeBuilderListener mathTreeBuilderListener, double maxWidth, Func<double, double?> getParenthesisWidth)
      : this(mathTreeBuilderListener)
    {
      this.MaxWidth = maxWidth;
      this.GetParenthesisWidth = getParenthesisWidth;
    }

    public IMathTreeBuilderListener MathTreeBuilderListener { get; private set; }

    /// <summary>
    /// Null unless the three-argument constructor set it, so readers must handle null.
    /// </summary>
    public double? MaxWidth { get; private set; }

    public Func<double, double?> GetParenthesisWidth { get; private set; }
  }
}
