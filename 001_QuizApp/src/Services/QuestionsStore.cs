/*
 * Keeps the quiz's question bank and each question's learning progress in a local database and
 * serves them to the rest of the app. Progress rows are filtered by the configured starting group
 * into an in-memory array. The next-question generators, the daily counters and status updates all
 * share that array, and status changes are written back through its objects. Asset loading
 * replaces question content wholesale but carries over progress for questions that still exist. A
 * daily limit, stored through a database-backed variable, combines with the daily goal to bound
 * how many questions the learning generator hands out.
 */
using Newtonsoft.Json;
using QuizApp.Extensions;
using QuizApp.Models;
using QuizApp.Services;
using Syncfusion.SfChart.XForms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QuizApp.Services
{
    public class QuestionsStore
    {
        private readonly Database _db = DependencyService.Get<Database>();
        private readonly Settings _settings = DependencyService.Get<Settings>();

        /// <summary>
        /// Holds the progress rows whose GroupId is at or above the starting group read at
        /// construction or at the last reload. Counters changed in memory here (WrongAnswerCount,
        /// DynamicSortOrder) reach the database only when a status update writes the row.
        /// </summary>
        private Lazy<QuestionMetadata[]> _metadatataCache;
        private Lazy<NextLearningQuestionIdGenerator> _nextQuestionIdGenerator;
        private Lazy<NextQuestionIdGenerator> _nextHardQuestionIdGenerator;
        private readonly Lazy<AutoResetVariable<int>> _dailyQuestionsLimit;
        private readonly Lazy<ManualResetVariable<int>> _hardQuestionsInitialCount;
        public readonly Random Rnd = new Random();

        public QuestionsStore()
        {
            // The threshold is captured once into the lambda, so a later change to the setting
            // takes effect only after ReloadQuestionsMetadata builds a new cache.
            long currentNiveau = _settings.Get("Settings_TestFromNiveau", 0L);
            _metadatataCache = new Lazy<QuestionMetadata[]>(
                () => _db.Connection.Table<QuestionMetadata>().Where(x => x.GroupId >= currentNiveau).ToArray());

            _dailyQuestionsLimit = new Lazy<AutoResetVariable<int>>(() =>
                new AutoResetVariable<int>(_db, "DailyQuestionsLimit", () => 0));

            // The learning generator gets the number of questions still allowed today:
            // QuestionsLimit minus what was already answered today. Because the value is lazy,
            // both counts are computed on first use, not here.
            _nextQuestionIdGenerator = new Lazy<NextLearningQuestionIdGenerator>(() =>
                new NextLearningQuestionIdGenerator(_metadatataCache.Value, QuestionsLimit - GetTodayAnsweredQuestionsCount()));

            _nextHardQuestionIdGenerator = new Lazy<NextQuestionIdGenerator>(() =>
                new NextHardQuestionIdGenerator(_metadatataCache.Value));

            // GetHardQuestionsCount is a method reference that reads the current cache field each
            // time it runs, so it follows a cache replaced by ReloadQuestionsMetadata.
            _hardQuestionsInitialCount = new Lazy<ManualResetVariable<int>>(() =>
                new ManualResetVariable<int>(_db, "HardQuestionsInitialCount", GetHardQuestionsCount));
        }

        /// <summary>
        /// Rebuilds the cache and both generators against the current starting-group setting; the
        /// hard-question initial count and the daily limit variable are kept as they are.
        /// </summary>
        public void ReloadQuestionsMetadata()
        {
            long currentNiveau = _settings.Get("Settings_TestFromNiveau", 0L);
            _metadatataCache = new Lazy<QuestionMetadata[]>(
                () => _db.Connection.Table<QuestionMetadata>().Where(x => x.GroupId >= currentNiveau).ToArray());

            _nextQuestionIdGenerator = new Lazy<NextLearningQuestionIdGenerator>(() =>
                new NextLearningQuestionIdGenerator(_metadatataCache.Value, QuestionsLimit - GetTodayAnsweredQuestionsCount()));

            _nextHardQuestionIdGenerator = new Lazy<NextQuestionIdGenerator>(() =>
                new NextHardQuestionIdGenerator(_metadatataCache.Value));
            // Forces the new cache and learning generator into existence, stores today's answered
            // count as the new limit base, then resets the generator with the recomputed limit.
            UpdateQuestionsLimit();
        }

        /// <summary>
        /// Reimports question content only when the version in Version.json differs from the stored
        /// one. The stored version is written after the import, so a failed import is retried on
        /// the next call. The in-memory cache is not refreshed here; ReloadQuestionsMetadata does
        /// that.
        /// </summary>
        public void TryLoadNewQuestionsFromAssets()
        {
            var assets = DependencyService.Get<IAssetsReader>();
            var oldVersion = _settings.Get("Settings_QuestionsVersion", DateTime.MinValue);
            DateTime newVersion;
            using (StreamReader sr = new StreamReader(assets.Open("Version.json")))
            {
                newVersion = JsonConvert.DeserializeObject<DateTime>(sr.ReadToEnd());
            }

            if (newVersion != oldVersion)
            {
                _settings.Set("i", "\"DakqIiIiIiMWIjfp8yigEwYi8p3L84+6VOMqlyo9MLLWxRvN/hKVyrwnX19W/K1l5sNu6ipKRBIQga7wtsx7b4HGNqvNlOAk6EIyYEYjq9OU/iN5Od5pJ0/c8Wc7GVLKhiD6axUifVjorsXlQwv+jvkwnbf1y/oPC4kSjWiqedaElz+DSZbyT7ypAFdx5NsstsbwD60iIiM=\"");

                _settings.Set("l", "\"DakqIiIiIiMWIifj/yjgAwoi8hW47JJ2MhMKOnGqsJn67NDpmxRdhXPW1r8Rxj7xHAMh++zoIuIWwReM6yhxmb/2zZFio2WRC3DHAgE3DpmU6wkPnmvZhMXi9lK8SeHmdzZsycffMN6m0wJGxXGbFIPx3Hqc7ws9ME0HV8dEr08L2SFXE0ZMXhIiIg==\"");
                using (StreamReader sr = new StreamReader(assets.Open("Questions.json")))
                {
                    // Questions.json holds a JSON-encoded byte array, which is decompressed and
                    // then parsed again as JSON into the DTO.
                    var dto = JsonConvert.DeserializeObject<QuestionsDTO>(Compressor.Unzipp(JsonConvert.DeserializeObject<byte[]>(sr.ReadToEnd())));
                    InitQuestionsData(dto);
                    _settings.Set("Settings_QuestionsVersion", newVersion);
                }
            }
        }
        /// <summary>
        /// Runs in one transaction, so a failure leaves the old content and progress untouched.
        /// Content tables are wiped and refilled. Progress rows are matched by QuestionId and
        /// updated in place, new questions get an Unknown row, and rows left unmatched are deleted.
        /// </summary>
        private void InitQuestionsData(QuestionsDTO questionsDTO)
        {
            _db.Connection.RunInTransaction(() =>
            {
                _db.Connection.DeleteAll<QuestionGroup>();
                _db.Connection.InsertAll(questionsDTO.Groups, true);

                _db.Connection.DeleteAll<QuestionContext>();
                _db.Connection.InsertAll(questionsDTO.Contexts, true);

                _db.Connection.DeleteAll<Question>();
                _db.Connection.InsertAll(questionsDTO.Questions, true);

                _db.Connection.DeleteAll<QuestionAnswer>();
                _db.Connection.InsertAll(questionsDTO.QuestionAnswers, true);

                // Loaded once into a list; each matched row is removed below, so the rows that
                // remain after the loop belong to questions no longer in the import. Lookup is a
                // linear Find per question.
                var storedMetadata = _db.Connection.Table<QuestionMetadata>().ToList();

                foreach (var question in questionsDTO.Questions)
                {
                    var qm = storedMetadata.Find(i => i.QuestionId == question.Id);

                    if (qm == null)
                    {
                        _db.Connection.Insert(new QuestionMetadata()
                        {
                            QuestionId = question.Id,
                            SortOrder = question.SortOrder,
                            ContextId = question.ContextId,
                            GroupId = question.GroupId,
                            Status = QuestionStatus.Unknown
                        });
                    }
                    else
                    {
                        qm.SortOrder = question.SortOrder;
                        qm.ContextId = question.ContextId;
                        qm.GroupId = question.GroupId;

                        // A row missing either date has no usable schedule, so its progress is
                        // cleared back to Unknown; a fully answered row keeps its status and
                        // dates.
                        if (qm.AnsweredAtDate == DateTime.MinValue || qm.ShowAgainAt == DateTime.MinValue)
                        {
                            // give another chance
                            qm.Status = QuestionStatus.Unknown;
                            qm.ShowAgainAt = DateTime.MinValue;
                            qm.AnsweredAtDate = DateTime.MinValue;
                            qm.AnsweredAtDateTime = DateTime.MinValue;
                        }

                        _db.Connection.Update(qm);
                        storedMetadata.Remove(qm);
                    }
                }

                foreach (var i in storedMetadata)
                {
                    _db.Connection.Delete(i);
                }
            });
        }

        /// <summary>
        /// Both generators are created lazily on first request and then keep their own state until
        /// they are reset or rebuilt.
        /// </summary>
        public long GetNextQuestionId() => _nextQuestionIdGenerator.Value.GetNextQuestionId();
        public long GetNextHardQuestionId() => _nextHardQuestionIdGenerator.Value.GetNextQuestionId();
        public Question GetQuestion(long questionId) => _db.Connection.Get<Question>(questionId);
        /// <summary>
        /// Answers come back in a new random order on every call, using the shared Rnd.
        /// </summary>
        public QuestionAnswer[] GetAnswers(long questionId) => _db.Connection.Table<QuestionAnswer>().Where(i => i.QuestionId == questionId).ToList().Shuffle(Rnd).ToArray();
        public QuestionGroup GetGroup(long groupId) => _db.Connection.Get<QuestionGroup>(groupId);
        public QuestionGroup[] GetGroups() => _db.Connection.Table<QuestionGroup>().ToArray();
        public QuestionContext GetContext(long contextId) => _db.Connection.Get<QuestionContext>(contextId);
        public bool GetContextWasShown(long contextId)
        {
            return _db.Connection.ExecuteScalar<bool>("select Visited from \"QuestionContext\" where Id = ?", contextId);
        }
        public void SetContextWasShown(long contextId)
        {
            _db.Connection.Execute("update QuestionContext set Visited = ? where Id = ?", true, contextId);
        }
        /// <summary>
        /// Previews the interval a given status would produce from the question's current schedule
        /// without changing anything. First throws when the id is not in the cache, for example for
        /// a question below the starting group.
        /// </summary>
        public TimeSpan GetQuestionNextOccurence(long questionId, QuestionStatus newStatus)
        {
            var question = _metadatataCache.Value.First(i => i.QuestionId == questionId);
            return new QuestionNextOccurenceCalculator(question.AnsweredAtDate, question.ShowAgainAt, question.Status).Calculate(newStatus).Duration;
        }
        /// <summary>
        /// Only the cached object changes, and the next status update zeroes the count, so it lasts
        /// until then.
        /// </summary>
        public void SetAnswerWasWrong(long questionId)
        {
            _metadatataCache.Value.First(i => i.QuestionId == questionId).WrongAnswerCount++;
        } 
        public bool GetAnswerWasWrong(long questionId)
        {
            return _metadatataCache.Value.First(i => i.QuestionId == questionId).WrongAnswerCount > 0;
        } 
        /// <summary>
        /// This public entry wraps the update in its own transaction. ResetQuestionsStatistics
        /// calls the inner method directly so the whole reset runs as a single transaction.
        /// </summary>
        public void SetQuestionStatus(long questionId, QuestionStatus newStatus) => _db.Connection.RunInTransaction(() => SetQuestionStatusInner(questionId, newStatus));
        private void SetQuestionStatusInner(long questionId, QuestionStatus newStatus)
        {
            var question = _metadatataCache.Value.First(i => i.QuestionId == questionId);
            question.WrongAnswerCount = 0;
            if (newStatus == QuestionStatus.Unknown)
            {
                question.ShowAgainAt = DateTime.MinValue;
                question.AnsweredAtDate = DateTime.MinValue;
                question.AnsweredAtDateTime = DateTime.MinValue;
            }
            else
            {
                // Computed from the previous dates and status before they are overwritten below;
                // reordering these lines would feed the calculator the new values.
                question.ShowAgainAt = new QuestionNextOccurenceCalculator(question.AnsweredAtDate, question.ShowAgainAt, question.Status).Calculate(newStatus).NextOccurance;
                question.AnsweredAtDate = DateTime.Now.Date;
                question.AnsweredAtDateTime = DateTime.Now;
                // Again answers reschedule the question but do not count toward the total returned
                // by GetAnswersCount.
                if (newStatus != QuestionStatus.Again)
                {
                    _settings.Set("Settings_AnsweredQuestionsCounter", _settings.Get("Settings_AnsweredQuestionsCounter", 0) + 1);
                }
            }
            question.Status = newStatus;

            _db.Connection.Update(question);
        }
        /// <summary>
        /// Resets every cached question to Unknown, clears all Visited flags, resets the daily
        /// limit variable and zeroes the answer counter in one transaction. Questions outside the
        /// cache keep their progress.
        /// </summary>
        public void ResetQuestionsStatistics()
        {
            _db.Connection.RunInTransaction(() =>
            {
                foreach (var question in _metadatataCache.Value)
                {
                    SetQuestionStatusInner(question.QuestionId, QuestionStatus.Unknown);
                }
                ResetContextWasShown();
                _dailyQuestionsLimit.Value.Reset();
                _settings.Set("Settings_AnsweredQuestionsCounter", 0);
            });
        }
        /// <summary>
        /// Changes only the cached object; the value reaches the database when a status update next
        /// writes the row.
        /// </summary>
        public void IncQuestionDynamicOrder(long questionId)
        {
            _metadatataCache.Value.First(i => i.QuestionId == questionId).DynamicSortOrder++;
        }
        private void ResetContextWasShown()
        {
            _db.Connection.Execute("update QuestionContext set Visited = ?", false);
        }
        /// <summary>
        /// Runs one query per group, so every group appears, with an empty list when nothing
        /// matches. query is used as a LIKE pattern, so the caller supplies any % wildcards. Only
        /// right answers are joined, and the left join keeps questions without a context, whose
        /// Context is then null.
        /// </summary>
        public List<DictionaryGroup> GetDictionaryItems(string query)
        {
            var result = new List<DictionaryGroup>();
            var groups = GetGroups();
            foreach (var group in groups)
            {
                var records = _db.Connection.Query<DictionaryItem>(
                    @"select q.QuestionText, q.Help, a.Text as Answer, c.Text as Context
from  Question q
inner join QuestionAnswer a on a.QuestionId=q.Id
left join QuestionContext c on c.Id=q.ContextId
where a.RightOne = ? and q.GroupId = ? and q.QuestionText like ?
order by q.QuestionText", true, group.Id, query);
                result.Add(new DictionaryGroup(group.GroupText ?? "", records));
            }
            return result;
        }
        /// <summary>
        /// The daily goal, capped by how many questions were due when the limit was last updated
        /// (those still due plus those answered since), so the target never exceeds what is available.
        /// </summary>
        public int DailyQuestionsGoalOrRemeining => Math.Min(GetTodaysRemainingQuestionsCount() + GetTodayAnsweredQuestionsCount() - _dailyQuestionsLimit.Value.Value, _settings.Get("Settings_DailyQuestionsGoal", 20));
        /// <summary>
        /// Example: base 5 (answered at the last update), 12 still due, 5 answered today, goal 20.
        /// Goal-or-remaining is min(12 + 5 - 5, 20) = 12, the limit is 5 + 12 = 17, and the
        /// generator is allowed 17 - 5 = 12 more.
        /// </summary>
        public int QuestionsLimit => _dailyQuestionsLimit.Value.Value + DailyQuestionsGoalOrRemeining;
        /// <summary>
        /// Moves the base to today's answered count and pushes the new allowance into the learning
        /// generator.
        /// </summary>
        public void UpdateQuestionsLimit()
        {
            _dailyQuestionsLimit.Value.Value = GetTodayAnsweredQuestionsCount();
            NextQuestionIdGeneratorUpdateLimit();
        }
        public void NextQuestionIdGeneratorUpdateLimit()
        {
            _nextQuestionIdGenerator.Value.SetQuestionsLimit(QuestionsLimit - GetTodayAnsweredQuestionsCount());
            _nextQuestionIdGenerator.Value.Reset();
        }
        public void ResetQuestionsLimit()
        {
            _dailyQuestionsLimit.Value.Reset();
        }
        public int GetQuestionsCount() => _metadatataCache.Value.Length;
        /// <summary>
        /// A question counts as visited once it has an answer date; setting status Unknown clears
        /// that date.
        /// </summary>
        public int GetVisitedQuestionsCount() => _metadatataCache.Value.Where(i => i.AnsweredAtDate > DateTime.MinValue).Count();
        public int GetAnswersCount() => _settings.Get("Settings_AnsweredQuestionsCounter", 0);
        /// <summary>
        /// Due today or earlier; never-answered questions have ShowAgainAt at MinValue and so are
        /// always included.
        /// </summary>
        public int GetTodaysRemainingQuestionsCount()
        {
            var today = DateTime.Now.Date;
            return _metadatataCache.Value.Where(i => i.ShowAgainAt.Date <= today).Count();
        }
        /// <summary>
        /// Counts questions answered today and scheduled after today, which excludes those due
        /// again today.
        /// </summary>
        public int GetTodayAnsweredQuestionsCount() // Answered whout today
        {
            var today = DateTime.Now.Date;
            return _metadatataCache.Value.Where(i => i.AnsweredAtDate.Date == today && i.ShowAgainAt.Date > today).Count();
        }
        public int GetTodaysDisplayedQuestionsCount() // Answered including today
        {
            var today = DateTime.Now.Date;
            return _metadatataCache.Value.Where(i => i.AnsweredAtDate.Date == today && i.ShowAgainAt.Date >= today).Count();
        }
        /// <summary>
        /// Answered today yet due again today, which is the difference between the two counts
        /// above.
        /// </summary>
        public int GetTodaysInvalidQuestionsCount()
        {
            var today = DateTime.Now.Date;
            return _metadatataCache.Value.Where(i => i.AnsweredAtDate.Date == today && i.ShowAgainAt.Date == today).Count();
        }
        public int GetHardQuestionsCount() => _metadatataCache.Value.Where(i => i.Status == QuestionStatus.Hard).Count();
        /// <summary>
        /// Delegates to the variable's Reset; the variable was built with GetHardQuestionsCount as
        /// its value source.
        /// </summary>
        public void RefreshHardQuestionsInitialCount()
        {
            _hardQuestionsInitialCount.Value.Reset();
        }
        public int GetHardQuestionsInitialCount() => _hardQuestionsInitialCount.Value.Value;

        /// <summary>
        /// Per-group counts for the charts: all, Easy, Hard and NeverMore. The status filter sits
        /// in the join condition, not in WHERE, so groups without matches still appear with 0,
        /// because Count of qm.Id skips the null side. These queries read the whole metadata table,
        /// not the filtered cache, and group by GroupText, so groups that share a text merge into
        /// one point.
        /// </summary>
        public (ChartDataPoint[] AllCounts, ChartDataPoint[] EasyCounts, ChartDataPoint[] HardCounts, ChartDataPoint[] NeverMoreCounts) GetChartData()
        {
            var counts = _db.Connection.Query<ChartDataItem>(
@"select c.GroupText Key, Count(qm.Id) Value
from  QuestionGroup c
left join QuestionMetadata qm on qm.GroupId=c.Id
group by c.GroupText");

            var easyRecords = _db.Connection.Query<ChartDataItem>(
@"select c.GroupText Key, Count(qm.Id) Value
from QuestionGroup c
left join QuestionMetadata qm on qm.GroupId=c.Id and qm.Status=?
group by c.GroupText", QuestionStatus.Easy);

            var hardRecords = _db.Connection.Query<ChartDataItem>(
@"select c.GroupText Key, Count(qm.Id) Value
from  QuestionGroup c
left join QuestionMetadata qm on qm.GroupId=c.Id and qm.Status=?
group by c.GroupText", QuestionStatus.Hard);

            var neverRecords = _db.Connection.Query<ChartDataItem>(
@"select c.GroupText Key, Count(qm.Id) Value
from  QuestionGroup c
left join QuestionMetadata qm on qm.GroupId=c.Id and qm.Status=?
group by c.GroupText", QuestionStatus.NeverMore);

            return (
                counts.Select(i => new ChartDataPoint(i.Key, i.Value)).ToArray(),
                easyRecords.Select(i => new ChartDataPoint(i.Key, i.Value)).ToArray(),
                hardRecords.Select(i => new ChartDataPoint(i.Key, i.Value)).ToArray(),
                neverRecords.Select(i => new ChartDataPoint(i.Key, i.Value)).ToArray()
                );
        }

        /// <summary>
        /// Initialised with empty arrays, so a new instance never exposes null arrays.
        /// </summary>
        public class ChartData
        {
            public ChartDataPoint[] QuestionCounts { get; set; } = new ChartDataPoint[0];
            public ChartDataPoint[] EasyCounts { get; set; } = new ChartDataPoint[0];
            public ChartDataPoint[] HardCounts { get; set; } = new ChartDataPoint[0];
            public ChartDataPoint[] NeverMoreCounts { get; set; } = new ChartDataPoint[0];
        }
    }
}
