/*
 * Bundles groups, contexts, questions and answers in one object; each list starts empty rather
 * than null.
 */
using System.Collections.Generic;

namespace QuizApp.Models
{

    public class QuestionsDTO
    {
        public List<QuestionGroup> Groups = new List<QuestionGroup>();
        public List<QuestionContext> Contexts = new List<QuestionContext>();
        public List<Question> Questions = new List<Question>();
        public List<QuestionAnswer> QuestionAnswers = new List<QuestionAnswer>();
    }
}
