/*
 * Backs the overview for repeating hard questions. LoadOverview gathers totals and chart series
 * from the question store. StartLearning opens the next hard question in repeat mode, and
 * SettingsCommand opens the settings page. Every command body goes through ExecuteIfNotBusyAsync,
 * so only one runs at a time and its exceptions are logged rather than thrown.
 */
using Syncfusion.SfChart.XForms;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using QuizApp.Models;
using QuizApp.ViewModels.Base;
using Xamarin.Forms;
using QuizApp.Resources.Strings;

namespace QuizApp.ViewModels
{
    internal class RepeatHardQuestionsOverviewViewModel : BaseQuestionViewModel
    {
        /// <summary>
        /// Cleared just before navigating to a question; nothing in this class sets it to true.
        /// </summary>
        public bool Finished { get; set; }

        #region Properties

        double _totalQuestionsCount = 0.0f;
        public double TotalQuestionsCount
        {
            get => _totalQuestionsCount;
            private set => SetProperty(ref _totalQuestionsCount, value);
        }

        double _totalRemainingQuestionsCount = 0.0f;
        public double TotalRemainingQuestionsCount
        {
            get => _totalRemainingQuestionsCount;
            private set => SetProperty(ref _totalRemainingQuestionsCount, value);
        }

        double _totalVisitedQuestionsCount = 0.0f;
        public double TotalVisitedQuestionsCount
        {
            get => _totalVisitedQuestionsCount;
            private set => SetProperty(ref _totalVisitedQuestionsCount, value);
        }

        double _answersCount = 0.0f;
        public double AnswersCount
        {
            get => _answersCount;
            private set => SetProperty(ref _answersCount, value);
        }

        ChartDataPoint[] _easyCounts = new ChartDataPoint[0];
        public ChartDataPoint[] EasyCounts
        {
            get => _easyCounts;
            set => SetProperty(ref _easyCounts, value);
        }

        ChartDataPoint[] _hardCounts = new ChartDataPoint[0];
        public ChartDataPoint[] HardCounts
        {
            get => _hardCounts;
            set => SetProperty(ref _hardCounts, value);
        }

        ChartDataPoint[] _neverMoreCounts = new ChartDataPoint[0];
        public ChartDataPoint[] NeverMoreCounts
        {
            get => _neverMoreCounts;
            set => SetProperty(ref _neverMoreCounts, value);
        }

        ChartDataPoint[] _allCounts = new ChartDataPoint[0];
        public ChartDataPoint[] AllCounts
        {
            get => _allCounts;
            set => SetProperty(ref _allCounts, value);
        }

        #endregion

        #region Commands

        public ICommand LoadOverviewCommand { get; }
        public ICommand StartLearningCommand { get; }
        public ICommand SettingsCommand { get; }

        #endregion

        public RepeatHardQuestionsOverviewViewModel()
        {
            // StartLearning and SettingsCommand can execute only while IsNotBusy; LoadOverview has
            // no such check and relies on the busy guard alone.
            LoadOverviewCommand = new Command(LoadOverview);
            StartLearningCommand = new Command(StartLearning, () => IsNotBusy);
            SettingsCommand = new Command(NavigateToSettings, () => IsNotBusy);
        }

        #region Methods (Private)

        async void StartLearning()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                var id = QS.GetNextHardQuestionId();
                // A result of -1 from the store means no hard question is left, which shows an
                // alert instead of navigating.
                if (id == -1)
                {
                    await Shell.Current.DisplayAlert(AppResources.Info, AppResources.NoQuestionsToRepeat, AppResources.Ok);
                    return;
                }

                if (id != -1)
                {
                    Finished = false;
                    // The route passes the question id and the mode name as query parameters.
                    await Shell.Current.GoToAsync($"QuestionPage?id={id}&mode={QuizMode.RepeatHardQuestions}");
                }
            });
        }

        async void LoadOverview()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                // The store queries run on a thread-pool thread via Task.Run, and the property
                // setters raise their change notices from that thread.
                await Task.Run(async () =>
                {
                    // Mode is set before Load, which chooses its repeat-mode queries by it.
                    Mode = QuizMode.RepeatHardQuestions;

                    // Refreshed before Load, which reads the initial hard-question count to
                    // compute QuestionsCount and AnsweredCount.
                    QS.RefreshHardQuestionsInitialCount();

                    await Load();

                    TotalQuestionsCount = QS.GetQuestionsCount();
                    TotalVisitedQuestionsCount = QS.GetVisitedQuestionsCount();
                    // Remaining is the unvisited part of all questions: 500 total with 120 visited
                    // gives 380.
                    TotalRemainingQuestionsCount = TotalQuestionsCount - TotalVisitedQuestionsCount;
                    AnswersCount = QS.GetAnswersCount();

                    // One store call supplies all four chart series at once.
                    var charts = QS.GetChartData();
                    AllCounts = charts.AllCounts;
                    EasyCounts = charts.EasyCounts;
                    HardCounts = charts.HardCounts;
                    NeverMoreCounts = charts.NeverMoreCounts;
                });
            });
        }

        async void NavigateToSettings()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                await Shell.Current.GoToAsync("SettingsPage");
            });
        }

        #endregion
    }
}
