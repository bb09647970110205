/*
 * Base view model that supplies injected services and property-change notification. Its busy guard
 * lets only one command body run at a time per view model. Also defines a converter that negates
 * booleans.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using QuizApp.Services;
using Xamarin.Forms;

namespace QuizApp.ViewModels.Base
{
    internal class BaseViewModel : INotifyPropertyChanged
    {
        #region Services

        protected readonly InAppBilling InAppBilling = DependencyService.Get<InAppBilling>();
        protected readonly Logger Logger = DependencyService.Get<Logger>();
        protected readonly QuestionsStore QS = DependencyService.Get<QuestionsStore>();

        #endregion

        #region Properties

        bool _isBusy;

        /// <summary>
        /// Guard flag for ExecuteIfNotBusyAsync: 1 while an action runs, 0 otherwise.
        /// </summary>
        int _inExecute;

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                // IsNotBusy has no setter, so its notice is raised here alongside IsBusy.
                SetProperty(ref _isBusy, value);
                OnPropertyChanged(nameof(IsNotBusy));
            }
        }

        protected bool IsNotBusy => !IsBusy;

        protected async Task ExecuteIfNotBusyAsync(Func<Task> action, [CallerMemberName] string membername = "")
        {
            // A call that arrives while another action runs is dropped, not queued, so a double
            // tap runs the action only once.
            if (Interlocked.CompareExchange(ref _inExecute, 1, 0) != 0)
            {
                return;
            }

            try
            {
                IsBusy = true;

                await action();
            }
            catch (Exception e)
            {
                // Exceptions from the action are logged with the calling member's name and not
                // rethrown, so callers never see them.
                Logger.Log($"{membername}=> {e}");
            }
            finally
            {
                IsBusy = false;
                // Busy state and guard are cleared even when the action throws.
                Interlocked.Exchange(ref _inExecute, 0);
            }
        }

        bool _isProVersion;
        public bool IsProVersion
        {
            get => _isProVersion;
            protected set
            {
                SetProperty(ref _isProVersion, value);
                OnPropertyChanged(nameof(IsLiteVersion));
            }
        }

        public bool IsLiteVersion => !_isProVersion;

        #endregion

        /// <summary>
        /// Returns false and raises nothing when the value equals the current one; otherwise it
        /// stores the value, runs onChanged, then notifies with the caller's property name.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "",
            Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
            {
                return false;
            }

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    public class InverseBoolConverter : IValueConverter
    {
        #region IValueConverter implementation

        /// <summary>
        /// Both directions negate, and a non-bool value makes the cast throw.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }

        #endregion
    }
}
