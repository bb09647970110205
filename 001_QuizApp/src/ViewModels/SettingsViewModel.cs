/*
 * Exposes user settings, each read and written straight through the Settings service on every
 * access. Users without the pro purchase are limited on the daily goal and the starting level.
 * Such changes are rolled back, an alert is shown, and a change notice makes the bound control
 * show the stored value again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using QuizApp.Models;
using QuizApp.Services;
using QuizApp.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using QuizApp.Resources.Strings;

namespace QuizApp.ViewModels
{
    internal class SettingsViewModel : BaseViewModel
    {
        public ICommand ResetBuyProCommand { get; }

        readonly Settings _settings = DependencyService.Get<Settings>();
        readonly QuestionsStore _qs = DependencyService.Get<QuestionsStore>();
        readonly InAppBilling _inAppBilling = DependencyService.Get<InAppBilling>();
        readonly ThemeService _ts = new ThemeService();

        public SettingsViewModel()
        {
            ResetBuyProCommand = new Command(ResetBuyPro);
        }

        #region Properties

        public string DailyLimit
        {
            get => _settings.Get<int>("Settings_DailyQuestionsGoal", 20).ToString();
            set
            {
                string limit = _settings.Get<int>("Settings_DailyQuestionsGoal", 20).ToString();
                // The text is compared with the stored goal first, so re-entering the same number
                // does nothing.
                if (value == limit)
                {
                    return;
                }

                if (int.TryParse(value, out var limitInt))
                {
                    // Without pro, anything above 20 is replaced by 20: entering "30" stores 20,
                    // shows an alert and re-raises the notice so the field displays 20.
                    if (limitInt > 20 && !InAppBilling.WasProVersionPurchased)
                    {
                        _settings.Set("Settings_DailyQuestionsGoal", 20);

                        Shell.Current.DisplayAlert(
                            AppResources.Alert,
                            AppResources.PleaseBuyAPro,
                            AppResources.Ok);

                        OnPropertyChanged(nameof(DailyLimit));
                    }
                    else
                    {
                        _settings.Set("Settings_DailyQuestionsGoal", limitInt);
                    }
                }
                else
                {
                    // Text that is not an integer, such as an empty field, also resets the goal to
                    // 20.
                    _settings.Set("Settings_DailyQuestionsGoal", 20);
                }

                // Runs after every stored change, including the fallbacks to 20, so the store
                // picks up the new goal.
                _qs.NextQuestionIdGeneratorUpdateLimit();
            }
        }

        bool _resetStatistics;
        public bool ResetStatistics
        {
            get => _resetStatistics;
            set
            {
                SetProperty(ref _resetStatistics, value);
                if (value)
                {
                    // Only switching to true asks for confirmation; the task is not awaited.
                    ResetStatisticsAsync();
                }
            }
        }

        async Task ResetStatisticsAsync()
        {
            if (!await Shell.Current.DisplayAlert(AppResources.Alert, AppResources.YourProgressWillBeLost, AppResources.Yes,
                AppResources.No))
            {
                // Declining flips the switch back to false, which raises its change notice;
                // confirming leaves it true.
                ResetStatistics = false;
                return;
            }

            _qs.ResetQuestionsStatistics();
        }

        public void ResetBuyPro()
        {
            _inAppBilling.ResetBuyPro();
        }

        public int Theme
        {
            get => _settings.Get<int>("Settings_Theme", 0);
            set
            {
                if (value == _settings.Get<int>("Settings_Theme", 0))
                {
                    return;
                }

                _settings.Set("Settings_Theme", value);

                _ts.SetAppTheme();
            }
        }

        public List<string> Themes => _ts.Themes;

        public int SelectedNiveau
        {
            get
            {
                var selectedNiveauGroup = _settings.Get<long>("Settings_TestFromNiveau", 0);
                // Maps the stored group id to its position in Niveaus; IndexOf gives -1 when no
                // group has that id.
                return Niveaus.IndexOf(_ => _.Id == selectedNiveauGroup);
            }
            set
            {
                var selectedNiveauGroup = _settings.Get<long>("Settings_TestFromNiveau", 0);
                if (Niveaus[value].Id == selectedNiveauGroup)
                {
                    return;
                }

                // Without pro the setting returns to 0, and the notice makes the picker show the
                // stored choice again.
                if (!InAppBilling.WasProVersionPurchased)
                {
                    _settings.Set("Settings_TestFromNiveau", 0);

                    Shell.Current.DisplayAlert(
                        AppResources.Alert,
                        AppResources.PleaseBuyAPro,
                        AppResources.Ok);

                    OnPropertyChanged(nameof(SelectedNiveau));
                }
                else
                {
                    _settings.Set("Settings_TestFromNiveau", Niveaus[value].Id);

                    // Question metadata is reloaded because the stored starting group changed.
                    _qs.ReloadQuestionsMetadata();
                }
            }
        }

        /// <summary>
        /// Rebuilt from the store on each access and ordered by Id, so the getter and setter index
        /// the same order.
        /// </summary>
        public QuestionGroup[] Niveaus => _qs.GetGroups().OrderBy(_ => _.Id).ToArray();

        #endregion
    }
}
