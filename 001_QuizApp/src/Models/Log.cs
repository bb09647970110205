/*
 * SQLite log row with a time and message; SQLite assigns Id on insert.
 */
using System;
using SQLite;

namespace QuizApp.Models
{
   
    public class Log
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        public DateTime LogTime { get; set; }

        public string Message { get; set; }
    }
}
