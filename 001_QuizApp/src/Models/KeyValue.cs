/*
 * SQLite key/value row; Key is the primary key, so each key is one row.
 */
using SQLite;

namespace QuizApp.Models
{
   
    public class KeyValue
	{
		[PrimaryKey]
		public string Key { get; set; }

		public string Value { get; set; }
	}
}
