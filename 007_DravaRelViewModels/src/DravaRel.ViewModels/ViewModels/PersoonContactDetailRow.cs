/*
 * One key/value line of a person's contact details. It can be tapped when its value looks like a
 * phone number or an e-mail address, which opens the dialer or an e-mail composer. The constructor
 * classifies the value once. SelectedCommand then runs OnClicked, which marks the row busy and so
 * disables the command through its can-execute check, starts the matching platform action, and
 * clears the busy flag on the main thread when that action ends. A FeatureNotSupportedException is
 * shown as an alert, and other errors go through the shared default error handling.
 */
using DravaRel.Models;
using DravaRel.Models.Extensions;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Xamarin.Essentials;
using static DravaRel.ViewModels.Commands;

namespace DravaRel.ViewModels
{
    /// <summary>
    /// Represents a row in <see cref="PersoonContactDetailsView"/>
    /// </summary>
    public class PersoonContactDetailRow : INotifyPropertyChanged
    {
        public enum Type
        {
            /// <summary>
            /// Results in giving the key more whitespace around it.
            /// </summary>
            Title,

            /// <summary>
            /// Used to insert additional whitespace above a <see cref="Title" />
            /// </summary>
            Whitespace,

            /// <summary>
            /// Results in having a 1px wide line colored with the default BoxView color.
            /// </summary>
            Spacer,

            /// <summary>
            /// Used for text items that has no other formatting.
            /// </summary>
            Text
        }
        private enum ClickType
        {
            Email,
            Tel
        }

        private readonly IServices services;
        private bool _isBusy;
        /// <summary>
        /// Null when the value is neither a phone number nor an e-mail address. It decides both
        /// IsClickable and what OnClicked does.
        /// </summary>
        readonly ClickType? clickType;
        /// <summary>
        /// Matches values made only of digits, spaces and hyphens. For example, "06 12-34" matches,
        /// but "+31 6" does not, because '+' is not allowed.
        /// </summary>
        static Regex telefoonRegex = new Regex("^[0-9 -]+$", RegexOptions.Compiled);

        public PersoonContactDetailRow(IServices services, string key, string value, Type template = Type.Text, string automationId = "Entry")
        {
            Key = key;
            // Null is stored as empty, so IsVisble and the click checks always work on a non-null
            // string.
            Value = value ?? string.Empty;
            Template = template;

            this.services = services;

            // The two checks exclude each other: the phone pattern allows no '@', which the e-mail
            // check requires.
            clickType = IsTel(Value) ?? IsEmail(Value);

            AutomationId = key + " " + automationId;

            IsClickable = clickType.HasValue;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Key { get; }
        public string Value { get; }
        public Type Template { get; }

        /// <summary>
        /// Do emailing or calling when clicked.
        /// </summary>
        public bool IsClickable { get; }

        /// <summary>
        /// A unique identifier that can be used for UI Tests.
        /// </summary>
        public string AutomationId { get; }

        /// <summary>
        /// Invisible if the value is not filled.
        /// </summary>
        public bool IsVisble => !string.IsNullOrWhiteSpace(Value) || Template != Type.Text;

        /// <summary>
        /// The can-execute check reads IsBusy. The IsBusy setter raises SelectedCommand so the view
        /// fetches the command again and re-evaluates !IsBusy.
        /// </summary>
        public ICommand SelectedCommand => GetLogCommand(() => OnClicked(), () => !IsBusy, nameof(SelectedCommand));

        private bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value) return;
                _isBusy = value;
                OnPropertyChanged(nameof(SelectedCommand));
                OnPropertyChanged();
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// E-mail detection only looks for an '@' anywhere in a non-blank value, so "a@b" counts.
        /// </summary>
        private static ClickType? IsEmail(string value) => string.IsNullOrWhiteSpace(value) || !value.Contains('@') ? default(ClickType?) : ClickType.Email;
        private static ClickType? IsTel(string value) => string.IsNullOrWhiteSpace(value) || !telefoonRegex.IsMatch(value) ? default(ClickType?) : ClickType.Tel;

        private IObservable<Unit> OnClicked()
        {
            IsBusy = true;
            // With no click type this completes at once and does nothing. The row only presents
            // itself as clickable when a type was found.
            IObservable<Unit> observable = clickType == ClickType.Email ? SendEmail(Value) : clickType == ClickType.Tel ? Call(Value) : Observable.Empty<Unit>();
            // The finally step sits on the inner sequence, so busy is cleared on success, on error
            // or on completion. FeatureNotSupportedException is caught before the generic handler
            // so that it gets its own alert.
            return observable.FinallyOnMainThread(() => IsBusy = false).Catch((FeatureNotSupportedException exception) => HandleFeatureNotSupported(exception)).CatchDefaultOnError(services);
        }

        /// <summary>
        /// Both platform actions are started on the ReactiveUI main-thread scheduler.
        /// </summary>
        private IObservable<Unit> SendEmail(string emailAddress) => Observable.StartAsync(() => Email.ComposeAsync(new EmailMessage
        {
            To = new List<string>() { emailAddress }
        }), ReactiveUI.RxApp.MainThreadScheduler);

        private IObservable<Unit> Call(string number) => Observable.Start(() => PhoneDialer.Open(number), ReactiveUI.RxApp.MainThreadScheduler);

        /// <summary>
        /// Shows the localized not-supported message with a single OK button.
        /// </summary>
        private IObservable<Unit> HandleFeatureNotSupported(Exception exception) => Observable.StartAsync(() => services.UI.DialogService.DisplayAlertAsync(() => AppResources.FeatureNotSupported, null, () => AppResources.ButtonOk));
    }
}
