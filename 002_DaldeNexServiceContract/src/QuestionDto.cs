/*
 * Summary of a question: id, title, int status, creation time and optional publish time, comment
 * and view counts, and tags; QuestionWithContentDto extends it with the body.
 */
using System;
using System.Collections.Generic;

namespace DaldeNex.ServiceContract
{
    public class QuestionDto
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public int Status { get; set; }

        public DateTime CreatedDateTime { get; set; }

        public DateTime? PublishedDateTime { get; set; }

        public int CommentsCount { get; set; }

        public int ViewsCount { get; set; }

        public IEnumerable<string> Tags { get; set; }
    }
}
