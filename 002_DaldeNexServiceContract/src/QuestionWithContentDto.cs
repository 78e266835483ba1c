/*
 * Adds the question body text to every field of QuestionDto.
 */
namespace DaldeNex.ServiceContract
{
    public class QuestionWithContentDto : QuestionDto
    {
        public string Content { get; set; }
    }
}
