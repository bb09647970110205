/*
 * Stores typed settings as JSON text in a key-value table, with one row per setting name.
 */
using Newtonsoft.Json;
using QuizApp.Models;
using QuizApp.Services;
using Syncfusion.SfChart.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QuizApp.Services
{
    public class Settings
    {
        private readonly Database _db = DependencyService.Get<Database>();
        /// <summary>
        /// Returns defaultValue when the row is missing, its text is empty or JSON parsing fails,
        /// since every exception is swallowed; a stored value of an incompatible type also reads as
        /// the default.
        /// </summary>
        public T Get<T>(string settingName, T defaultValue)
        {
            try
            {
                var val = _db.Connection.Get<KeyValue>(settingName);
                if (string.IsNullOrEmpty(val.Value))
                {
                    return defaultValue;
                }
                return JsonConvert.DeserializeObject<T>(val.Value);
            }
            catch
            {
                return defaultValue;
            }
        }
        /// <summary>
        /// Overwrites any existing row with the same key.
        /// </summary>
        public void Set<T>(string settingName, T value)
        {
            _db.Connection.InsertOrReplace(new KeyValue { Key = settingName, Value = JsonConvert.SerializeObject(value) });
        }
    }
}
