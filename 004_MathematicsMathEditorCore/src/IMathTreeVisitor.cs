/*
 * Visits the math tree with one method per concrete element type; each method receives the element
 * as its exact type and returns a T.
 */
namespace Mathematics.MathEditor.Core
{
    /// <summary>
    /// Adding an element type means adding a method here, which every implementing class must then
    /// supply.
    /// </summary>
    public interface IMathTreeVisitor<T>
    {
        T VisitLeaf(Leaf element, MathTreeVisitorEventArgs args);

        T VisitRow(Row element, MathTreeVisitorEventArgs args);

        T VisitFraction(Fraction element, MathTreeVisitorEventArgs args);

        T VisitOperation(Operation element, MathTreeVisitorEventArgs args);

        T VisitSystemAnd(SystemAnd element, MathTreeVisitorEventArgs args);

        T VisitFenced(Fenced element, MathTreeVisitorEventArgs args);

        /// <summary>
        /// Parentheses have methods of their own apart from Fenced, so a visitor meets lone
        /// brackets as separate elements.
        /// </summary>
        T VisitRightParenthesis(RightParenthesis element, MathTreeVisitorEventArgs args);

        T VisitLeftParenthesis(LeftParenthesis element, MathTreeVisitorEventArgs args);

        T VisitPower(Power element, MathTreeVisitorEventArgs args);

        T VisitSubscript(Subscript element, MathTreeVisitorEventArgs args);

        T VisitLine(Line element, MathTreeVisitorEventArgs args);

        T VisitBrace(Brace element, MathTreeVisitorEventArgs args);

        T VisitMathRoot(MathRoot element, MathTreeVisitorEventArgs args);

        T VisitSquareMathRoot(SquareMathRoot element, MathTreeVisitorEventArgs args);

        T VisitRadicalSymbol(RadicalSymbol element, MathTreeVisitorEventArgs args);

        T VisitLabel(Label element, MathTreeVisitorEventArgs args);
    }
}
