/*
 * Drives the Settings screen through Phone commands and checks both the screen text and the values
 * written under the settings keys. It covers the daily goal (capped at 20 for unpaid users), the
 * starting level (paid only), the theme, and the statistics reset, which needs a yes.
 */
using QuizApp.Models;
using Xunit;

namespace QuizApp.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void TheDailyGoalIsStoredAndTheNextSessionFollowsIt()
        {
            using var phone = new Phone();

            Assert.Contains("==== Settings ====", phone.Do("tap 1"));
            // Option 1 of picker 1 stores a goal of 10.
            Assert.Contains("[1] choose 10:", phone.Do("pick 1 1"));
            Assert.Equal(10, phone.Settings.Get("Settings_DailyQuestionsGoal", 0));
            phone.Do("back");
            phone.Store.SetQuestionStatus(1, QuestionStatus.Hard);
            // The next session already shows the new goal of 10.
            Assert.Contains("\n1/10\n", phone.Do("tap 4"));
        }

        [Fact]
        public void AnUnpaidUserIsCappedAtTwentyAndRefusedAnotherLevel()
        {
            using var phone = new Phone();
            phone.Do("tap 1");

            // A goal of 50 is refused for an unpaid user; after yes the picker shows 20 and that
            // value is stored.
            Assert.Contains("Please, buy a Pro version", phone.Do("pick 1 50"));
            Assert.Contains("[1] choose 20:", phone.Do("yes"));
            Assert.Equal(20, phone.Settings.Get("Settings_DailyQuestionsGoal", 0));
            Assert.Contains("Please, buy a Pro version", phone.Do("pick 2 1"));
            Assert.Contains("[2] choose Level 1: first verbs:", phone.Do("yes"));
            // The -1L default would expose a missing key; the stored level stays 0, the first one.
            Assert.Equal(0, phone.Settings.Get("Settings_TestFromNiveau", -1L));
        }

        [Fact]
        public void APaidLevelChangeAsksOnlyThatLevelAndAbove()
        {
            using var phone = new Phone(Phone.Paid);
            phone.Do("tap 1");

            // The paid choice stores level index 1 and the picker shows Level 2.
            Assert.Contains("[2] choose Level 2: everyday verbs:", phone.Do("pick 2 1"));
            Assert.Equal(1, phone.Settings.Get("Settings_TestFromNiveau", -1L));
            // Today now counts 8 questions, the four of level 1 having dropped out, and the first
            // question shown is "write".
            Assert.Contains("0/8", phone.Do("back"));
            Assert.Contains("\n    write\n", phone.Do("tap 3"));
        }

        [Fact]
        public void TheThemeSwitchesTheResourcesAtOnce()
        {
            using var phone = new Phone();
            phone.Do("tap 1");

            Assert.Contains("Background #161414", phone.Do("pick 3 Dark"));
            // Dark is stored as theme 2, and the background colour changes without a restart.
            Assert.Equal(2, phone.Settings.Get("Settings_Theme", 0));
            Assert.Contains("Background #ECECEC", phone.Do("pick 3 Light"));
        }

        [Fact]
        public void StatisticsAreResetOnlyAfterYes()
        {
            using var phone = new Phone();
            phone.Store.SetQuestionStatus(1, QuestionStatus.Easy);
            phone.Store.SetContextWasShown(1);
            phone.Do("tap 1");

            Assert.Contains("Your progress will be lost. Are you sure?", phone.Do("toggle 4"));
            // "no" leaves the switch off and the stored status unchanged.
            Assert.Contains("[4] switch off", phone.Do("no"));
            Assert.Equal(QuestionStatus.Easy, phone.Stored("go").Status);

            phone.Do("toggle 4", "yes");
            // After yes, status, the context-shown flag and the answer count are all cleared, and
            // Today reads 0/12 again.
            Assert.Equal(QuestionStatus.Unknown, phone.Stored("go").Status);
            Assert.False(phone.Store.GetContextWasShown(1));
            Assert.Equal(0, phone.Store.GetAnswersCount());
            Assert.Contains("0/12", phone.Do("back"));
        }
    }
}
