/*
 * SQLite answer option for a question; QuestionId is indexed, and RightOne marks a correct answer.
 */
using SQLite;

namespace QuizApp.Models
{
    public class QuestionAnswer
	{
        [PrimaryKey]
        public long Id { get; set; }
        
        [Indexed]
        public long QuestionId { get; set; }

        public string Text { get; set; }

        public bool RightOne { get; set; }
    }
}
