/*
 * A rating and a star count kept for one problem type string.
 */
namespace DaldeNex.ServiceContract
{
    public class RatingDto
    {
        public string ProblemType { get; set; }
        public int Rating { get; set; }
        public int Stars { get; set; }
    }
}
