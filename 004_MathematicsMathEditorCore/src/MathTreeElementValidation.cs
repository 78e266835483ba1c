namespace Mathematics.MathEditor.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Math tree element validation result.
    /// Allows to add validation error messages using <see cref="MarkInvalid" /> call.
    /// </summary>
    public class MathTreeElementValidation
    {
        /// <summary>
        /// A HashSet drops duplicate messages when several elements fail in the same way.
        /// </summary>
        private readonly HashSet<string> _messages = new HashSet<string>();

        public MathTreeElementValidation()
        {
            IsValid = true;
        }

        /// <summary>
        /// Gets or sets a flag indicating if validation passed.
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Marks this result as Invalid.
        /// </summary>
        /// <param name="message"></param>
        public void MarkInvalid(string message)
        {
            IsValid = false;
            // Null or empty messages still mark the result invalid, but they add no text.
            if (!string.IsNullOrEmpty(message))
            {
                _messages.Add(message);
            }
        }

        /// <summary>
        /// Gets validation message.
        /// If there are more than 1 messages then
        /// bullets will be added
        /// </summary>
        /// <returns></returns>
        public string GetMessage()
        {
            if (_messages.Any())
            {
                if (_messages.Count > 1)
                {
                    // add bullets if there are more than 1 messages
                    return "• " + string.Join(Environment.NewLine + "• ", _messages);
                }

                return string.Join(Environment.NewLine, _messages);
            }

            // GetMessage returns null when there are no messages, even if the result is invalid.
            return null;
        }
    }
}
