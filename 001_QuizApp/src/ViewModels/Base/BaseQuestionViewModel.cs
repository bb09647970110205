/*
 * Base for question screens that turns the question store's counts into progress values for the
 * current quiz mode. Load refreshes the pro-version flag. It then fills QuestionsCount,
 * AnsweredCount and InvalidCount from different store queries depending on Mode, and derives the
 * two progress fractions from them.
 */
using System.Threading.Tasks;
using QuizApp.Models;
using Xamarin.Forms;

namespace QuizApp.ViewModels.Base
{
    internal class BaseQuestionViewModel : BaseViewModel
    {
        #region Properties

        QuizMode _mode;
        public QuizMode Mode
        {
            get => _mode;
            // Raises change notices for IsQuizMode and IsRepeatHardMode, whose values depend on
            // the new mode.
            set
            {
                _mode = value;
                OnPropertyChanged(nameof(IsQuizMode));
                OnPropertyChanged(nameof(IsRepeatHardMode));
            }
        }

        public bool IsQuizMode => _mode == QuizMode.Quiz;
        public bool IsRepeatHardMode => _mode == QuizMode.RepeatHardQuestions;

        string _title = string.Empty;
        public string Title
        {
            get => _title;
            protected set => SetProperty(ref _title, value);
        }

        protected void SetTitle(long groupId)
        {
            var title = QS.GetGroup(groupId).GroupText ?? string.Empty;
            // Titles over 40 characters keep their first 37 plus "...", so a 50-character title
            // shows as exactly 40 characters.
            var ellipsize = title.Length > 40;
            Title = ellipsize ? title.Substring(0, 37) + "..." : title;
        }

        int _questionsCount;
        public int QuestionsCount
        {
            get => _questionsCount;
            protected set => SetProperty(ref _questionsCount, value);
        }

        int _invalidCount;
        public int InvalidCount
        {
            get => _invalidCount;
            protected set => SetProperty(ref _invalidCount, value);
        }

        int _answeredCount;
        public int AnsweredCount
        {
            get => _answeredCount;
            protected set => SetProperty(ref _answeredCount, value);
        }

        double _answeredProgressValue;
        public double AnsweredProgressValue
        {
            get => _answeredProgressValue;
            protected set => SetProperty(ref _answeredProgressValue, value);
        }

        double _displayedProgressValue;
        public double DisplayedProgressValue
        {
            get => _displayedProgressValue;
            protected set => SetProperty(ref _displayedProgressValue, value);
        }

        #endregion

        protected async Task Load()
        {
            // Awaited first so IsProVersion reflects the purchase check before the counts are
            // loaded.
            await InAppBilling.CheckProVersionWasPurchased(false);
            IsProVersion = InAppBilling.WasProVersionPurchased;

            if (Mode == QuizMode.Quiz)
            {
                QuestionsCount = QS.QuestionsLimit;
                AnsweredCount = QS.GetTodayAnsweredQuestionsCount();
                InvalidCount = QS.GetTodaysInvalidQuestionsCount();
            }
            else if (Mode == QuizMode.RepeatHardQuestions)
            {
                // In repeat mode, answered means hard questions cleared since the initial count:
                // initial 10 with 4 still hard gives answered 6 and invalid 4.
                QuestionsCount = QS.GetHardQuestionsInitialCount();
                AnsweredCount = QuestionsCount - QS.GetHardQuestionsCount();
                InvalidCount = QS.GetHardQuestionsCount();
            }

            // Any other mode leaves the three counts as they were and only recomputes progress.
            CalculateProgressValue();
        }

        protected void CalculateProgressValue()
        {
            // With 20 questions, 5 answered and 3 invalid, AnsweredProgressValue is 0.25 and
            // DisplayedProgressValue is 0.4; zero questions sets both to 1 and avoids dividing by
            // zero.
            if (QuestionsCount > 0)
            {
                AnsweredProgressValue = (double) AnsweredCount / QuestionsCount;
            }
            else
            {
                AnsweredProgressValue = 1;
            }

            if (QuestionsCount > 0)
            {
                DisplayedProgressValue = (double) (AnsweredCount + InvalidCount) / QuestionsCount;
            }
            else
            {
                DisplayedProgressValue = 1;
            }
        }
    }
}
