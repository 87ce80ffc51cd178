/*
 * Shows the study guides (Studiewijzers) linked to one appointment (Afspraak) and navigates to a
 * chosen guide's parts. Two entry points fill the list. Initialize uses the Studiewijzers already
 * carried on the appointment. InitializeAsync fetches the list from the provider for the person id
 * in HuidigKindPersoonId and the appointment's id. Both paths go through FillCollection, which
 * sorts by title and replaces the collection contents. NoData and LastSynchronized are computed
 * from the collection on each read, so their change notifications are raised by hand.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Enums;
using Magister.Core.Helper;
using Magister.Core.Interfaces;
using Magister.Core.ObservableCollection;
using Magister.Core.ViewModels.Base;
using Xamarin.Forms;

namespace Magister.Core.ViewModels
{
    public class AfspraakStudiewijzersViewModel : BaseViewModel
    {
        private readonly IStudiewijzersProvider studiewijzerProvider;
        private readonly IUserContextService userContextService;
        private ICommand navigateToOnderdelenCommand;

        private MagisterObservableCollection<Studiewijzer> studiewijzers;
        public MagisterObservableCollection<Studiewijzer> Studiewijzers
        {
            get
            {
                return studiewijzers;
            }
            set
            {
                // Assigning the same instance does nothing. A new instance also raises NoData,
                // LastSynchronized and LastSynchronizedDisplay, because all three read from it.
                if (Equals(Studiewijzers, value))
                {
                    return;
                }

                studiewijzers = value;
                OnPropertyChanged(nameof(NoData));
                OnPropertyChanged(nameof(LastSynchronized));
                OnPropertyChanged(nameof(LastSynchronizedDisplay));
                OnPropertyChanged();
            }
        }

        private Afspraak afspraak;
        public Afspraak Afspraak
        {
            get
            {
                return afspraak;
            }
            private set
            {
                if (Equals(afspraak, value))
                {
                    return;
                }

                afspraak = value;
                OnPropertyChanged();
            }
        }

        public bool NoData
        {
            get
            {
                // The constructor sets an empty collection, so before any fill this reads as true
                // rather than failing on null.
                return !Studiewijzers.Any();
            }
        }

        public DateTime LastSynchronized
        {
            get
            {
                // With no items, the time is DateTime.Now when connected and DateTime.MinValue
                // when offline. Otherwise the oldest sync time among the items is reported: items
                // synced at 09:30 and 10:15 give 09:30.
                if (!Studiewijzers.Any())
                {
                    return IsConnected ? DateTime.Now : DateTime.MinValue;
                }

                return Studiewijzers.Min(item => item.LastSynchronized);
            }
        }

        public string LastSynchronizedDisplay
        {
            get
            {
                return CalendarHelper.FormatLastSynchronized(LastSynchronized);
            }
        }

        public ICommand NavigateToOnderdelenCommand
        {
            get
            {
                // Created on first read and reused afterwards. The command parameter must be the
                // tapped Studiewijzer, and its Id becomes the navigation parameter for the
                // StudiewijzerOnderdelen page.
                return navigateToOnderdelenCommand ?? (navigateToOnderdelenCommand = new Command<Studiewijzer>(parameter => NavigationService.NavigateToPageAsync(Pages.StudiewijzerOnderdelen, parameter.Id)));
            }
        }

        public AfspraakStudiewijzersViewModel(IStudiewijzersProvider studiewijzerProvider, IUserContextService userContextService)
        {
            PageTitle = "Studiewijzers";
            this.studiewijzerProvider = studiewijzerProvider ?? throw new ArgumentNullException();
            this.userContextService = userContextService ?? throw new ArgumentNullException();
            // Goes through the setter, so bindings see an empty list and NoData true from the
            // start.
            Studiewijzers = new MagisterObservableCollection<Studiewijzer>();
        }

        public override async Task InitializeAsync(object parameter)
        {
            // A null parameter also fails the type test and throws ArgumentException.
            if (!(parameter is Afspraak))
            {
                throw new ArgumentException();
            }

            Afspraak = parameter as Afspraak;

            // The provider task is handed to HandleProviderCallExceptions along with the dialog,
            // account, authentication and user-context services, and the result is awaited before
            // filling. FillCollection ignores a null result, so in that case the list keeps what
            // it already held.
            FillCollection(
                await
                    ServiceCallHelper.HandleProviderCallExceptions(
                        studiewijzerProvider.GetStudiewijzersByAfspraakIdAsync(
                            userContextService.HuidigKindPersoonId,
                            Afspraak.AfspraakId),
                        DialogService,
                        UserAccountsProvider,
                        AuthenticateService,
                        userContextService));
        }

        public override void Initialize(object parameter)
        {
            // Unlike InitializeAsync, this calls the base implementation first and only then
            // validates the parameter.
            base.Initialize(parameter);

            if (!(parameter is Afspraak))
            {
                throw new ArgumentException();
            }

            Afspraak = parameter as Afspraak;

            GetAfspraakStudiewijzersFromCache();
        }

        private void FillCollection(System.Collections.Generic.List<Studiewijzer> studiewijzers)
        {
            if (studiewijzers == null)
            {
                return;
            }

            // ReplaceRange swaps all contents in one step on the existing collection. Because the
            // Studiewijzers setter is not involved, its notifications do not fire, and NoData and
            // LastSynchronizedDisplay are raised here instead.
            Studiewijzers.ReplaceRange(studiewijzers.OrderBy(sw => sw.Titel).ToList());
            RaisePropertyChanged(() => NoData);
            RaisePropertyChanged(() => LastSynchronizedDisplay);
        }

        private void GetAfspraakStudiewijzersFromCache()
        {
            // When either the appointment or its Studiewijzers list is null, nothing is filled and
            // the collection keeps its previous contents.
            if (Afspraak != null && Afspraak.Studiewijzers != null)
            {
                FillCollection(Afspraak.Studiewijzers);
            }
        }
    }
}
