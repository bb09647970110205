/*
 * Drives the answer page for one question. LoadAnswers fetches the question and its answers from
 * QS, the user picks an answer through Selected, and the RightAnswer or WrongAnswer setter reacts
 * to it. A wrong pick plays the error animation, records the mistake in QS and clears itself after
 * 1.5 seconds so the list can be tried again. A right pick plays the OK animation and shows the
 * follow-up buttons for the current Mode; their commands store a status or order change in QS and
 * then navigate to the next question or to an overview tab. AnswersListEnabled blocks further
 * picks while either outcome is shown.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

using QuizApp.Extensions;
using QuizApp.Models;
using QuizApp.Resources.Strings;
using QuizApp.Services;
using QuizApp.ViewModels.Base;

namespace QuizApp.ViewModels
{
    internal class AnswersViewModel : BaseQuestionViewModel
    {
        /// <summary>
        /// Starts as an empty Question so HasHelpAndIsNotBusy and NavigateToHelp have an object
        /// before LoadAnswers replaces it with the stored one.
        /// </summary>
        private Question _question = new Question();
        private string _text = string.Empty;
        private QuestionAnswer[] _items = new QuestionAnswer[0];
        private QuestionAnswer? _selected;
        private bool _rightAnswer;
        private bool _showAgainButton;
        private bool _showNextButton;
        private bool _showEasyHardButtons;
        private bool _showNeverMoreButton;
        private bool _wrongAnswer;
        private string _animation = "AnimOK.json";
        private string _againButtonText = string.Empty;
        private string _easyButtonText = string.Empty;
        private string _hardButtonText = string.Empty;
        private double _animationProgress;
        private bool _showAnimation;

        public long QuestionID { get; set; }
        public string Text
        {
            get => _text;
            private set
            {
                SetProperty(ref _text, value);
            }
        }
        public QuestionAnswer[] Items
        {
            get => _items;
            private set
            {
                SetProperty(ref _items, value);
            }
        }
        /// <summary>
        /// Ignores any selection while an outcome is on screen, that is while AnswersListEnabled is
        /// false. A non-null answer sets RightAnswer or WrongAnswer from its RightOne flag before
        /// the selection itself is stored. Null, as set by ResetWrong, only clears the selection.
        /// </summary>
        public QuestionAnswer? Selected
        {
            get => _selected;
            set
            {
                if (!AnswersListEnabled)
                {
                    return;
                }

                if (value != null)
                {
                    if (value.RightOne)
                    {
                        RightAnswer = true;
                    }
                    else
                    {
                        WrongAnswer = true;
                    }
                }

                SetProperty(ref _selected, value);
            }
        }
        public string AnimationNameInAssets
        {
            get => _animation;
            private set => SetProperty(ref _animation, value);
        }
        /// <summary>
        /// Setting true shows the OK animation and schedules its hiding. The Mode block below runs
        /// on every set and picks the follow-up buttons. AnswersListEnabled is notified because it
        /// is computed from this flag.
        /// </summary>
        public bool RightAnswer
        {
            get => _rightAnswer;
            private set
            {
                SetProperty(ref _rightAnswer, value);
                OnPropertyChanged(nameof(AnswersListEnabled));

                if (value == true)
                {
                    AnimationProgress = 0;
                    AnimationNameInAssets = "AnimOK.json";
                    ShowAnimation = true;
                    HideAnimation();
                }

                if (Mode == QuizMode.Quiz)
                {
                    // If this question was answered wrong earlier, which the WrongAnswer setter
                    // records in QS, only the Again button appears. Otherwise the Easy and Hard
                    // buttons appear, labelled with the days until the question would come back.
                    if (QS.GetAnswerWasWrong(QuestionID))
                    {
                        AgainButtonText = AppResources.Answers_AgainButtonText;
                        ShowAgainButton = true;
                    }
                    else
                    {
                        // Example: a next Easy occurrence 6.4 days away shows the NeverMore
                        // button, because 6.4 is more than 5, and a label for 6 days. Math.Round
                        // rounds midpoints to even by default, so 2.5 days becomes 2 and 3.5
                        // becomes 4.
                        var easyDays = QS.GetQuestionNextOccurence(QuestionID, QuestionStatus.Easy).TotalDays;
                        ShowNeverMoreButton = easyDays > 5;
                        var easyDaysInt = (int)Math.Round(easyDays);
                        EasyButtonText = string.Format(new PluralFormatProvider(),
                            AppResources.Answers_EasyButtonText, easyDaysInt);

                        var hardDays = QS.GetQuestionNextOccurence(QuestionID, QuestionStatus.Hard).TotalDays;
                        var hardDaysInt = (int)Math.Round(hardDays);
                        HardButtonText = string.Format(new PluralFormatProvider(),
                            AppResources.Answers_HardButtonText, hardDaysInt);

                        ShowEasyHardButtons = true;
                    }
                }
                else if (Mode == QuizMode.RepeatHardQuestions) 
                {
                    // Repeat mode has no rating step, only a Next button, whose command raises the
                    // question's dynamic order.
                    ShowNextButton = true;
                }
            }
        }

        /// <summary>
        /// Not awaited by the setter that calls it, so that setter returns at once, and the
        /// animation flag is cleared 1.5 seconds later.
        /// </summary>
        private async void HideAnimation()
        {
            await Task.Delay(1500);
            ShowAnimation = false;
        }

        public bool ShowAgainButton
        {
            get => _showAgainButton;
            private set => SetProperty(ref _showAgainButton, value);
        }
        public bool ShowNextButton
        {
            get => _showNextButton;
            private set => SetProperty(ref _showNextButton, value);
        }
        public string AgainButtonText
        {
            get => _againButtonText;
            private set => SetProperty(ref _againButtonText, value);
        }
        public bool ShowEasyHardButtons
        {
            get => _showEasyHardButtons;
            private set => SetProperty(ref _showEasyHardButtons, value);
        }
        public string EasyButtonText
        {
            get => _easyButtonText;
            private set => SetProperty(ref _easyButtonText, value);
        }
        public string HardButtonText
        {
            get => _hardButtonText;
            private set => SetProperty(ref _hardButtonText, value);
        }
        public bool ShowNeverMoreButton
        {
            get => _showNeverMoreButton;
            private set => SetProperty(ref _showNeverMoreButton, value);
        }

        /// <summary>
        /// Setting true shows the error animation, records the mistake via QS.SetAnswerWasWrong,
        /// which later makes a right answer offer only Again, and starts ResetWrong. Every set,
        /// true or false, reloads Items from QS.
        /// </summary>
        public bool WrongAnswer
        {
            get => _wrongAnswer;
            private set
            {
                SetProperty(ref _wrongAnswer, value);
                OnPropertyChanged(nameof(AnswersListEnabled));

                if (value == true)
                {
                    AnimationProgress = 0;
                    AnimationNameInAssets = "AnimError.json";
                    ShowAnimation = true;
                    QS.SetAnswerWasWrong(QuestionID);

                    // Not awaited: ResetWrong hands control back here at its first await, so the
                    // Selected setter still stores the wrong pick before the reset runs.
                    ResetWrong();
                }

                Items = QS.GetAnswers(QuestionID);
            }
        }

        public double AnimationProgress {
            get => _animationProgress;
            private set => SetProperty(ref _animationProgress, value);
        }

        /// <summary>
        /// True only while neither outcome flag is set; both setters raise its change notification.
        /// </summary>
        public bool AnswersListEnabled => !WrongAnswer && !RightAnswer;
        public bool ShowAnimation
        {
            get => _showAnimation;
            private set => SetProperty(ref _showAnimation, value);
        }

        /// <summary>
        /// Runs 1.5 seconds after a wrong pick. WrongAnswer must be cleared before Selected is set
        /// to null, because the Selected setter returns early while AnswersListEnabled is false; in
        /// the reverse order the selection would stay set.
        /// </summary>
        private async void ResetWrong()
        {
            await Task.Delay(1500);
            ShowAnimation = false;
            WrongAnswer = false;
            Selected = null;
        }

        public Command LoadAnswersCommand { get; }
        public Command HelpCommand { get; }
        public Command AgainCommand { get; }
        public Command EasyCommand { get; }
        public Command HardCommand { get; }
        public Command NeverMoreCommand { get; }
        public Command NextCommand { get; }

        /// <summary>
        /// Every command except LoadAnswersCommand is disabled while busy, and HelpCommand also
        /// needs a non-empty Help link on the loaded question.
        /// </summary>
        public AnswersViewModel()
        {
            HelpCommand = new Command(NavigateToHelp, HasHelpAndIsNotBusy);

            AgainCommand = new Command(SetQuestionAgainAndNavigate, () => IsNotBusy);
            EasyCommand = new Command(SetQuestionEasyAndNavigate, () => IsNotBusy);
            HardCommand = new Command(SetQuestionHardAndNavigate, () => IsNotBusy);
            NeverMoreCommand = new Command(SetQuestionNeverMoreAndNavigate, () => IsNotBusy);
            NextCommand = new Command(UpdateQuestionDynamicOrderAndNavigate, () => IsNotBusy);
            LoadAnswersCommand = new Command(LoadAnswers);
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

        /// <summary>
        /// Until LoadAnswers finishes, _question is the empty initial object. The result becomes
        /// true only once the loaded Help text is non-empty and the ChangeCanExecute call in
        /// LoadAnswers makes the button query it again.
        /// </summary>
        private bool HasHelpAndIsNotBusy()
        {
            var canExecute = false;
            if (!IsBusy)
            {
                canExecute = !string.IsNullOrEmpty(_question?.Help);
            }

            return canExecute;
        }

        private async void SetQuestionAgainAndNavigate()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                QS.SetQuestionStatus(QuestionID, QuestionStatus.Again);
                await NavigateToQuestionOrOverview();
            },
            nameof(SetQuestionAgainAndNavigate));
        }

        private async void SetQuestionEasyAndNavigate()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                QS.SetQuestionStatus(QuestionID, QuestionStatus.Easy);
                await NavigateToQuestionOrOverview();
            },
            nameof(SetQuestionEasyAndNavigate));
        }
        private async void SetQuestionHardAndNavigate()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                QS.SetQuestionStatus(QuestionID, QuestionStatus.Hard);
                await NavigateToQuestionOrOverview();
            },
            nameof(SetQuestionHardAndNavigate));
        }
        /// <summary>
        /// Asks for confirmation first; answering No leaves the status unchanged and stays on this
        /// page.
        /// </summary>
        private async void SetQuestionNeverMoreAndNavigate()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                if (await Shell.Current.DisplayAlert(AppResources.Alert, AppResources.SetQuestionNeverMore, AppResources.Yes, AppResources.No))
                {
                    QS.SetQuestionStatus(QuestionID, QuestionStatus.NeverMore);
                    await NavigateToQuestionOrOverview();
                }
            },
            nameof(SetQuestionNeverMoreAndNavigate));
        }

        /// <summary>
        /// Used by the Next button in repeat mode instead of a status change.
        /// </summary>
        private async void UpdateQuestionDynamicOrderAndNavigate()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                QS.IncQuestionDynamicOrder(QuestionID);
                await NavigateToQuestionOrOverview();
            },
            nameof(UpdateQuestionDynamicOrderAndNavigate));
        }

        /// <summary>
        /// Asks QS for the next id according to Mode, with -1 meaning none is left. With none left,
        /// Quiz goes to the learn tab and repeat mode to the repeat tab, passing finished=True;
        /// otherwise QuestionPage opens for that id. Any other Mode keeps id at -1 and matches
        /// neither tab branch, so nothing navigates.
        /// </summary>
        private async Task NavigateToQuestionOrOverview()
        {
            long id = -1;
            if (Mode == QuizMode.Quiz)
            {
                id = QS.GetNextQuestionId();
            }
            else if (Mode == QuizMode.RepeatHardQuestions)
            {
                id = QS.GetNextHardQuestionId();
            }

            if (id == -1)
            {
                // Keine Fragen mehr vorhanden, zur Übersichtseite navigieren

                if (Mode == QuizMode.Quiz)
                {
                    await Shell.Current.GoToAsync($"//Main/tabLearn?finished={true}");
                }
                else if (Mode == QuizMode.RepeatHardQuestions)
                {
                    await Shell.Current.GoToAsync($"//Main/tabRepeat?finished={true}");
                }
            }
            else
            {
                await Shell.Current.GoToAsync($"//Main/QuestionPage?id={id}");
            }
        }

        /// <summary>
        /// The reads and the awaited base Load run inside Task.Run, off the calling thread.
        /// HelpCommand.ChangeCanExecute is called only after ExecuteIfNotBusyAsync returns, so the
        /// Help button reflects the newly loaded question.
        /// </summary>
        private async void LoadAnswers()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                await Task.Run(async () =>
                {
                    Items = QS.GetAnswers(QuestionID);
                    _question = QS.GetQuestion(QuestionID);
                    Text = _question.QuestionText ?? string.Empty;
                    SetTitle(_question.GroupId);
                    
                    await Load();
                });
            },
            nameof(LoadAnswers));

            HelpCommand.ChangeCanExecute();
        }
    }
}
