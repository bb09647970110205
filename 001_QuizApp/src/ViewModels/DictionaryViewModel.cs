/*
 * Lists dictionary groups from the question store and opens an item's help link when it is tapped.
 * Typing into Filter runs SearchCommand at once, which replaces DictionaryItems with the matches.
 * Load does the same with the current filter and also refreshes the pro-version flag. Selected
 * serves only as a tap trigger: it opens help and is then reset to null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

using QuizApp.Models;
using QuizApp.ViewModels.Base;

namespace QuizApp.ViewModels
{
    internal class DictionaryViewModel : BaseViewModel
    {
        private List<DictionaryGroup> _dictionaryItems = new List<DictionaryGroup>();
        private string _filter = "";
        private DictionaryItem? _selected;

        public ICommand HelpCommand { get; }
        public ICommand SettingsCommand { get; }
        public ICommand LoadCommand { get; }

        /// <summary>
        /// Each change searches immediately with the new text, with no delay between keystrokes.
        /// </summary>
        public string Filter
        {
            get => _filter;
            set
            {
                SetProperty(ref _filter, value);
                SearchCommand.Execute(_filter);
            }
        }
        /// <summary>
        /// A new Command is built on each read. The query goes to QS with % on both sides, so "cat"
        /// becomes "%cat%", while a null or empty query becomes a single "%".
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return new Command<string>(async (query) =>
                {
                    await ExecuteIfNotBusyAsync(() =>
                    {
                        var actualQuery = string.IsNullOrEmpty(query) ? "%" : $"%{query}%";

                        DictionaryItems = QS.GetDictionaryItems(actualQuery);

                        return Task.CompletedTask;
                    },
                    nameof(SearchCommand));
                });
            }
        }

        public DictionaryViewModel()
        {
            HelpCommand = new Command(NavigateToHelp, HasHelpAndIsNotBusy);
            SettingsCommand = new Command(NavigateToSettings, () => IsNotBusy);
            LoadCommand = new Command(Load);
        }

        private async void NavigateToHelp()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                await Browser.OpenAsync(_selected?.Help);
                await Task.Delay(1000);
            },
            nameof(NavigateToHelp));
        }

        private async void NavigateToSettings()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                await Shell.Current.GoToAsync("SettingsPage");
            },
            nameof(NavigateToSettings));
        }

        /// <summary>
        /// False while busy or when no selected item has a non-empty Help link.
        /// </summary>
        private bool HasHelpAndIsNotBusy()
        {
            var canExecute = false;
            if (!IsBusy)
            {
                canExecute = !string.IsNullOrEmpty(_selected?.Help);
            }

            return canExecute;
        }

        /// <summary>
        /// Stores the tapped item, opens its help when HelpCommand allows it, and then sets the
        /// selection back to null. This leaves no selected row, so tapping the same item again sets
        /// a new value.
        /// </summary>
        public DictionaryItem? Selected
        {
            get => _selected;
            set
            {
                SetProperty(ref _selected, value);
                _selected = value;
                if (HelpCommand.CanExecute(null))
                {
                    HelpCommand.Execute(null);
                }
                SetProperty(ref _selected, null);
            }
        }

        /// <summary>
        /// Fetches items for the current _filter wrapped in %, then rechecks the purchase and
        /// copies WasProVersionPurchased into IsProVersion.
        /// </summary>
        private async void Load()
        {
            await ExecuteIfNotBusyAsync(async () =>
            {
                DictionaryItems = QS.GetDictionaryItems($"%{_filter}%");
                await InAppBilling.CheckProVersionWasPurchased(false);
                IsProVersion = InAppBilling.WasProVersionPurchased;
            },
            nameof(Load));
        }

        public List<DictionaryGroup> DictionaryItems 
        {
            get => _dictionaryItems;
            set
            {
                SetProperty(ref _dictionaryItems, value);
            }
        }
    }
}
