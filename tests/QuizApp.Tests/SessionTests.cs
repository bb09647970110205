/*
 * Runs learning sessions end to end through Phone commands. It covers answer feedback, which
 * ratings are offered after right and wrong tries, the stored status and show-again time, and the
 * daily goal limits for unpaid and paid users.
 */
using System;
using QuizApp.Models;
using Xunit;

namespace QuizApp.Tests
{
    public class SessionTests
    {
        [Fact]
        public void ARightAnswerRatedEasyIsStoredAndTheFinishedSessionApplauds()
        {
            using var phone = new Phone();
            // A goal of 1 makes a single answered question finish the session and return to Today.
            phone.Settings.Set("Settings_DailyQuestionsGoal", 1);

            Assert.Contains("==== Level 1: first verbs ====", phone.Do("tap 4"));
            Assert.Contains("\n    go\n", phone.Screen);
            phone.Do("tap 4");
            Assert.Contains("[animation] plays AnimOK.json", phone.Do("pick 2 gone"));
            Assert.Contains("[3] (Easy)", phone.Screen);
            var today = phone.Do("tap 3");

            Assert.Contains("[audio] plays Applause.mp3", today);
            Assert.Contains("==== Today ====", today);
            Assert.Contains("1/12", today);
            var go = phone.Stored("go");
            Assert.Equal(QuestionStatus.Easy, go.Status);
            // Easy from Unknown is stored 3 days ahead, matching the calculator's table.
            Assert.Equal(DateTime.Now.Date.AddDays(3), go.ShowAgainAt);
        }

        [Fact]
        public void AWrongTryUnlocksReshuffledAnswersAndARightOneThenOffersOnlyAgain()
        {
            using var phone = new Phone();
            phone.Do("tap 4", "tap 4");

            // "went" is a wrong pick: the error animation plays and the answer list is shown
            // again.
            var retry = phone.Do("pick 2 went");
            Assert.Contains("[animation] plays AnimError.json", retry);
            Assert.Contains("[2] list\n", retry);
            var rated = phone.Do("pick 2 gone");
            // After a wrong try, a right answer offers only Again, never Easy.
            Assert.Contains("[3] (Again)", rated);
            Assert.DoesNotContain("(Easy)", rated);
            var next = phone.Do("tap 3");

            Assert.Contains("\n    be\n", next);
            var go = phone.Stored("go");
            Assert.Equal(QuestionStatus.Again, go.Status);
            // Again is stored seconds ahead; the window is wider than the calculator's 60–299 to
            // absorb command timing.
            Assert.InRange(go.ShowAgainAt, DateTime.Now.AddSeconds(40), DateTime.Now.AddSeconds(300));
        }

        [Fact]
        public void AnUnpaidUserWhoReachedTheGoalIsToldOnlyProCanRaiseIt()
        {
            using var phone = new Phone();
            phone.Settings.Set("Settings_DailyQuestionsGoal", 1);
            // One question already rated today meets the goal of 1, so starting a session hits the
            // limit at once.
            phone.Store.SetQuestionStatus(1, QuestionStatus.Hard);

            Assert.Contains("Only Pro version can increase limit", phone.Do("tap 4"));
            // For an unpaid user, yes only acknowledges and returns to Today.
            Assert.Contains("==== Today ====", phone.Do("yes"));
        }

        [Fact]
        public void APaidUserWhoReachedTheGoalMayRaiseIt()
        {
            using var phone = new Phone(Phone.Paid);
            phone.Settings.Set("Settings_DailyQuestionsGoal", 1);
            phone.Store.SetQuestionStatus(1, QuestionStatus.Hard);

            Assert.Contains("Do you want to increase the limit?", phone.Do("tap 4"));
            // For a paid user, yes continues with the next question and the goal shown becomes 2.
            Assert.Contains("\n    be\n", phone.Do("yes"));
            Assert.Contains("1/2", phone.Screen);
        }

        [Fact]
        public void TheGoalAboveTheDueCountIsCappedByWhatWasDueWhenTheLimitWasSet()
        {
            using var phone = new Phone();
            // Six of the twelve questions are rated Easy and so are not due today.
            for (var id = 1; id <= 6; id++)
                phone.Store.SetQuestionStatus(id, QuestionStatus.Easy);

            phone.Do("tap 4");
            Assert.Contains("6/12", phone.Do("tap 4"));
        }

        [Fact]
        public void WithNothingDueTheUserIsToldThereIsNothingToAnswer()
        {
            using var phone = new Phone();
            for (var id = 1; id <= 12; id++)
                phone.Store.SetQuestionStatus(id, QuestionStatus.Easy);

            // All twelve rated Easy leaves none due, so the session does not start.
            Assert.Contains("There are no more questions to answer", phone.Do("tap 4"));
        }
    }
}
