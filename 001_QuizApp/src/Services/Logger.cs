/*
 * Stores log messages in the local database and uploads them in batches, doing both on background
 * tasks that return to the caller at once. A static semaphore makes inserts and the
 * trim-upload-clear sequence run one at a time, and every failure is swallowed.
 */
using QuizApp.Models;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(QuizApp.Services.Logger))]
namespace QuizApp.Services
{
    public class Logger
    {
        readonly Database _db = DependencyService.Get<Database>();
        static readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        public void Log(string message)
        {
            Task.Run(async () =>
            {
                await _semaphoreSlim.WaitAsync();
                try
                {
                    _db.Connection.Insert(new Log() { LogTime = DateTime.Now, Message = message });
                }
                catch { }
                finally
                {
                    _semaphoreSlim.Release();
                }
            });
        }

        public void SendAndCleanLogs()
        {
            Task.Run(async () =>
            {

                await _semaphoreSlim.WaitAsync();
                try
                {
                    // The trim and the read run in one transaction. If the upload throws, Clean is
                    // skipped and the kept rows wait for the next call.
                    var logs = GetLogsAndDeleteOld();
                    if (logs.Length > 0)
                    {
                        await HttpCommunication.UploadLogsAsync(logs);
                        Clean();
                    }
                }
                catch
                { }
                finally
                {
                    _semaphoreSlim.Release();
                }
            });
        }

        private Log[] GetLogsAndDeleteOld()
        {
            Log[] ret = Array.Empty<Log>();
            _db.Connection.RunInTransaction(() =>
            {
                // The subquery picks the 51st-highest Id, so only the 51 newest rows remain. With
                // 51 rows or fewer, nothing is deleted.
                _db.Connection.Execute("DELETE FROM Log as l WHERE l.Id < (select Id FROM Log ORDER BY Id DESC LIMIT -1 OFFSET 50)");

                ret = _db.Connection.Table<Log>().ToArray();
            });

            return ret;
        }

        private void Clean()
        {
            _db.Connection.Execute("DELETE FROM Log");
        }
    }
}
