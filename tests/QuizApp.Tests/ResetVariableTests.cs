/*
 * Checks day-scoped variables kept in the Database key-value table. A manual reset variable keeps
 * its stored value past its day and reports IsValid false until Reset is called. An auto reset
 * variable from another day reads its default instead.
 */
using System;
using Newtonsoft.Json;
using QuizApp.Models;
using QuizApp.Services;
using Xunit;

namespace QuizApp.Tests
{
    public class ResetVariableTests
    {
        readonly Database _db = new Database();

        /// <summary>
        /// Writes the companion "_validDate" row directly as JSON. This makes a variable look as if
        /// it was last reset on another day.
        /// </summary>
        void StoreValidDate(string name, DateTime date) =>
            _db.Connection.InsertOrReplace(new KeyValue { Key = name + "_validDate", Value = JsonConvert.SerializeObject(date) });

        [Fact]
        public void ANewVariableStartsWithItsDefaultAndIsValidToday()
        {
            // The Guid suffix gives each run its own key, so values left from earlier runs in the
            // same database cannot leak in.
            var variable = new ManualResetVariable<int>(_db, "new" + Guid.NewGuid(), () => 7);

            Assert.Equal(7, variable.Value);
            Assert.True(variable.IsValid);
        }

        [Fact]
        public void AStoredValueIsValidOnlyOnTheDayOfItsReset()
        {
            var name = "stored" + Guid.NewGuid();
            // The value is written through one instance and read through fresh ones, so the test
            // checks what was persisted rather than in-memory state.
            new ManualResetVariable<int>(_db, name, () => 0).Value = 5;
            Assert.True(new ManualResetVariable<int>(_db, name, () => 0).IsValid);

            StoreValidDate(name, DateTime.Now.Date.AddDays(-1));
            var yesterdays = new ManualResetVariable<int>(_db, name, () => 0);

            Assert.False(yesterdays.IsValid);
            // A stale manual variable still returns its old value of 5; only IsValid reveals that
            // its day has passed.
            Assert.Equal(5, yesterdays.Value);
            yesterdays.Reset();
            Assert.True(yesterdays.IsValid);
            // Reset stored the default 0, which a new instance then reads.
            Assert.Equal(0, new ManualResetVariable<int>(_db, name, () => 0).Value);
        }

        [Fact]
        public void AnAutoResetVariableFromAnotherDayReadsItsDefault()
        {
            var name = "auto" + Guid.NewGuid();
            new AutoResetVariable<int>(_db, name, () => 1).Value = 9;
            Assert.Equal(9, new AutoResetVariable<int>(_db, name, () => 1).Value);

            StoreValidDate(name, DateTime.Now.Date.AddDays(-2));
            var old = new AutoResetVariable<int>(_db, name, () => 1);

            // The auto variable's stored 9 is ignored because its date is two days old, and it
            // reports valid.
            Assert.Equal(1, old.Value);
            Assert.True(old.IsValid);
        }
    }
}
