/*
 * One survey answer: the question id and the chosen answer id.
 */
namespace DaldeNex.ServiceContract
{
    public class SurveyItemDto
    {
        public string QuestionId { get; set; }

        public string AnswerId { get; set; }
    }
}
