using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;

using QuizApp.Models;
using QuizApp.Services;
using QuizApp.ViewModels.Base;

namespace QuizApp.ViewModels
{
    /// <summary>
    /// View model for one question page, which leads on to its answers.
    /// </summary>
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
            // The context button uses the same help link check as the answers page.
            ContextCommand = new Command(NavigateToHelp, HasHelpAndIsNotBusy);
            AnswersCommand = new Command(NavigateToAnswers, () => IsNotBusy);
        }

        private async void LoadQuestion()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                await Task.Run(async () =>
                {
                    _question = QS.GetQuestion(QuestionID);
                    Text = _question.QuestionText ?? string.Empty;
                    SetTitle(_question.GroupId);

                    await Load();
                });
            },
            nameof(LoadQuestion));

            // Runs after loading, because the help link is known only once the question has
            // loaded.
            ContextCommand.ChangeCanExecute();
        }

        private async void NavigateToHelp()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                await Browser.OpenAsync(_question.Help);
                await Task.Delay(1000);
            },
            nameof(NavigateToHelp));
        }

        private bool HasHelpAndIsNotBusy()
        {
            var canExecute = false;
            if (!IsBusy)
            {
                canExecute = !string.IsNullOrEmpty(_question?.Help);
            }

            return canExecute;
        }

        private async void NavigateToAnswers()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                // The current mode is passed on so the answers page shows the buttons for that
                // mode.
                await Shell.Current.GoToAsync($"AnswersPage?id={QuestionID}&mode={Mode}");
            },
            nameof(NavigateToAnswers));
        }
    }
}
