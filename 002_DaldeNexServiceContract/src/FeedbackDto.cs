/*
 * Feedback with sender details, a message, a request id and a Stars count held in one byte, so 0
 * to 255.
 */
using System;

namespace DaldeNex.ServiceContract
{
    public class FeedbackDto
    {
        public String SenderName { get; set; }
        public String SenderEmail { get; set; }
        public String Message { get; set; }
        public String RequestId { get; set; }
        public Byte Stars { get; set; }
    }
}
