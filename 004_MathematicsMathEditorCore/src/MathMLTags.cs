/*
 * Text constants for reading and writing MathML: element and attribute names such as mi, mo, mfrac
 * and mfenced's open/close, plus the operator and number characters recognised inside them.
 * Constants ending in 1 give an alternative spelling or symbol with the same meaning, such as ':'
 * beside '÷' or '×' beside '*'.
 */
namespace Mathematics.MathEditor.Core
{
  public static class MathMLTags
  {
    public const string MathTag = "math";
    public const string MI = "mi";
    public const string MN = "mn";
    public const string MRow = "mrow";
    public const string MFrac = "mfrac";
    public const string MFenced = "mfenced";
    public const string MFenced_Open = "open";
    public const string MFenced_Close = "close";
    public const string MTable = "mtable";
    public const string MTr = "mtr";
    public const string MTd = "mtd";
    public const string MO = "mo";
    public const string DecimalPoint = ".";
    public const string DecimalPoint1 = ",";
    public const string MSup = "msup";
    public const string MSub = "msub";
    public const string MSqrt = "msqrt";
    public const string MRoot = "mroot";
    public const string PlusSign = "+";
    public const string MinusSign = "-";
    public const string EqualitySign = "=";
    /// <summary>
    /// The Cyrillic words here and below pair with the English SystemAndSign1 and SystemOrSign1.
    /// </summary>
    public const string SystemAndSign = "и";
    public const string SystemAndSign1 = "and";
    public const string SystemOrSign = "или";
    public const string SystemOrSign1 = "or";
    public const string ElementOfSign = "∈";
    public const string EquivalenceSign = "↔";
    public const string EquivalenceSign1 = "⇔";
    public const string ForwardSlash = "/";
    public const string DivisionSign = "÷";
    public const string DivisionSign1 = ":";
    public const string MultiplicationSign = "*";
    public const string MultiplicationSign1 = "×";
    public const string GreaterThanSign = ">";
    public const string GreaterThanOrEqualToSign = "≥";
    public const string LessThanSign = "<";
    public const string LessThanOrEqualToSign = "≤";
    public const string LeftStaple = "(";
    public const string RightStaple = ")";
    public const string Whitespace = " ";

    /// <summary>
    /// Unlike the rest, MStyle is a writable static field typed object, so it cannot be used as a
    /// case label or in a constant expression.
    /// </summary>
    public static object MStyle = "mstyle";
  }
}
