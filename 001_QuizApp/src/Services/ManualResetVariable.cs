/*
 * Keeps a value in the KeyValue table as JSON, together with the day it was last reset. IsValid
 * tells callers whether the value belongs to today, and Reset starts a new day from the default
 * factory.
 */
using Newtonsoft.Json;
using QuizApp.Models;
using System;
using System.Diagnostics.CodeAnalysis;

namespace QuizApp.Services
{
    public class ManualResetVariable<T>
    {
        private readonly Database _db;
        private readonly Func<T> _defaultValueFunc;
        private DateTime _validDate;
        private T _value;
        private readonly string _variableName;

        public virtual T Value
        {
            [return: MaybeNull]
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                // Every assignment is written through to the database immediately under the
                // variable name.
                _db.Connection.InsertOrReplace(new KeyValue() { Key = _variableName, Value = JsonConvert.SerializeObject(_value) });
            }
        }

        public bool IsValid => _validDate.Date == DateTime.Now.Date;

        public void Reset()
        {
            _validDate = DateTime.Now.Date;
            Value = _defaultValueFunc.Invoke();
            // The date lives under a second key, the variable name followed by _validDate.
            _db.Connection.InsertOrReplace(new KeyValue() { Key = _variableName + "_validDate", Value = JsonConvert.SerializeObject(_validDate) });
        }

        public ManualResetVariable(Database db, string variableName, Func<T> defaultValueFunc)
        {
            _db = db;
            _variableName = variableName;
            _defaultValueFunc = defaultValueFunc;
            try
            {
                KeyValue valueElement = _db.Connection.Get<KeyValue>(_variableName);
                KeyValue validDateElement = _db.Connection.Get<KeyValue>(_variableName + "_validDate");
                // An empty entry for either key, or any failure while reading or parsing, falls
                // back to Reset, which stamps today and writes the default value.
                if (string.IsNullOrEmpty(valueElement.Value) || string.IsNullOrEmpty(validDateElement.Value))
                {
                    Reset();
                    return;
                }
                _value = JsonConvert.DeserializeObject<T>(valueElement.Value);
                _validDate = JsonConvert.DeserializeObject<DateTime>(validDateElement.Value);
            }
            catch
            {
                Reset();
            }

        }
    }
}
