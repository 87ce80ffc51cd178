/*
 * Searches contacts as the user types and hands the chosen contact back to the previous page
 * through the messenger. Setting SearchValue to a new non-empty value starts Search. Search clears
 * the list below three characters, and otherwise asks the provider for contacts of type TypeZoeken
 * that match the text, replacing the list with the result. Picking a contact sends it under
 * MESSAGE_CONTACT_ADDED and navigates back. The refresh and async init overrides do nothing, so
 * the list only changes through searching and Initialize.
 */
using Magister.Api.Enum;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Interfaces;
using Magister.Core.ViewModels.Base;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Magister.Core.ViewModels
{
    public class ContactZoekenViewModel : ViewModelCollection<Contact>, IInitializable
    {
        /// <summary>
        /// Message name sent with the picked Contact as payload.
        /// </summary>
        public static string MESSAGE_CONTACT_ADDED = nameof(ContactZoekenViewModel) + ".ContactAdded";
        /// <summary>
        /// Minimum number of characters before the provider is queried.
        /// </summary>
        private const int SEARCH_LENGTH = 3;
        private ICommand annulerenCommand;
        private string _searchValue;

        protected override string OriginId => typeof(ContactZoekenViewModel).Name;

        public ICommand AnnulerenCommand
        {
            get
            {
				return annulerenCommand ?? (annulerenCommand = new Command(async () =>
				{
					await navigationService.NavigateBackAsync();
				}));
            }
        }

        private readonly IContactProvider contactProvider;
        private readonly IMessengerService messengerService;

        public ContactZoekenViewModel(IContactProvider contactProvider, IMessengerService messengerService)
        {
            this.contactProvider = contactProvider ?? throw new ArgumentNullException(nameof(contactProvider));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
        }

        private string _typeZoeken;
        public string TypeZoeken
        {
            get => _typeZoeken;
            set
            {
                if (string.Equals(_typeZoeken, value, StringComparison.Ordinal)) return;
                _typeZoeken = value;
                RaisePropertyChanged(nameof(TypeZoeken));
            }
        }

        public string SearchValue
        {
            get { return _searchValue; }
            set
            {
                if (string.Equals(_searchValue, value, StringComparison.Ordinal)) return;
                // Null or empty input is stored as "" and no search runs, so the list is not
                // cleared at this point.
                if (string.IsNullOrEmpty(value))
                {
                    _searchValue = "";
                    RaisePropertyChanged(nameof(SearchValue));
                }
                else if (_searchValue != value)
                {
                    _searchValue = value;
                    RaisePropertyChanged(nameof(SearchValue));
                    Search();
                }
            }
        }

        public async Task Search()
        {
            if (_searchValue == null)
            {
                Collection.Clear();
                return;
            }

            // For example, "ab" clears the list, while "abc" queries the provider.
            if (_searchValue.Length < SEARCH_LENGTH)
            {
                Collection.Clear();
            }
            else if (_searchValue.Length >= SEARCH_LENGTH)
            {
                SearchContactsAsync(_searchValue);
            }
        }

        public void OnContactSelected(Contact contact)
        {
            messengerService.Send(this, MESSAGE_CONTACT_ADDED, contact);
			navigationService.NavigateBackAsync();
        }

        private async Task SearchContactsAsync(string filter)
        {
            var res = await TryApiCall(async () =>
            {
                // Always queries the external source for the current child, passing TypeZoeken as
                // it is.
                var result =
                    await contactProvider.GetContactenAsync(TypeZoeken, filter, Source.External,
                        UserContextService.HuidigKindPersoonId);

                // Each result replaces the previous list completely.
                Collection.ReplaceRange(result);
            });

            await HandleApiErrorResult(res);
        }

        public override Task RefreshDataAsync()
        {
            return Task.FromResult(0);
        }

        public override Task GetDataExternalAsync()
        {
            return Task.FromResult(0);
        }

        public Task InitializeAsync(object parameter)
        {
            return Task.FromResult(0);
        }

        public void Initialize(object parameter)
        {
            // Drops results left over from an earlier search.
            Collection.Clear();
        }
    }
}
