/*
 * Computes when a question should be shown again after the user rates it. The result depends on
 * the previous status, the new status and the interval the question was last scheduled for. The
 * constructor captures the current time and the old interval, Calculate picks a rule set by the
 * old status and writes NextOccurance, and Duration measures that moment from today's midnight.
 * Day-based results land on midnight, while Again results are a random number of seconds from now.
 */
using QuizApp.Models;
using System;

namespace QuizApp.Services
{
    public class QuestionNextOccurenceCalculator
    {
        private readonly DateTime _today;
        private readonly Random _rnd = new Random();
        private readonly DateTime _now;
        private readonly TimeSpan _lastShowInterval;
        private readonly QuestionStatus _oldStatus;

        public DateTime NextOccurance { get; private set; }
        /// <summary>
        /// Measured from midnight rather than from now, so a Hard result always gives exactly one
        /// day and a MinValue result gives a negative span.
        /// </summary>
        public TimeSpan Duration => NextOccurance - _today;

        public QuestionNextOccurenceCalculator(DateTime answeredAt, DateTime showAgainAt, QuestionStatus oldStatus)
        {
            _now = DateTime.Now;
            _today = _now.Date;
            // The gap between the last answer and its scheduled repeat, used only when Easy
            // follows Easy.
            _lastShowInterval = showAgainAt - answeredAt;
            _oldStatus = oldStatus;
        }

        public QuestionNextOccurenceCalculator Calculate(QuestionStatus newStatus)
        {
            switch (_oldStatus)
            {
                case QuestionStatus.Unknown:
                    SetUnknownTimes(newStatus);
                    break;
                case QuestionStatus.Easy:
                    SetEasyTimes(newStatus);
                    break;
                case QuestionStatus.Hard:
                    SetHardTimes(newStatus);
                    break;
                case QuestionStatus.Again:
                    SetAgainTimes(newStatus);
                    break;
                case QuestionStatus.NeverMore:
                case QuestionStatus.Eternal:
                // NeverMore, Eternal and unlisted enum values fall back to the rules used for
                // Unknown.
                default:
                    SetUnknownTimes(newStatus);
                    break;
            }
            return this;
        }

        private void SetUnknownTimes(QuestionStatus value)
        {            
            switch (value)
            {
                case QuestionStatus.Unknown:
                    // Unknown always resets the schedule to DateTime.MinValue, whatever the old
                    // status was.
                    NextOccurance = DateTime.MinValue;
                    break;
                case QuestionStatus.Easy:
                    NextOccurance = _today + TimeSpan.FromDays(3);
                    break;
                case QuestionStatus.Hard:
                    NextOccurance = _today + TimeSpan.FromDays(1);
                    break;
                case QuestionStatus.Again:
                    // Random.Next excludes its upper bound, so this lands 60 to 299 seconds from
                    // now; the other Again ranges work the same way.
                    NextOccurance = _now + TimeSpan.FromSeconds(_rnd.Next(60, 300));
                    break;
                case QuestionStatus.NeverMore:
                    NextOccurance = DateTime.MaxValue;
                    break;
                case QuestionStatus.Eternal:
                    // Eternal leaves NextOccurance unset, so on a fresh calculator it keeps its
                    // default, DateTime.MinValue.
                    break;
                default:
                    break;
            }
        }

        private void SetEasyTimes(QuestionStatus value)
        {
            switch (value)
            {
                case QuestionStatus.Unknown:
                    NextOccurance = DateTime.MinValue;
                    break;
                case QuestionStatus.Easy:
                    // Each repeated Easy rating stretches the previous interval by one day. For
                    // example, a question answered on day 1 and scheduled for day 4 (3 days) comes
                    // back 4 days after today's midnight, and any time-of-day part of the old
                    // interval carries over.
                    TimeSpan interval = _lastShowInterval.Add(TimeSpan.FromDays(1));
                    NextOccurance = _today + interval;
                    break;
                case QuestionStatus.Hard:
                    NextOccurance = _today + TimeSpan.FromDays(1);
                    break;
                case QuestionStatus.Again:
                    NextOccurance = _now + TimeSpan.FromSeconds(_rnd.Next(120, 300));
                    break;
                case QuestionStatus.NeverMore:
                    NextOccurance = DateTime.MaxValue;
                    break;
                case QuestionStatus.Eternal:
                    break;
                default:
                    break;
            }
        }

        private void SetHardTimes(QuestionStatus value)
        {
            switch (value)
            {
                case QuestionStatus.Unknown:
                    NextOccurance = DateTime.MinValue;
                    break;
                case QuestionStatus.Easy:
                    // Moving from Hard or Again to Easy gives two days, instead of the three used
                    // for a first Easy.
                    NextOccurance = _today + TimeSpan.FromDays(2);
                    break;
                case QuestionStatus.Hard:
                    NextOccurance = _today + TimeSpan.FromDays(1);
                    break;
                case QuestionStatus.Again:
                    // Hard followed by Again waits 60 to 179 seconds, Easy followed by Again 120
                    // to 299, and Again followed by Again 60 to 119.
                    NextOccurance = _now + TimeSpan.FromSeconds(_rnd.Next(60, 180));
                    break;
                case QuestionStatus.NeverMore:
                    NextOccurance = DateTime.MaxValue;
                    break;
                case QuestionStatus.Eternal:
                    break;
                default:
                    break;
            }
        }

        private void SetAgainTimes(QuestionStatus value)
        {
            switch (value)
            {
                case QuestionStatus.Unknown:
                    NextOccurance = DateTime.MinValue;
                    break;
                case QuestionStatus.Easy:
                    NextOccurance = _today + TimeSpan.FromDays(2);
                    break;
                case QuestionStatus.Hard:
                    NextOccurance = _today + TimeSpan.FromDays(1);
                    break;
                case QuestionStatus.Again:
                    NextOccurance = _now + TimeSpan.FromSeconds(_rnd.Next(60, 120));
                    break;
                case QuestionStatus.NeverMore:
                    NextOccurance = DateTime.MaxValue;
                    break;
                case QuestionStatus.Eternal:
                    break;
                default:
                    break;
            }
        }
    }
}
