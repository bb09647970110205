/*
 * SQLite row for a question text with help, sort order and group; a null ContextId means the
 * question has no context.
 */
using SQLite;

namespace QuizApp.Models
{
   
    public class Question
	{
        [PrimaryKey]
        public long Id { get; set; }

        public long SortOrder { get; set; }

        public long GroupId { get; set; }

        public long? ContextId { get; set; }

        public string QuestionText { get; set; }

        public string Help { get; set; }
    }
}
