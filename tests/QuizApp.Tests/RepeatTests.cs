/*
 * Checks the Repeat tab by sending text commands to a Phone and reading back its screen text. With
 * two questions stored as Hard, the tab shows them in turn, offers Next instead of a rating, and
 * leaves both statuses Hard. With no hard questions, the session is refused.
 */
using QuizApp.Models;
using Xunit;

namespace QuizApp.Tests
{
    public class RepeatTests
    {
        [Fact]
        public void HardQuestionsAreRepeatedInRepeatModeAndNextMovesThemBack()
        {
            using var phone = new Phone();
            phone.Store.SetQuestionStatus(1, QuestionStatus.Hard);
            phone.Store.SetQuestionStatus(2, QuestionStatus.Hard);

            var overview = phone.Do("tab 2");
            // Questions 1 and 2 are both in level 1, so the Hard chart counts 2 there and 0
            // elsewhere.
            Assert.Contains("chart Hard: Level 1: first verbs 2, Level 2: everyday verbs 0, Level 3: harder verbs 0", overview);
            var first = phone.Do("tap 4");
            Assert.Contains("\n    go\n", first);
            Assert.Contains("Try to recall the right answer\n", first);
            phone.Do("tap 4");
            // A right answer in repeat mode offers Next, not Easy or Again.
            Assert.Contains("[3] (Next)", phone.Do("pick 2 gone"));

            var second = phone.Do("tap 3");
            Assert.Contains("\n    be\n", second);
            Assert.Contains("Try to recall the right answer\n", second);
            phone.Do("tap 4");
            Assert.Contains("[3] (Next)", phone.Do("pick 2 been"));
            // Next after the second hard question brings the first one back, so the session cycles
            // instead of ending.
            Assert.Contains("\n    go\n", phone.Do("tap 3"));
            Assert.Equal(QuestionStatus.Hard, phone.Stored("go").Status);
            Assert.Equal(QuestionStatus.Hard, phone.Stored("be").Status);
        }

        [Fact]
        public void WithoutHardQuestionsTheRepeatSessionIsRefused()
        {
            using var phone = new Phone();
            phone.Do("tab 2");

            Assert.Contains("There are no hard questions to repeat", phone.Do("tap 4"));
        }
    }
}
