/*
 * Feeds the learning overview page. LoadOverview refreshes the pro flag, imports new questions,
 * resets Mode to Quiz, and fills today's and total counts plus the chart series from QS.
 * StartLearning looks for the next question id; when none is left it reports that nothing remains,
 * offers pro users a higher daily limit, or tells other users that only pro can raise it. When an
 * id is found, it opens QuestionPage in Quiz mode and may refresh the daily image.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Syncfusion.SfChart.XForms;

using QuizApp.Models;
using QuizApp.Resources.Strings;
using QuizApp.Services;
using QuizApp.ViewModels.Base;

namespace QuizApp.ViewModels
{
    internal class QuestionsOverviewViewModel : BaseQuestionViewModel
    {
        /// <summary>
        /// Both services are resolved from DependencyService when the view model is constructed.
        /// </summary>
        private readonly DailyImage _di = DependencyService.Get<DailyImage>();
        private readonly IAudioPlayer _audioPlayer = DependencyService.Get<IAudioPlayer>();

        private double _totalQuestionsCount = 0;
        private double _totalRemainingQuestionsCount = 0;
        private double _totalVisitedQuestionsCount = 0;
        private double _answersCount = 0;
        private bool _imageIsVisible;

        /// <summary>
        /// These stay empty arrays until LoadOverview copies the series from QS.GetChartData.
        /// </summary>
        private ChartDataPoint[] _easyCounts = new ChartDataPoint[0];
        private ChartDataPoint[] _hardCounts = new ChartDataPoint[0];
        private ChartDataPoint[] _neverMoreCounts = new ChartDataPoint[0];
        private ChartDataPoint[] _allCounts = new ChartDataPoint[0];

        public double TotalQuestionsCount
        {
            get => _totalQuestionsCount;
            private set => SetProperty(ref _totalQuestionsCount, value);
        }
        public double TotalRemainingQuestionsCount
        {
            get => _totalRemainingQuestionsCount;
            private set => SetProperty(ref _totalRemainingQuestionsCount, value);
        }
        public double TotalVisitedQuestionsCount
        {
            get => _totalVisitedQuestionsCount;
            private set => SetProperty(ref _totalVisitedQuestionsCount, value);
        }
        public double AnswersCount
        {
            get => _answersCount;
            private set => SetProperty(ref _answersCount, value);
        }
        /// <summary>
        /// Public setter: if this is true when LoadOverview runs, that load plays applause and
        /// clears it.
        /// </summary>
        public bool ImageIsVisible
        {
            get => _imageIsVisible;
            set
            {
                SetProperty(ref _imageIsVisible, value);
            }
        }

        public ChartDataPoint[] EasyCounts
        {
            get => _easyCounts;
            set => SetProperty(ref _easyCounts, value);
        }
        public ChartDataPoint[] HardCounts
        {
            get => _hardCounts;
            set => SetProperty(ref _hardCounts, value);
        }
        public ChartDataPoint[] NeverMoreCounts
        {
            get => _neverMoreCounts;
            set => SetProperty(ref _neverMoreCounts, value);
        }
        public ChartDataPoint[] AllCounts
        {
            get => _allCounts;
            set => SetProperty(ref _allCounts, value);
        }

        public ICommand LoadOverviewCommand { get; }
        public ICommand StartLearningCommand { get; }
        public ICommand SettingsCommand { get; }

        public QuestionsOverviewViewModel()
        {
            LoadOverviewCommand = new Command(LoadOverview);
            StartLearningCommand = new Command(StartLearning, () => IsNotBusy);
            SettingsCommand = new Command(NavigateToSettings, () => IsNotBusy);
        }

        private async void StartLearning()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                var questionLimitWasIncrased = false;
                // -1 means QS has no next question. If today's remaining count is 0, an info alert
                // shows and nothing else happens. A pro user is asked to raise the limit and, on
                // Yes, the lookup is retried once. Any other user gets an info alert that only pro
                // can raise the limit, and no navigation follows.
                var nextId = QS.GetNextQuestionId();
                if (nextId == -1)
                {
                    if (QS.GetTodaysRemainingQuestionsCount() == 0)
                    {
                        await Shell.Current.DisplayAlert(AppResources.Info, AppResources.NoQuestionsToAnswer, AppResources.Ok);
                        return;
                    }

                    if (InAppBilling.WasProVersionPurchased)
                    {
                        if (await Shell.Current.DisplayAlert(
                            AppResources.Alert, AppResources.IncreaseDailyLimitQuestion, AppResources.Yes, AppResources.No))
                        {
                            // Remembered so that the daily image is refreshed after navigating.
                            questionLimitWasIncrased = true;
                            QS.UpdateQuestionsLimit();
                            nextId = QS.GetNextQuestionId();
                            if (nextId == -1)
                            {
                                await Shell.Current.DisplayAlert(AppResources.Info, AppResources.NoQuestionsToAnswer, AppResources.Ok);
                            }
                        }
                    }
                    else
                    {
                        await Shell.Current.DisplayAlert(AppResources.Info, AppResources.OnlyProVersionCanIncreaseDailyLimit, AppResources.Ok);
                    }
                }

                // A valid id reaches here either directly or after the limit was raised; every
                // other path leaves nextId at -1.
                if (nextId != -1)
                {
                    ImageIsVisible = false;
                    await Shell.Current.GoToAsync($"QuestionPage?id={nextId}&mode={QuizMode.Quiz}");
                    // Refreshes the image when the current one is no longer valid or the daily
                    // limit was just raised.
                    if (!_di.IsValid | questionLimitWasIncrased)
                    {
                        _di.Refresh();
                    }
                }
            },
            nameof(StartLearning));
        }

        /// <summary>
        /// All loading runs inside Task.Run, off the calling thread.
        /// </summary>
        private async void LoadOverview()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                await Task.Run(async () =>
                {
                    await InAppBilling.CheckProVersionWasPurchased(false);
                    IsProVersion = InAppBilling.WasProVersionPurchased;

                    // New questions are imported before any count is read, so the totals include
                    // them.
                    QS.TryLoadNewQuestionsFromAssets();
                    // Sets Mode back to Quiz whatever it was before, so learning started from this
                    // page runs as a quiz.
                    Mode = QuizMode.Quiz;

                    AnsweredCount = QS.GetTodayAnsweredQuestionsCount();
                    TotalQuestionsCount = QS.GetQuestionsCount();
                    TotalVisitedQuestionsCount = QS.GetVisitedQuestionsCount();
                    // Example: 120 questions with 45 visited leave 75 remaining.
                    TotalRemainingQuestionsCount = TotalQuestionsCount - TotalVisitedQuestionsCount;
                    AnswersCount = QS.GetAnswersCount();

                    // Plays the applause once and clears the flag, so a later reload stays quiet.
                    if (ImageIsVisible)
                    {
                        _audioPlayer.PlayAudioFile("Applause.mp3");
                        ImageIsVisible = false;
                    }

                    var chartData = QS.GetChartData();
                    AllCounts = chartData.AllCounts;
                    EasyCounts = chartData.EasyCounts;
                    HardCounts = chartData.HardCounts;
                    NeverMoreCounts = chartData.NeverMoreCounts;
                });
            },
            nameof(LoadOverview));
        }

        private async void NavigateToSettings()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                await Shell.Current.GoToAsync("SettingsPage");
            },
            nameof(NavigateToSettings));
        }
    }
}
