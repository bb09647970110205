using QuizApp.ViewModels;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuizApp.Views
{
    [QueryProperty(nameof(QuestionId), "id")]
    [QueryProperty(nameof(Mode), "mode")]
    [DesignTimeVisible(false)]
    public partial class QuestionPage : ContentPage
    {
        bool _isShaking;

        public string QuestionId
        {
            set 
            {
                // The query may give an empty id. Then the current question is kept.
                if (string.IsNullOrEmpty(value))
                    return;

                // Parsing throws if the unescaped value is not a whole number.
                if (BindingContext is QuestionViewModel questionViewModel)
                    questionViewModel.QuestionID = long.Parse(Uri.UnescapeDataString(value));
            }
        }

        public string Mode
        {
            set
            {
                if (string.IsNullOrEmpty(value))
                    return;

                if (BindingContext is QuestionViewModel questionViewModel)
                    questionViewModel.Mode = (Models.QuizMode)Enum.Parse(typeof(Models.QuizMode), Uri.UnescapeDataString(value));
            }
        }

        public QuestionPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs until lblArrow is hidden. Each pass is a 1000 ms pause and seven 100 ms moves, so
        /// up to 1.7 s can pass before the hide is noticed. Only one loop runs at a time.
        /// </summary>
        public async void ShakeAnimation()
        {
            if (_isShaking)
                return;
            _isShaking = true;
            while (lblArrow.IsVisible)
            {
                await Task.Delay(1000);
                await lblArrow.TranslateTo(0, -5, 100);
                await lblArrow.TranslateTo(0, 30, 100);
                await lblArrow.TranslateTo(0, -5, 100);
                await lblArrow.TranslateTo(0, 20, 100);
                await lblArrow.TranslateTo(0, -5, 100);
                await lblArrow.TranslateTo(0, 10, 100);
                await lblArrow.TranslateTo(0, -5, 100);

                // Resets the offsets after each bounce so every cycle starts from the same spot.
                lblArrow.TranslationX = 0;
                lblArrow.TranslationY = -1;
            }
            _isShaking = false;
        }

        private void LblArrow_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // PropertyChanged fires for every property, so only a change of IsVisible to true
            // starts a loop, unless one still runs. Hiding lets the running loop end by itself.
            if (e.PropertyName == "IsVisible" && lblArrow.IsVisible)
            {
                ShakeAnimation();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (BindingContext is QuestionViewModel questionViewModel)
                questionViewModel.ContextInfoArrowVisible = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as QuestionViewModel)?.LoadQuestionCommand.Execute(null);
        }
    }
}
