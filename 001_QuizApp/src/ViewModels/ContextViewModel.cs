/*
 * Shows the text of one context entry: LoadContext marks that context as shown in QuestionsStore
 * and copies its text into Text, or shows a fixed message when there is no context.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

using QuizApp.Services;
using QuizApp.ViewModels.Base;

namespace QuizApp.ViewModels
{
    internal class ContextViewModel : BaseViewModel
    {
        private readonly QuestionsStore _qs = DependencyService.Get<QuestionsStore>();

        private string _text = string.Empty;

        public long ContextID { get; set; }

        public string Text
        {
            get => _text;
            private set
            {
                SetProperty(ref _text, value);
            }
        }

        public ICommand LoadContextCommand { get; }

        public ContextViewModel()
        {
            LoadContextCommand = new Command(LoadContext);
        }

        private async void LoadContext()
        {
            await ExecuteIfNotBusyAsync(() =>
            {
                // -1 is the id QuestionViewModel sends for a question without a context, and no
                // store lookup happens then.
                if (ContextID == -1)
                {
                    Text = "No context info";
                }
                else
                {
                    // Recording the context as shown is what makes QuestionViewModel hide its
                    // context arrow the next time a question with this context loads.
                    _qs.SetContextWasShown(ContextID);
                    Text = _qs.GetContext(ContextID).Text ?? string.Empty;
                }

                // The work is synchronous, so the delegate returns an already completed task.
                return Task.CompletedTask;
            },
            nameof(LoadContext));
        }
    }
}
