/*
 * Checks a question's context screen through the text-mode phone on a fresh data set. An unseen
 * context shows an up-arrow icon and hides the 0/12 counter. Opening it with tap 1 marks it seen
 * in QuestionsStore, and back on the question the arrow is gone and the counter shows. A question
 * marked Hard that has no context shows no arrow and reports No context info.
 */
using QuizApp.Models;
using Xunit;

namespace QuizApp.Tests
{
    public class ContextTests
    {
        [Fact]
        public void AnUnseenContextIsPointedAtShownAndThenMarkedSeen()
        {
            using var phone = new Phone();

            var question = phone.Do("tap 4");
            Assert.Contains("(IconArrowUp)", question);
            Assert.DoesNotContain("0/12", question);
            var context = phone.Do("tap 1");
            Assert.Contains("==== Context ====", context);
            Assert.Contains("She has <b>gone</b> home already.", context);
            Assert.True(phone.Store.GetContextWasShown(1));

            var again = phone.Do("back");
            Assert.Contains("\n    go\n", again);
            Assert.DoesNotContain("(IconArrowUp)", again);
            Assert.Contains("0/12", again);
        }

        [Fact]
        public void AQuestionWithoutContextShowsNoArrowAndNoContextInfo()
        {
            using var phone = new Phone();
            phone.Store.SetQuestionStatus(1, QuestionStatus.Hard);

            var question = phone.Do("tap 4");
            Assert.Contains("\n    be\n", question);
            Assert.DoesNotContain("(IconArrowUp)", question);
            Assert.Contains("No context info", phone.Do("tap 1"));
        }
    }
}
