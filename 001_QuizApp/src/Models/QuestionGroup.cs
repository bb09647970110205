/*
 * SQLite row holding the text of one question group.
 */
using SQLite;

namespace QuizApp.Models
{
   
    public class QuestionGroup
	{
        [PrimaryKey]
        public long Id { get; set; }

        public string GroupText { get; set; }
    }
}
