namespace Mathematics.MathEditor.Core
{
    using Mathematics.MathEditor.Core.Properties;

    /// <summary>
    /// Log validator. This is custom validator for logs.
    /// It makes sure that in the main expression there is a log argument
    /// which means the following are invalid:
    /// log
    /// 2 + log
    /// </summary>
    public class LogValidator : IMathTreeElementValidator
    {
        public void Validate(IMathTreeElement element, MathTreeElementValidation validation)
        {
            Subscript subscript;
            if ((subscript = element as Subscript) != null)
            {
                Leaf leaf;
                // A logarithm is a subscript whose base is a leaf with the exact value "log",
                // compared case-sensitively.
                if ((leaf = subscript.Base as Leaf) != null && string.Equals(leaf.Value, "log"))
                {
                    // we found subscript that represents Logarithm char.
                    if (subscript.Parent == null)
                    {
                        validation.MarkInvalid(Messages.Log_argument_must_be_specified);
                    }
                    else
                    {
                        Row row;
                        // The argument is missing when the log is the last child of its row, or
                        // when it stands alone as the root.
                        if ((row = subscript.Parent as Row) != null && row.Elements.IndexOf(subscript) == row.Elements.Count - 1)
                        {
                            validation.MarkInvalid(Messages.Log_argument_must_be_specified);
                        }
                    }
                }
            }
        }
    }
}
