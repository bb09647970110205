/*
 * SQLite row holding context text and a Visited flag.
 */
using SQLite;

namespace QuizApp.Models
{
   
    public class QuestionContext
	{
        [PrimaryKey]
        public long Id { get; set; }

        public string Text { get; set; }

		public bool Visited { get; set; }
    }
}
