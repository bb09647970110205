using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Plugin.InAppBilling;
using QuizApp.Droid;
using QuizApp.Extensions;
using QuizApp.Models;
using QuizApp.Services;
using Xamarin.Forms;
using Xunit;

namespace QuizApp.Tests
{
    /// <summary>
    /// Runs the app as the phone starts it (MainActivity through the stand-in phone) on a fresh data
    /// set, types the user's commands and returns each screen the text mode prints.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        readonly Keyboard _keyboard = new Keyboard();
        readonly Display _display = new Display();
        readonly TextReader _oldIn = Console.In;
        readonly TextWriter _oldOut = Console.Out;
        readonly Thread _thread;

        public Phone(Action<InAppBillingImplementation> store = null)
        {
            var db = new Database();
            db.Connection.DeleteAll<KeyValue>();
            db.Connection.DeleteAll<QuestionMetadata>();
            db.Connection.DeleteAll<Log>();
            var billing = CrossInAppBilling.Current;
            billing.StorePurchases.Clear();
            billing.StoreProducts.Clear();
            billing.StoreRefusesConnection = false;
            billing.StorePurchaseError = PurchaseError.BillingUnavailable;
            store?.Invoke(billing);
            // A phone starts the app in a new process; here the app's services of an earlier run are dropped instead.
            DependencyService.RegisterSingleton<Settings>(null);
            DependencyService.RegisterSingleton<QuestionsStore>(null);
            DependencyService.RegisterSingleton<DailyImage>(null);
            DependencyService.RegisterSingleton<InAppBilling>(null);

            Console.SetIn(_keyboard);
            Console.SetOut(_display);
            _thread = new Thread(() => Android.App.Phone.Run(typeof(MainActivity).Assembly));
            _thread.Start();
            Screen = NextScreen();
            // The pack import writes the hidden endpoints; they are pointed at this machine.
            PointEndpointsAt("http://127.0.0.1:9/");
        }

        /// <summary>What the phone printed since the last command.</summary>
        public string Screen { get; private set; }

        public QuestionsStore Store => DependencyService.Get<QuestionsStore>();

        public Settings Settings => DependencyService.Get<Settings>();

        /// <summary>A store that holds the pro version, bought by the test's own call.</summary>
        public static void Paid(InAppBillingImplementation store) => store.StorePurchases.Add(new InAppBillingPurchase
        {
            ProductId = "pro_version", State = PurchaseState.Purchased, TransactionDateUtc = DateTime.UtcNow, PurchaseToken = "token"
        });

        /// <summary>The stored review data of the question with this text.</summary>
        public QuestionMetadata Stored(string questionText)
        {
            var db = new Database().Connection;
            var id = db.Table<Question>().First(q => q.QuestionText == questionText).Id;
            return db.Table<QuestionMetadata>().First(m => m.QuestionId == id);
        }

        /// <summary>Points the hidden image and log endpoints at an address, written the way the app reads them.</summary>
        public static void PointEndpointsAt(string address)
        {
            DependencyService.Get<Settings>().Set("i", JsonConvert.SerializeObject(address.Zipp()));
            DependencyService.Get<Settings>().Set("l", JsonConvert.SerializeObject(address.Zipp()));
        }

        public string Do(params string[] commands)
        {
            foreach (var command in commands)
            {
                _keyboard.Lines.Add(command);
                Screen = NextScreen();
            }
            return Screen;
        }

        string NextScreen()
        {
            Assert.True(_keyboard.Waiting.Wait(TimeSpan.FromSeconds(60)), "the phone did not become idle");
            return _display.Take();
        }

        public void Dispose()
        {
            // An alert left open would hold the app's locks, which outlive this run in the test process.
            while (Screen.Contains("*** "))
                Do("no");
            _keyboard.Lines.Add("quit");
            _thread.Join(TimeSpan.FromSeconds(30));
            Console.SetIn(_oldIn);
            Console.SetOut(_oldOut);
        }

        sealed class Keyboard : TextReader
        {
            public readonly BlockingCollection<string> Lines = new BlockingCollection<string>();
            public readonly SemaphoreSlim Waiting = new SemaphoreSlim(0);

            public override string ReadLine()
            {
                Waiting.Release();
                return Lines.Take();
            }
        }

        sealed class Display : TextWriter
        {
            readonly StringBuilder _text = new StringBuilder();

            public override Encoding Encoding => Encoding.UTF8;

            public override void Write(char value)
            {
                lock (_text)
                    _text.Append(value);
            }

            public override void Write(string value)
            {
                lock (_text)
                    _text.Append(value);
            }

            public string Take()
            {
                lock (_text)
                {
                    var text = _text.ToString();
                    _text.Clear();
                    return text;
                }
            }
        }
    }
}
