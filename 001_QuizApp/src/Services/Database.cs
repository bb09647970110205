/*
 * Hands out one SQLite connection shared by every Database instance. It opens the connection
 * lazily under a lock and creates the model tables on first access. The assembly attribute
 * registers the class with Xamarin.Forms DependencyService.
 */
using System.IO;
using QuizApp.Models;
using SQLite;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(QuizApp.Services.Database))]
namespace QuizApp.Services
{
    public class Database
    {
        static SQLiteConnection _connection;
        readonly static object _lockObject = new object();

        static string DatabasePath => Path.Combine(FileSystem.AppDataDirectory, "Qiz20200210.db3");

        /// <summary>
        /// Create makes the database file when it does not exist; SharedCache lets connections to
        /// the same file share one cache.
        /// </summary>
        public const SQLiteOpenFlags Flags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache;

        public SQLiteConnection Connection
        {
            get
            {
                lock (_lockObject)
                {
                    if (_connection == null)
                    {
                        // The third argument makes sqlite-net store DateTime values as ticks.
                        _connection = new SQLiteConnection(DatabasePath, Flags, true);
                        _connection.CreateTable<KeyValue>();
                        _connection.CreateTable<Log>();
                        _connection.CreateTable<QuestionGroup>();
                        _connection.CreateTable<QuestionContext>();
                        _connection.CreateTable<Question>();
                        _connection.CreateTable<QuestionAnswer>();
                        _connection.CreateTable<QuestionMetadata>();
                    }

                    return _connection;
                }
            }
        }
    }
}
