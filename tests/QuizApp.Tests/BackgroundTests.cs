/*
 * Checks the app's background network work against an HttpListener on this machine: the logger
 * posting its stored Log rows, and the daily image refresh fetching a record. The class fixture
 * runs the app once before any test here, and each test then empties the Log table through its own
 * Database handle. A Server points the hidden endpoints at itself when it is created, answers one
 * request and returns that request's body. The log tests unzip that body and parse it as a JSON
 * array of Log. WaitFor polls the database, so the tests do not assume a write, post or clear has
 * finished when its call returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using QuizApp.Extensions;
using QuizApp.Models;
using QuizApp.Services;
using Xamarin.Forms;
using Xunit;

namespace QuizApp.Tests
{
    public class BackgroundTests : IClassFixture<BackgroundTests.ImportedPack>
    {
        /// <summary>The app has run once (the pack and its hidden endpoints imported) and stopped, so no timer of it sends logs.</summary>
        public sealed class ImportedPack
        {
            public ImportedPack() => new Phone().Dispose();
        }

        /// <summary>
        /// Tests insert and count Log rows through this handle, and the logger posts those same
        /// rows, so it reaches the data the app writes.
        /// </summary>
        readonly Database _db = new Database();
        readonly Logger _logger = DependencyService.Get<Logger>();

        /// <summary>
        /// Asking for the fixture makes xUnit build it once before the first test here, and
        /// clearing Log keeps rows from earlier tests out of the counts.
        /// </summary>
        public BackgroundTests(ImportedPack pack) => _db.Connection.DeleteAll<Log>();

        static async Task WaitFor(Func<bool> condition)
        {
            // Polls up to 200 times with 50 ms pauses, about 10 seconds, then asserts once more so
            // that a condition still false fails the test.
            for (var i = 0; i < 200 && !condition(); i++)
                await Task.Delay(50);
            Assert.True(condition());
        }

        int LogCount => _db.Connection.Table<Log>().Count();

        [Fact]
        public async Task LogsArePostedZippedAndThenCleared()
        {
            using var server = new Server();
            _logger.Log("first");
            _logger.Log("second");
            await WaitFor(() => LogCount == 2);

            _logger.SendAndCleanLogs();
            // Answering with an empty body completes the post, and the returned request body is
            // the zipped JSON that the logger sent.
            var posted = JsonConvert.DeserializeObject<Log[]>((await server.AnswerAsync("")).Unzip());

            // Messages are sorted before comparing, so the order within the post is not checked
            // here.
            Assert.Equal(new[] { "first", "second" }, posted.Select(l => l.Message).OrderBy(m => m));
            await WaitFor(() => LogCount == 0);
        }

        [Fact]
        public async Task OnlyTheNewest51LogsArePosted()
        {
            using var server = new Server();
            for (var i = 1; i <= 60; i++)
                _db.Connection.Insert(new Log { LogTime = DateTime.Now, Message = $"log {i}" });

            _logger.SendAndCleanLogs();
            var posted = JsonConvert.DeserializeObject<Log[]>((await server.AnswerAsync("")).Unzip());

            // Of 60 rows only the newest 51 are posted: Range(10, 51) gives logs 10 to 60, in
            // insertion order. All 60 are still cleared afterwards.
            Assert.Equal(Enumerable.Range(10, 51).Select(i => $"log {i}"), posted.Select(l => l.Message));
            await WaitFor(() => LogCount == 0);
        }

        [Fact]
        public async Task AFailedPostKeepsTheLogs()
        {
            // FreePort returns a port it has just closed, so nothing listens there and the post
            // fails.
            Phone.PointEndpointsAt($"http://127.0.0.1:{Server.FreePort()}/");
            _db.Connection.Insert(new Log { LogTime = DateTime.Now, Message = "kept" });

            _logger.SendAndCleanLogs();
            _logger.Log("after the post");

            // The count reaching 2 and still being 2 after another 200 ms shows the failed post
            // deleted neither the kept row nor the one logged after it.
            await WaitFor(() => LogCount == 2);
            await Task.Delay(200);
            Assert.Equal(2, LogCount);
        }

        [Fact]
        public async Task TheRefreshFetchesAndStoresTheImageRecord()
        {
            using var server = new Server();
            var image = new DailyImage();

            // Refresh sends its request to the Server, which answers with a minimal image record.
            image.Refresh();
            await server.AnswerAsync(@"{""urls"":{""regular"":""https://images.test/1.jpg""},""user"":{""name"":""Ann""}}");

            await WaitFor(() => image.IsValid);
            // New DailyImage instances read the URL and author back, so the record was stored and
            // not only held by the refreshed instance.
            Assert.Equal("https://images.test/1.jpg", await new DailyImage().GetImageUrlAsync());
            Assert.Equal("Ann", await new DailyImage().GetAuthorAsync());
        }

        /// <summary>
        /// Rows: all fields present; no user, with a null description giving way to
        /// alt_description; an empty user; and text that is not JSON. The last two give empty
        /// strings throughout.
        /// </summary>
        [Theory]
        [InlineData(@"{""urls"":{""regular"":""u""},""user"":{""name"":""n"",""links"":{""html"":""h""}},""description"":""d"",""alt_description"":""a""}", "u", "n", "h", "d")]
        [InlineData(@"{""urls"":{""regular"":""u""},""description"":null,""alt_description"":""a""}", "u", "", "", "a")]
        [InlineData(@"{""user"":{}}", "", "", "", "")]
        [InlineData(@"not json", "", "", "", "")]
        public async Task TheStoredRecordGivesItsFieldsOrEmptyStrings(string record, string url, string author, string authorUrl, string description)
        {
            // Writes the record straight into the stored DailyImage variable, with no fetch.
            new ManualResetVariable<string>(_db, "DailyImage", () => string.Empty).Value = record;
            var image = new DailyImage();

            Assert.Equal(url, await image.GetImageUrlAsync());
            Assert.Equal(author, await image.GetAuthorAsync());
            Assert.Equal(authorUrl, await image.GetAuthorUrlAsync());
            Assert.Equal(description, await image.GetDescriptionAsync());
        }

        /// <summary>A listener on this machine that the hidden endpoints point at while it runs.</summary>
        sealed class Server : IDisposable
        {
            readonly HttpListener _listener = new HttpListener();

            public Server()
            {
                // The port is probed free just before the listener takes it, and every Server
                // points the endpoints at its own port.
                var address = $"http://127.0.0.1:{FreePort()}/";
                _listener.Prefixes.Add(address);
                _listener.Start();
                Phone.PointEndpointsAt(address);
            }

            public static int FreePort()
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                return port;
            }

            /// <summary>Answers the next request and returns its body.</summary>
            public async Task<byte[]> AnswerAsync(string response)
            {
                // If the app sends nothing within 20 seconds, WaitAsync throws TimeoutException
                // and the test fails.
                var context = await _listener.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(20));
                var body = new MemoryStream();
                await context.Request.InputStream.CopyToAsync(body);
                var bytes = Encoding.UTF8.GetBytes(response);
                await context.Response.OutputStream.WriteAsync(bytes);
                // Closing the response sends it, so the app's request completes.
                context.Response.Close();
                return body.ToArray();
            }

            /// <summary>
            /// Closing stops the listening, but the endpoints stay pointed at this port until
            /// another Server or PointEndpointsAt moves them.
            /// </summary>
            public void Dispose() => _listener.Close();
        }
    }
}
