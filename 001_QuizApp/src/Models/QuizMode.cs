/*
 * Names the two quiz modes: normal quiz and repeating hard questions.
 */
namespace QuizApp.Models
{
    public enum QuizMode
    {
        Quiz,
        RepeatHardQuestions
    }
}
