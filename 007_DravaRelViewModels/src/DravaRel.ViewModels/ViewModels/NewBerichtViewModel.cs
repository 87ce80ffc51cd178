/*
 * View model for composing a new message or a reply: recipients are picked from a paged contact
 * search, attachments are uploaded as soon as they are picked, and the HTML body is edited in a
 * web view that the page wires in through UpdateInhoud and ProcessedHtml. Search text of two or
 * more characters starts a SequentialSearch that goes through searchSubject. OnLoadMore pushes the
 * last result back into the same subject to fetch the next page, and each result is appended to
 * contactenSource, which backs ContactCollection. Initialize fills the fields from the navigation
 * parameters and then snapshots ProcessedHtml into originalParsedInhoud. GoBack compares Inhoud
 * against that snapshot to decide whether to ask before leaving. IsBusy gates every command, and
 * its setter re-raises each command property so bound controls re-query CanExecute.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using DravaRel.Models;
using DravaRel.Models.Entities.Berichten;
using DravaRel.Models.Entities.Contacten;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Extensions;
using DravaRel.Utils;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using DravaRel.ViewModels.ViewModels;
using Plugin.Fingerprint.Abstractions;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DravaRel.ViewModels
{
    public class NewBerichtViewModel : ViewModelBase, IModalViewModel
    {
        /// <summary>
        /// Number of contact groups or persons requested from the model per page of a search.
        /// </summary>
        private const int PageSize = 20;

        /// <summary>
        /// Single entry point for both new searches, built from SearchText, and continuation
        /// requests, re-sent by OnLoadMore. Because one pipeline serves both, a new search can
        /// replace a page that is still loading.
        /// </summary>
        private readonly Subject<SequentialSearch<IContact, ContactGroep, ContactPersoon>> searchSubject;
        private readonly SourceList<IContact> contactenSource;
        /// <summary>
        /// Last result produced by the search pipeline; OnLoadMore re-sends it to ask for the
        /// following page.
        /// </summary>
        private SequentialSearch<IContact, ContactGroep, ContactPersoon> currentSearch;

        /// <summary>
        /// Body HTML as it stood right after Initialize finished; UserChangedInhoud compares
        /// against it.
        /// </summary>
        private string originalParsedInhoud;

        public NewBerichtViewModel(IModel model, IServices services)
            : base(model, services)
        {
            searchSubject = new Subject<SequentialSearch<IContact, ContactGroep, ContactPersoon>>();
            contactenSource = new SourceList<IContact>();
            recipientsCollection = new ObservableCollection<IContact>();
            bestanden = new ObservableCollection<Bestand>();
            // Text shorter than two characters clears the result list and starts no search; for
            // example, "a" only clears, while "ab" emits a new SequentialSearch.
            this.SearchWith(vm => vm.SearchText)
                        .DoWhen(searchText => searchText.Length < 2, _ => contactenSource.Clear())
                        .Where(searchText => searchText.Length > 1)
                        .Select(searchText => new SequentialSearch<IContact, ContactGroep, ContactPersoon>(searchText))
                        .Subscribe(searchSubject)
                        .DisposeWith(Subscriptions);

            // Completed searches are dropped. A continuation is only accepted while not busy, so
            // repeated load-more triggers during a fetch do not start parallel page requests. A
            // new search is always accepted and clears the previous results first.
            searchSubject.Where(search => !search.IsComplete && (search.IsNewSearch || !IsBusy))
                         .DoOnMainThread(_ => IsBusy = true)
                         .DoWhen(search => search.IsNewSearch, _ => contactenSource.Clear())
                         .Select(
                             search =>
                             {
                                 // Only medewerker accounts search contact groups; other accounts
                                 // get an empty group result with a zero first item, so only
                                 // persons are returned.
                                 if (Model.Accounts.ActiveUserAccount.IsMedewerker)
                                 {
                                     return search.PerformSearch(
                                     p => Model.Contacten.GetContactGroepenAsync(p.Item1, PageSize, p.Item2),
                                     p => Model.Contacten.GetContactPersonenAsync(p.Item1, PageSize, p.Item2));
                                 }
                                 else return search.PerformSearch(
                                        p => Task.FromResult((0, new List<ContactGroep>() as IList<ContactGroep>)),
                                        p => Model.Contacten.GetContactPersonenAsync(p.Item1, PageSize, p.Item2));
                             })
                         .Switch()
                         .DoOnMainThread(
                             async searchResult =>
                                 {
                                     // Stored before the error check, so a later load-more
                                     // continues from this result even when it carries an
                                     // exception.
                                     currentSearch = searchResult;

                                    if (searchResult.Exception == null)
                                    {
                                         // Get next contacten
                                         contactenSource.Edit(currentContacten =>
                                         {
                                             // The result enumerates every contact found so far,
                                             // so skipping the number already in the list appends
                                             // only the new page; for example, 20 listed and 40 in
                                             // the result adds items 21 to 40.
                                             currentContacten.AddRange(
                                                 ((IEnumerable<IContact>)searchResult).Skip(currentContacten.Count));
                                         });
                                    }
                                    else
                                    {
                                        // On failure the list stays as it was and the exception
                                        // goes to the shared default error handler.
                                        await this.Services.DefaultOnErrorAsync()(searchResult.Exception);
                                    }
                                 })
                         .Do(_ => Device.BeginInvokeOnMainThread(() => IsBusy = false))
                         .Subscribe()
                         .DisposeWith(Subscriptions);

            ReadOnlyObservableCollection<IContact> contactCollection;
            // Exposes contactenSource to the UI as a read-only bound collection and loads photos
            // for newly added items.
            contactenSource.Connect()
                .Bind(out contactCollection)
                .OnItemsAdded(
                    persons =>
                    {
                        // Only Persoon items are extended with a photo; other contact types are
                        // skipped, and failures are only logged.
                        Model.Personen.ExtendPersonsWithFoto(persons.OfType<Persoon>().ToList())
                            .Subscribe(
                                _ =>
                                {
                                },
                                ErrorExtensions.LogOnError());
                    })
                .Subscribe()
                .DisposeWith(Subscriptions);
            // Assigned through the setter so that the change notifications for the collection and
            // the return command are raised.
            this.ContactCollection = contactCollection;

            // Any change to the recipient list re-evaluates CanSendBericht on the main thread.
            RecipientsCollection.ObserveCollectionChanges()
                                .ObserveOn(RxApp.MainThreadScheduler)
                                .Subscribe(_ => RaisePropertyChanged(() => CanSendBericht))
                                .DisposeWith(Subscriptions);
            // Keeps IsConnected in step with the device connectivity through the shared extension.
            this.SetupAndDisposeConnectivity(vm => vm.IsConnected);
        }

        private ReadOnlyObservableCollection<IContact> contactCollection;
    
        public ReadOnlyObservableCollection<IContact> ContactCollection
        {
            get => contactCollection;
            // Also raises AanEntryReturnCommand because that command reads ContactCollection when
            // it executes.
            private set
            {
                if (Equals(ContactCollection, value))
                    return;

                contactCollection = value;

                OnPropertyChanged(nameof(AanEntryReturnCommand));
                OnPropertyChanged(nameof(ContactCollection));
            }
        }

        private ObservableCollection<IContact> recipientsCollection;

        public ObservableCollection<IContact> RecipientsCollection
        {
            get => recipientsCollection;
            // Replacing the list changes what the send, select and return commands see, so all of
            // them are re-raised.
            private set
            {
                if (Equals(RecipientsCollection, value))
                    return;

                recipientsCollection = value;

                OnPropertyChanged(nameof(CanSendBericht));
                OnPropertyChanged(nameof(SendClickCommand));
                OnPropertyChanged(nameof(ContactSelectedCommand));
                OnPropertyChanged(nameof(AanEntryReturnCommand));
                OnPropertyChanged(nameof(RecipientsCollection));
            }
        }

        private ObservableCollection<Bestand> bestanden;

        public ObservableCollection<Bestand> Bestanden
        {
            get => bestanden;
            // HasBestandenSelected depends on the instance, so it is re-raised when the list is
            // replaced.
            private set
            {
                if (Equals(Bestanden, value))
                    return;

                bestanden = value;

                OnPropertyChanged(nameof(HasBestandenSelected));
                OnPropertyChanged(nameof(Bestanden));
            }
        }

       private string searchText;

        public string SearchText
        {
            get => searchText;
            // Ordinal comparison means that a change of letter case alone still counts as a change
            // and re-raises IsSearching.
            set
            {
                if (string.Equals(searchText, value, StringComparison.Ordinal))
                    return;

                searchText = value;

                OnPropertyChanged(nameof(IsSearching));
                OnPropertyChanged(nameof(AanEntryReturnCommand));
                OnPropertyChanged(nameof(SearchText));
            }
        }

        private string title;
        
        public string Title
        {
            get => title;
            private set
            {
                if (string.Equals(title, value, StringComparison.Ordinal))
                    return;
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// True only with at least two characters and a connection; a null SearchText gives false,
        /// because the lifted comparison null &gt; 1 is false.
        /// </summary>
        public bool IsSearching => (SearchText?.Length > 1) && IsConnected;
        
        private bool isConnected;

        public bool IsConnected
        {
            get => isConnected;
            // Internal setter, updated through the connectivity setup in the constructor;
            // IsSearching depends on it.
            internal set
            {
                if (isConnected == value)
                    return;
                isConnected = value;
                OnPropertyChanged(nameof(IsSearching));
                OnPropertyChanged(nameof(IsConnected));
            }
        }

        private string onderwerp;

        public string Onderwerp
        {
            get => onderwerp;
            // A subject is required for sending, so each change re-raises CanSendBericht and the
            // send command.
            set
            {
                if (string.Equals(onderwerp, value, StringComparison.Ordinal))
                    return;

                onderwerp = value;

                OnPropertyChanged(nameof(CanSendBericht));
                OnPropertyChanged(nameof(SendClickCommand));
                OnPropertyChanged(nameof(Onderwerp));
            }
        }

        string inhoud;

        /// <summary>
        /// Body HTML; the reply and signature paths set it, and GoBack compares it with the
        /// snapshot taken after initialization.
        /// </summary>
        public string Inhoud
        {
            get => inhoud;
            set
            {
                if (string.Equals(inhoud, value, StringComparison.Ordinal))
                    return;

                inhoud = value;

                OnPropertyChanged(nameof(Inhoud));
            }
        }

        private string processedHtml;

        /// <summary>
        /// Written from outside this class; Initialize copies its value into originalParsedInhoud
        /// once loading completes.
        /// </summary>
        public string ProcessedHtml
        {
            get => processedHtml;
            set
            {
                if (string.Equals(processedHtml, value, StringComparison.Ordinal))
                    return;

                processedHtml = value;

                OnPropertyChanged(nameof(ProcessedHtml));
            }
        }

        private Func<Task> updateInhoud;

        /// <summary>
        /// Delegate supplied from outside; GoBack and OnSendClicked await it before they read the
        /// body, so any pending editor content is applied first.
        /// </summary>
        public Func<Task> UpdateInhoud
        {
            get => updateInhoud;
            set
            {
                if (Equals(UpdateInhoud, value))
                    return;

                updateInhoud = value;
                OnPropertyChanged(nameof(UpdateInhoud));
            }
        }

        #region Commands

        /// <summary>
        /// Every read builds a new Command, so raising this property makes bindings pick up a fresh
        /// instance. Enter selects the first listed contact if there is one; with no results and an
        /// empty search it keeps focus on the entry.
        /// </summary>
        public ICommand AanEntryReturnCommand =>
            new Command<Entry>(entry =>
            {
                if (ContactCollection.Any())
                {
                    var contact = ContactCollection.First();
                    if (ContactSelectedCommand.CanExecute(contact))
                    {
                        ContactSelectedCommand.Execute(contact);
                    }
                }
                else if (String.IsNullOrWhiteSpace(SearchText))
                {
                    entry?.Focus();
                }
            });

        /// <summary>
        /// Enter in the subject field moves focus to the body web view.
        /// </summary>
        public ICommand OnderwerpEntryReturnCommand =>
            new Command<WebView>(webview =>
            {
                webview?.Focus();
            });

        /// <summary>
        /// Each of these commands is disabled while IsBusy, so navigation, sending and uploads
        /// cannot overlap.
        /// </summary>
        public ICommand CancelClickCommand => Commands.GetLogCommand(async () => await GoBack(), () => !IsBusy);

        public ICommand SendClickCommand => Commands.GetLogCommand(async () => await OnSendClicked(), () => CanSendBericht && !IsBusy);
        
        /// <summary>
        /// Receives whether the list is scrolled to the bottom; only then is another page
        /// requested.
        /// </summary>
        public ICommand LoadMoreCommand => Commands.GetLogCommand<bool>(atBottom => OnLoadMore(atBottom), _ => !IsBusy);

        public ICommand NewBestandCommand => Commands.GetLogCommand(async () => await AddNewBestand(), () => !IsBusy);
        
        public ICommand NavigateToBestandenCommand => Commands.GetLogCommand(async () => await OnBijlagenPressed(), () => !IsBusy);
        
       /// <summary>
       /// A message can be sent with an empty body but needs at least one recipient and a subject
       /// that is not blank.
       /// </summary>
       public bool CanSendBericht => RecipientsCollection.Any() && !string.IsNullOrWhiteSpace(Onderwerp);
        
        private bool isBusy;

        public bool IsBusy
        {
            get => isBusy;
            // Commands are rebuilt on read, so every command property is re-raised here to make
            // bound controls re-check CanExecute.
            internal set
            {
                if (isBusy == value)
                    return;
                isBusy = value;
                OnPropertyChanged(nameof(CancelClickCommand));
                OnPropertyChanged(nameof(SendClickCommand));
                OnPropertyChanged(nameof(LoadMoreCommand));
                OnPropertyChanged(nameof(NewBestandCommand));
                OnPropertyChanged(nameof(NavigateToBestandenCommand));
                OnPropertyChanged(nameof(ContactSelectedCommand));
                OnPropertyChanged(nameof(AanEntryReturnCommand));
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        #endregion

        #region ContactSelectedCommand

        public ICommand ContactSelectedCommand =>
            Commands.GetLogCommand<IContact>(contact => ContactSelected(contact), contact => !IsBusy);
        
        #endregion

        #region HasBestandenSelected

        public bool HasBestandenSelected => Bestanden.Count > 0;

        #endregion

        /// <summary>
        /// Always returns true, so the hardware back button never navigates directly; it runs the
        /// cancel flow, which is skipped while busy.
        /// </summary>
        public bool OnBackButtonPressed()
        {
            if (CancelClickCommand.CanExecute(null))
            {
                CancelClickCommand.Execute(null);
            }

            return true;
        }

        /// <summary>
        /// Leaves without asking when the body is unchanged; otherwise it asks for confirmation and
        /// only navigates on a true answer.
        /// </summary>
        private async Task GoBack()
        {
            await UpdateInhoud();
            if (!UserChangedInhoud() || await UserAbortsChanges())
            {
                IsBusy = true;
                await this.Services.UI.NavigationService.GoBackAsync(null, true);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Passes the Bestanden instance itself, so changes made on the attachments page show up
        /// here. The callback refreshes HasBestandenSelected when that page navigates back.
        /// </summary>
        private async Task OnBijlagenPressed()
        {
            IsBusy = true;

            NavigationParameters parameters = new NavigationParameters();

            parameters.Add("bijlagen", Bestanden);
            parameters.Add("onNavigateBack", new Action(UpdateBijlagenButtonLayout));

            await this.Services.UI.NavigationService.NavigateAsync(GetViewName<BestandenViewModel>(), parameters, true);

            IsBusy = false;
        }

        /// <summary>
        /// Steps run strictly in order: apply the editor content, send, then navigate back with a
        /// success snackbar. Defer postpones SendBericht until the update has completed, so it
        /// reads the current subject, recipients, body and files. IsBusy is reset on the main
        /// thread whether the chain succeeds or fails, and errors go to the default handler.
        /// </summary>
        private IObservable<Unit> OnSendClicked()
        {
            IsBusy = true;

            var param = new NavigationParameters();

            param.Add(
                "showSnackbar",
                new SnackbarData(
                    AppResources.MessageSent,
                    Icons.CheckCircle,
                    Colors.SuccessDefault));

            return UpdateInhoud()
                   .ToObservable()
                   .Concat(Observable.Defer(() => Model.Berichten.SendBericht(Onderwerp, RecipientsCollection, inhoud, Bestanden)))
                   .Concat(
                       Observable.FromAsync(() => this.Services.UI.NavigationService.GoBackAsync(param))
                                 .SubscribeOn(RxApp.MainThreadScheduler)
                                 .ToUnit())
                   .FinallyOnMainThread(() => IsBusy = false)
                   .CatchDefaultOnError(this.Services);
        }

        /// <summary>
        /// Plain string inequality, which is ordinal; a null and an empty body count as different.
        /// </summary>
        private bool UserChangedInhoud()
        {
            return Inhoud != originalParsedInhoud;
        }

        /// <summary>
        /// Shows a Yes/No alert with the cancel-changes title; its boolean result decides whether
        /// GoBack leaves the page.
        /// </summary>
        private async Task<bool> UserAbortsChanges()
        {
            return await this.Services.UI.DialogService.DisplayAlertAsync(
                () => AppResources.CancelChangesDialogTitle,
                null,
                () => AppResources.Yes,
                () => AppResources.No);
        }

        /// <summary>
        /// Re-sending currentSearch makes the search pipeline fetch the next page for the same
        /// text.
        /// </summary>
        private Task OnLoadMore(bool atBottom)
        {
            if (atBottom)
            {
                searchSubject.OnNext(currentSearch);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// No duplicate check, so selecting the same contact twice adds it twice. Clearing
        /// SearchText drops it below two characters, which also empties the result list.
        /// </summary>
        private Task ContactSelected(IContact contact)
        {
            RecipientsCollection.Add(contact);
            SearchText = string.Empty;

            return Task.CompletedTask;
        }

         /// <summary>
         /// A "refresh" parameter skips all setup, leaving the fields as they were. A reply fills
         /// recipient, subject and quoted body synchronously, while a new message first clears the
         /// body and then loads the signature asynchronously.
         /// </summary>
         public override IObservable<Unit> Initialize(INavigationParameters parameters)
         {
             IObservable<Unit> initializeContents = Observable.Return(Unit.Default);

             if (!parameters.ContainsKey("refresh"))
             {
                 if (parameters.TryGetValue("replyTo", out Bericht message))
                 {
                     RecipientsCollection = new ObservableCollection<IContact> { message.Afzender };
                     Onderwerp = FormatOnderwerpForReply(message);
                     Inhoud = FormatInhoudForReply(message);
                     Title = AppResources.ReplyLabel;
                 }
                 else
                 {
                     Inhoud = string.Empty;
                     Title = AppResources.NewMessageLabel;
                     initializeContents = FormatInhoudForNew();
                 }

                 // Runs after the content is ready, on success or failure, so the snapshot
                 // reflects the loaded body rather than an empty one.
                 initializeContents = initializeContents.FinallyOnMainThread(() => { originalParsedInhoud = ProcessedHtml; });
             }

             return initializeContents;
         }
        
        /// <summary>
        /// With a default signature, the body starts with a blank line and an empty paragraph
        /// followed by the signature; otherwise it is empty.
        /// </summary>
        private IObservable<Unit> FormatInhoudForNew() => Model.Berichten.GetSignature(false)
                                                       .DoOnMainThread((Handtekening h) => Inhoud =
                                                                     h.HeeftStandaardOndertekening
                                                                     ? "<br/><p></p>" + h.Tekst
                                                                     : string.Empty).ToUnit();

        /// <summary>
        /// Builds an HTML header quoting the original message, with sender, date, recipients,
        /// optional CC and subject on labelled bold lines. Names and subject are HTML-encoded,
        /// while the original body is appended as is.
        /// </summary>
        private string FormatInhoudForReply(Bericht message)
        {
            const string comma = ", ";
            const string hr = "<hr/>";
            const string br = "<br/>";
            const string bold = "<b>{0}</b> {1} " + br;
            
            var ccRecipients = string.Join(comma,
                                           message.KopieOntvangers.Select(ontv => WebUtility.HtmlEncode(ontv.Weergavenaam)));

            return  br +
                    hr +
                    string.Format(bold, AppResources.MessageSenderLabel, WebUtility.HtmlEncode(message.Afzender.Naam)) +
                    string.Format(bold, AppResources.MessageDateLabel,
                                  message.VerzondenOp.ToString("dddd d MMMM yyyy HH:mm")) +
                    string.Format(bold, AppResources.MessageReceiverLabel, string.Join(comma,
                                  message.Ontvangers.Select(ontv => WebUtility.HtmlEncode(ontv.Weergavenaam)))) +
                    (String.IsNullOrEmpty(ccRecipients) ? String.Empty : string.Format(bold, AppResources.MessageCCLabel, ccRecipients)) +
                    string.Format(bold, AppResources.MessageSubjectLabel, WebUtility.HtmlEncode(message.Onderwerp)) + br + message.Inhoud;
        }

        /// <summary>
        /// Adds the reply prefix only once: a subject that already starts with it, in any letter
        /// case, is returned unchanged.
        /// </summary>
        private string FormatOnderwerpForReply(Bericht message)
        {
            var replyAbbreviation = AppResources.ReplySubjectAbbreviation;
            return (message.Onderwerp.StartsWith(replyAbbreviation, StringComparison.OrdinalIgnoreCase)
                       ? string.Empty
                       : replyAbbreviation) + message.Onderwerp;
        }

        /// <summary>
         /// Neemt nieuwe bestanden op.
         /// </summary>
         private async Task AddNewBestand()
         {
             // When the picker returns nothing, the method ends without touching IsBusy.
             var result = await this.Services.FileSystem.PickMultipleFilesAsync();

             if (result.Any())
             {
                 IsBusy = true;

                 foreach (var file in result)
                 {
                     // Each file is uploaded on its own; a failure is reported and the loop
                     // continues with the remaining files.
                     try
                     {
                        await UploadFile(file);
                     }
                     catch (Exception ex)
                     {
                         await this.Services.DefaultOnErrorAsync()(ex);
                     }
                 }
                 // Adding to Bestanden does not raise HasBestandenSelected, so it is raised here
                 // once after all uploads.
                 UpdateBijlagenButtonLayout();
                 IsBusy = false;
             }
         }

         async Task UploadFile(FileResult file)
         {
             // Files without a full path are skipped silently.
             if (!String.IsNullOrEmpty(file?.FullPath))
             {
                 BestandInfo fileInfo =
                 this.Services.FileSystem.GetFileInfo(file.FullPath);
                 // The new Bestand takes its id and name from the upload response and its size and
                 // location from the local file.
                 var response = await Model.Berichten.UploadBestand(file);
                 var bestand = new Bestand
                               {
                                   BestandId = response.Id,
                                   Naam = response.Naam,
                                   Grootte = fileInfo.Size,
                                   Locatie = file.FullPath
                               };
                 Bestanden.Add(bestand);
             }
         }

        /// <summary>
        /// Called after uploads and as the callback from the attachments page, because item changes
        /// in Bestanden do not notify HasBestandenSelected on their own.
        /// </summary>
        private void UpdateBijlagenButtonLayout()
        {
            RaisePropertyChanged(() => HasBestandenSelected);
        }
    }
}
