/*
 * Chooses which question to show next from a shared array of QuestionMetadata, returning its
 * QuestionId or -1 when nothing qualifies. The learning generator works from a daily batch capped
 * by a limit. The hard generator scans the whole array for Hard questions on every call.
 */
using QuizApp.Models;
using System;
using System.Linq;

namespace QuizApp.Services
{
    public abstract class NextQuestionIdGenerator
    {
        protected readonly QuestionMetadata[] _metadatataCache;

        protected NextQuestionIdGenerator(QuestionMetadata[] metadatataCache)
        {
            _metadatataCache = metadatataCache;
        }
        public abstract long GetNextQuestionId();
    }

    public class NextLearningQuestionIdGenerator : NextQuestionIdGenerator
    {
        private QuestionMetadata[] _todaysQuestions = Array.Empty<QuestionMetadata>();
        private DateTime _todaysQuestionsDate = DateTime.MinValue;
        private int _questionsLimit;
        public NextLearningQuestionIdGenerator(QuestionMetadata[] metadatataCache, int questionsLimit) : base(metadatataCache) => SetQuestionsLimit(questionsLimit);
        /// <summary>
        /// Negative limits become 0, which empties the batch so every call returns -1.
        /// </summary>
        public void SetQuestionsLimit(int questionsLimit) => _questionsLimit = Math.Max(questionsLimit, 0);
        public void Reset() => _todaysQuestionsDate = DateTime.MinValue;
        public override long GetNextQuestionId()
        {
            DateTime now = DateTime.Now;
            DateTime today = now.Date;
            // The batch is rebuilt on a new day or when its size differs from the limit. The
            // second case also happens on every call while fewer questions are due than the limit.
            if (_todaysQuestionsDate != today || _todaysQuestions.Length != _questionsLimit)
            {
                _todaysQuestionsDate = today;
                _todaysQuestions = _metadatataCache
                    .Where(i => i.ShowAgainAt.Date <= today)
                    .OrderByDescending(i => i.ShowAgainAt)
                    .ThenBy(i => i.SortOrder)
                    .ThenBy(i => i.Id)
                    .Take(_questionsLimit)
                    .ToArray();
            }

            // The first choice is the question already due with the latest ShowAgainAt. Otherwise
            // the earliest one still scheduled later today is picked, and a batch with nothing
            // left today returns -1.
            QuestionMetadata item = _todaysQuestions
                .Where(i => i.ShowAgainAt < now)
                .OrderByDescending(i => i.ShowAgainAt)
                .FirstOrDefault() ?? _todaysQuestions
                                        .Where(i => i.ShowAgainAt.Date == today)
                                        .OrderBy(i => i.ShowAgainAt)
                                        .FirstOrDefault();

            return item == null ? -1 : item.QuestionId;
        }
    }

    public class NextHardQuestionIdGenerator : NextQuestionIdGenerator
    {
        public NextHardQuestionIdGenerator(QuestionMetadata[] metadatataCache) : base(metadatataCache)
        {

        }
        public override long GetNextQuestionId()
        {
            // The lowest DynamicSortOrder wins. Ties go to the earliest AnsweredAtDateTime, then
            // to SortOrder and then to Id.
            var item = _metadatataCache
                .Where(i => i.Status == QuestionStatus.Hard)
                .OrderBy(i => i.DynamicSortOrder)
                .ThenBy(i => i.AnsweredAtDateTime)
                .ThenBy(i => i.SortOrder)
                .ThenBy(i => i.Id)
                .FirstOrDefault();

            return item == null ? -1 : item.QuestionId;
        }
    }
}
