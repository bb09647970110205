/*
 * One dictionary entry: question, answer, help text and context as plain strings.
 */
namespace QuizApp.Models
{
   
	public class DictionaryItem
	{
		public string QuestionText { get; set; }

        public string Answer { get; set; }

        public string Help { get; set; }

        public string Context { get; set; }
	}
}
