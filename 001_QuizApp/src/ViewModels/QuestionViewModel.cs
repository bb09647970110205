/*
 * Shows one question. LoadQuestion reads it from QS by QuestionID, sets its text and title, and
 * decides whether the context hint arrow appears. ContextCommand opens the question's context
 * page. AnswersCommand opens the answers page with the same id and the current Mode, so the answer
 * page continues the Quiz or repeat flow.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;

using QuizApp.Models;
using QuizApp.Services;
using QuizApp.ViewModels.Base;

namespace QuizApp.ViewModels
{
    internal class QuestionViewModel : BaseQuestionViewModel
    {
        private Question _question = new Question();
        private string _text = string.Empty;

        private bool _contextInfoArrowVisible;

        public long QuestionID { get; set; }
        public string Text
        {
            get => _text;
            private set
            {
                SetProperty(ref _text, value);
            }
        }

        /// <summary>
        /// Drives the visibility of the hint that the question has an unread context.
        /// </summary>
        public bool ContextInfoArrowVisible 
        {
            get => _contextInfoArrowVisible;
            set => SetProperty(ref _contextInfoArrowVisible, value);
        }

        public Command LoadQuestionCommand { get; }
        public Command ContextCommand { get; }
        public Command AnswersCommand { get; }

        public QuestionViewModel()
        {
            LoadQuestionCommand = new Command(LoadQuestion);
            ContextCommand = new Command(NavigateToContext, () => IsNotBusy);
            AnswersCommand = new Command(NavigateToAnswers, () => IsNotBusy);
        }

        /// <summary>
        /// Loading runs inside Task.Run, off the calling thread, and the base Load is awaited there
        /// as well.
        /// </summary>
        private async void LoadQuestion()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                await Task.Run(async () =>
                {
                    _question = QS.GetQuestion(QuestionID);
                    Text = _question.QuestionText ?? string.Empty;
                    SetTitle(_question.GroupId);
                    // True only when the question has a context id that QS has not yet recorded as
                    // shown; ContextViewModel records that when the context page opens.
                    ContextInfoArrowVisible = _question.ContextId.HasValue && !QS.GetContextWasShown(_question.ContextId.Value);

                    await Load();
                });
            },
            nameof(LoadQuestion));

            // Runs after loading, so the context button is enabled again once the question has
            // loaded.
            ContextCommand.ChangeCanExecute();
        }

        private async void NavigateToContext()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                // A question without a context opens the page with -1, which shows "No context info".
                await Shell.Current.GoToAsync($"ContextPage?id={_question.ContextId ?? -1}");
            },
            nameof(NavigateToContext));
        }

        private async void NavigateToAnswers()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                // Mode is written into the route as its enum name through string interpolation.
                await Shell.Current.GoToAsync($"AnswersPage?id={QuestionID}&mode={Mode}");
            },
            nameof(NavigateToAnswers));
        }
    }
}
