/*
 * Checks the first screen after start: twelve imported questions split four per level, the Today
 * tab with 0/12 progress, the Get Pro version tab, and an ad banner, as shown to an unpaid user.
 */
using Xunit;

namespace QuizApp.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheAppStartsOnTodayWithTheImportedPackAndTheBuyTab()
        {
            using var phone = new Phone();

            Assert.Equal(12, phone.Store.GetQuestionsCount());
            Assert.Contains("==== Today ====", phone.Screen);
            Assert.Contains("Tabs: 1 [Today] | 2 Repeat | 3 Dictionary | 4 Get Pro version", phone.Screen);
            Assert.Contains("0/12", phone.Screen);
            Assert.Contains("chart Total: Level 1: first verbs 4, Level 2: everyday verbs 4, Level 3: harder verbs 4", phone.Screen);
            Assert.Contains("[ad banner]", phone.Screen);
        }
    }
}
