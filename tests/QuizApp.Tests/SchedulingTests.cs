/*
 * Pins the spacing rules of QuestionNextOccurenceCalculator and the order in which the learning
 * and hard-question generators pick questions. It uses plain QuestionMetadata objects and no
 * database. Rescheduling is done by mutating those objects between calls, which the generators see
 * on their next pick.
 */
using System;
using QuizApp.Models;
using QuizApp.Services;
using Xunit;

namespace QuizApp.Tests
{
    public class SchedulingTests
    {
        /// <summary>
        /// Midnight of the current local day, so expected dates are whole days.
        /// </summary>
        static readonly DateTime Today = DateTime.Now.Date;

        /// <summary>
        /// Each row gives a day count from Today, with the previous occurrence one day earlier. For
        /// example, Unknown rated Easy lands 3 days ahead, while any rating of Hard lands 1 day
        /// ahead.
        /// </summary>
        [Theory]
        [InlineData(QuestionStatus.Unknown, QuestionStatus.Easy, 3)]
        [InlineData(QuestionStatus.Unknown, QuestionStatus.Hard, 1)]
        [InlineData(QuestionStatus.Hard, QuestionStatus.Easy, 2)]
        [InlineData(QuestionStatus.Hard, QuestionStatus.Hard, 1)]
        [InlineData(QuestionStatus.Easy, QuestionStatus.Hard, 1)]
        [InlineData(QuestionStatus.Again, QuestionStatus.Easy, 2)]
        [InlineData(QuestionStatus.Again, QuestionStatus.Hard, 1)]
        [InlineData(QuestionStatus.NeverMore, QuestionStatus.Easy, 3)]
        [InlineData(QuestionStatus.Eternal, QuestionStatus.Hard, 1)]
        public void RatingPutsTheQuestionDaysAhead(QuestionStatus oldStatus, QuestionStatus newStatus, int days)
        {
            var next = new QuestionNextOccurenceCalculator(Today.AddDays(-1), Today, oldStatus).Calculate(newStatus);

            Assert.Equal(Today.AddDays(days), next.NextOccurance);
            // Duration reports the same span, so 3 days gives TotalDays 3.
            Assert.Equal(days, next.Duration.TotalDays);
        }

        /// <summary>
        /// Unknown and Eternal give DateTime.MinValue and NeverMore gives DateTime.MaxValue, as the
        /// two strings parse to those extremes.
        /// </summary>
        [Theory]
        [InlineData(QuestionStatus.Unknown, "0001-01-01")]
        [InlineData(QuestionStatus.NeverMore, "9999-12-31T23:59:59.9999999")]
        [InlineData(QuestionStatus.Eternal, "0001-01-01")]
        public void ResetRetireAndEternalHaveFixedDates(QuestionStatus newStatus, string expected)
        {
            // Every old status is tried, showing that these three ratings ignore history.
            foreach (var oldStatus in new[] { QuestionStatus.Unknown, QuestionStatus.Easy, QuestionStatus.Hard, QuestionStatus.Again })
            {
                var next = new QuestionNextOccurenceCalculator(Today, Today.AddDays(1), oldStatus).Calculate(newStatus);
                Assert.Equal(DateTime.Parse(expected), next.NextOccurance);
            }
        }

        [Fact]
        public void EasyAfterEasyGrowsTheLastIntervalByADay()
        {
            // The previous interval was 3 days (Today-3 to Today); rating Easy again yields 4
            // days.
            var next = new QuestionNextOccurenceCalculator(Today.AddDays(-3), Today, QuestionStatus.Easy).Calculate(QuestionStatus.Easy);

            Assert.Equal(Today.AddDays(4), next.NextOccurance);
        }

        /// <summary>
        /// Again schedules a random delay in seconds, and the upper bound shrinks with the old
        /// status: up to 299 for Unknown or Easy, 179 for Hard, 119 for Again.
        /// </summary>
        [Theory]
        [InlineData(QuestionStatus.Unknown, 60, 299)]
        [InlineData(QuestionStatus.Easy, 120, 299)]
        [InlineData(QuestionStatus.Hard, 60, 179)]
        [InlineData(QuestionStatus.Again, 60, 119)]
        public void AgainComesBackWithinSecondsThatShrinkWithTheOldStatus(QuestionStatus oldStatus, int minSeconds, int maxSeconds)
        {
            // Fifty draws sample the random delay instead of trusting a single value.
            for (var i = 0; i < 50; i++)
            {
                var before = DateTime.Now;
                var next = new QuestionNextOccurenceCalculator(Today, Today, oldStatus).Calculate(QuestionStatus.Again).NextOccurance;
                var after = DateTime.Now;

                // Clock reads before and after the call bracket the result, with one extra second
                // of slack at the top.
                Assert.InRange(next, before.AddSeconds(minSeconds), after.AddSeconds(maxSeconds + 1));
            }
        }

