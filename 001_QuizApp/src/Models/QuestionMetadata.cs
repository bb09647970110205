/*
 * Answer statuses, plus a stored per-question record of status, answer dates and the time to show
 * the question again.
 */
using System;
using SQLite;

namespace QuizApp.Models
{
    public enum QuestionStatus
    {
        Unknown,
        Easy,
        /// <summary>
        /// Hard is fixed at 3, so Again, NeverMore and Eternal become 4, 5 and 6; no member has the
        /// value 2.
        /// </summary>
        Hard = 3,
        Again,
        NeverMore,
        Eternal
    }

    public class QuestionMetadata
	{
        [PrimaryKey, AutoIncrement ]
        public long Id { get; set; }
        
        public long QuestionId { get; set; }

        public long GroupId { get; set; }

        public long? ContextId { get; set; }
    
        public QuestionStatus Status { get; set; }
        
        public DateTime AnsweredAtDate { get; set; }
        
        public DateTime AnsweredAtDateTime { get; set; }
        
        public DateTime ShowAgainAt { get; set; }
        
        public long SortOrder { get; set; }

        /// <summary>
        /// Marked Ignore, so this and DynamicSortOrder live only in memory.
        /// </summary>
        [Ignore]
        public int WrongAnswerCount { get; set; }

        [Ignore]
        public int DynamicSortOrder { get; set; }
    }
}
