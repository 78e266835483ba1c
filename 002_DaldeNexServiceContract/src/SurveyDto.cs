/*
 * A survey response as a list of question and answer id pairs.
 */
using System.Collections.Generic;

namespace DaldeNex.ServiceContract
{
    public class SurveyDto
    {
        public IEnumerable<SurveyItemDto> Items { get; set; }
    }
}