        /// <summary>
        /// QuestionId is Id times 10, so a returned 30 names question 3's content and can't be
        /// confused with a metadata Id.
        /// </summary>
        static QuestionMetadata Question(long id, DateTime showAgainAt, long sortOrder = 0, QuestionStatus status = QuestionStatus.Unknown) =>
            new QuestionMetadata { Id = id, QuestionId = id * 10, ShowAgainAt = showAgainAt, SortOrder = sortOrder, Status = status };

        [Fact]
        public void LearningServesTheLatestDueFirstThenBySortOrder()
        {
            // Question 3, due yesterday, beats the two MinValue questions. Between those two, the
            // one with the lower SortOrder (question 2, returning 20) comes next.
            var questions = new[] { Question(1, DateTime.MinValue, 2), Question(2, DateTime.MinValue, 1), Question(3, Today.AddDays(-1), 9) };
            var generator = new NextLearningQuestionIdGenerator(questions, 10);

            Assert.Equal(30, generator.GetNextQuestionId());
            // The generator reads the same objects, so moving question 3 to tomorrow takes it out
            // of the next pick.
            questions[2].ShowAgainAt = Today.AddDays(1);
            Assert.Equal(20, generator.GetNextQuestionId());
        }

        [Fact]
        public void LearningStopsAtTheLimitOfTheDay()
        {
            var questions = new[] { Question(1, DateTime.MinValue, 1), Question(2, DateTime.MinValue, 2) };
            // With a limit of 1, the second pick returns -1 even though question 2 is still due.
            // Raising the limit to 2 and calling Reset serves it.
            var generator = new NextLearningQuestionIdGenerator(questions, 1);

            Assert.Equal(10, generator.GetNextQuestionId());
            questions[0].ShowAgainAt = Today.AddDays(3);
            Assert.Equal(-1, generator.GetNextQuestionId());

            generator.SetQuestionsLimit(2);
            generator.Reset();
            Assert.Equal(20, generator.GetNextQuestionId());
        }

        [Fact]
        public void LearningServesAQuestionDueLaterTodayEarlyAndNothingDueLater()
        {
            var later = DateTime.Now.AddMinutes(3);
            var questions = new[] { Question(1, Today.AddDays(1)), Question(2, later) };

            // A question due three minutes from now is served early only while that time is still
            // today. The ternary keeps the test right near midnight.
            Assert.Equal(later.Date == Today ? 20 : -1, new NextLearningQuestionIdGenerator(questions, 5).GetNextQuestionId());
            Assert.Equal(-1, new NextLearningQuestionIdGenerator(new[] { Question(1, Today.AddDays(1)) }, 5).GetNextQuestionId());
            // A negative limit serves nothing.
            Assert.Equal(-1, new NextLearningQuestionIdGenerator(questions, -3).GetNextQuestionId());
        }

        [Fact]
        public void HardQuestionsComeInDynamicOrderUntilNoneIsLeft()
        {
            var questions = new[]
            {
                Question(1, Today, 1, QuestionStatus.Hard), Question(2, Today, 2, QuestionStatus.Hard), Question(3, Today, 0, QuestionStatus.Easy)
            };
            // Only Hard questions are eligible. Raising question 1's DynamicSortOrder by one moves
            // question 2 ahead, so a lower dynamic order is served first.
            var generator = new NextHardQuestionIdGenerator(questions);

            Assert.Equal(10, generator.GetNextQuestionId());
            questions[0].DynamicSortOrder++;
            Assert.Equal(20, generator.GetNextQuestionId());
            questions[0].Status = questions[1].Status = QuestionStatus.Easy;
            // With no Hard questions left, the Easy question 3 is still never returned and -1
            // signals the end.
            Assert.Equal(-1, generator.GetNextQuestionId());
        }
    }
}
