/*
 * Shows the message folders (BerichtMap) of the current child person and drives navigation, folder
 * selection, and creating, renaming and deleting folders. Folders are read from the provider's
 * local store (Source.Internal) or fetched remotely (Source.External), and every load passes
 * through HandleResult, which filters them by role and mode, orders them as a tree and replaces
 * Collection. The SelectionMode decides what a tap does: in Default it opens the folder, in
 * Bericht or Berichten it reports the chosen folder back through the messenger, and in Mappen it
 * toggles the folder for multi-select. Initialize and InitializeAsync both expect a
 * (SelectionMode, bool) tuple; OnShow then either jumps straight into the first folder, refreshes
 * remotely, or reloads locally along with the inbox's unread count.
 */
namespace Magister.Core.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Acr.UserDialogs;
    using Magister.Api.Enum;
    using Magister.Api.Extension;
    using Magister.Api.Interface;
    using Magister.Api.Model;
    using Magister.Api.Providers;
    using Magister.Core.Enums;
    using Magister.Core.Interfaces;
    using Magister.Core.ViewModels.Base;
    using DravaRel.Models.Entities.Accounts;
    using Xamarin.Forms;
    using SelectionMode = Magister.Core.Enums.SelectionMode;

    public class BerichtMappenViewModel : ViewModelCollection<BerichtMap>, IInitializable
    {
        /// <summary>
        /// Copied into the inherited refreshTimeout in the constructor, where ShouldRefresh reads
        /// it.
        /// </summary>
        private const int REFRESH_TIMEOUT = 1440;

        private readonly IBerichtProvider berichtProvider;
        private readonly IUserContextService userContextService;
        private readonly IMessengerService messengerService;
        /// <summary>
        /// Set from the tuple's second element in Initialize and used up by the first OnShow, which
        /// clears it again.
        /// </summary>
        private bool goDirectlyToPostvakIn;

        /// <summary>
        /// Backing field of SelectionMode.
        /// </summary>
        private SelectionMode aan;
        private ICommand navigateToCommand;
        private ICommand nieuweMapCommand;
        private ICommand hernoemCommand;
        private ICommand selectionCommand;
        private ICommand verwijderMultiCommand;
        private bool isMultiSelectMode;

        /// <summary>
        /// The setter also raises IsMultiSelectMode and SelectionModeText because both getters
        /// depend on the mode. Being private, the mode can only be changed by this class.
        /// </summary>
        public SelectionMode SelectionMode
        {
            get => aan;
            private set
            {
                if (aan == value) return;
                aan = value;
                RaisePropertyChanged(nameof(IsMultiSelectMode));
                RaisePropertyChanged(nameof(SelectionModeText));
                RaisePropertyChanged(nameof(SelectionMode));
            }
        }

        protected override string OriginId => typeof(BerichtMappenViewModel).Name;

        public bool IsMultiSelectMode
        {
            // Mappen mode counts as multi-select even while the flag is false.
            get => isMultiSelectMode || SelectionMode == SelectionMode.Mappen;
            set
            {
                if (isMultiSelectMode == value) return;
                isMultiSelectMode = value;
                RaisePropertyChanged(nameof(SelectionModeText));
                RaisePropertyChanged(nameof(IsMultiSelectMode));
                // Pull-to-refresh is turned off during multi-select, so a reload does not wipe the
                // selection in progress.
                PullToRefreshEnabled = !value;
            }
        }

        public string SelectionModeText => IsMultiSelectMode ? "Annuleer" : "Wijzig";
        /// <summary>
        /// In Default mode the tap opens the folder's message list. In Bericht or Berichten mode
        /// the folder is stored as SelectedObject, sent as MapGeselecteerd, the page goes back and
        /// the mode returns to Default. In Mappen mode the tap only toggles IsSelected and
        /// re-raises CanDeleteMappen and CanHernoemMap so bindings update.
        /// </summary>
        public ICommand NavigateToCommand => navigateToCommand ?? (navigateToCommand = new Command<BerichtMap>(async parameter =>
                                                                     {
                                                                         switch (SelectionMode)
                                                                         {
                                                                             case SelectionMode.Default:
                                                                                 var map = parameter;
                                                                                 await navigationService.NavigateToPageAsync(Pages.Berichten, (map.Id, string.Empty), false);
                                                                                 break;
                                                                             case SelectionMode.Bericht:
                                                                             case SelectionMode.Berichten:
                                                                                 SelectedObject = parameter;
                                                                                 messengerService.Send<BerichtMappenViewModel, BerichtMap>(this, MessageType.MapGeselecteerd.ToString(), parameter);
                                                                                 await navigationService.NavigateBackAsync();
                                                                                 SelectionMode = SelectionMode.Default;
                                                                                 break;
                                                                             case SelectionMode.Mappen:
                                                                                 var bericht = parameter;
                                                                                 if (bericht != null)
                                                                                     bericht.IsSelected = !bericht.IsSelected;
                                                                                 RaisePropertyChanged(nameof(CanDeleteMappen));
                                                                                 RaisePropertyChanged(nameof(CanHernoemMap));
                                                                                 break;
                                                                         }
                                                                     }));

        /// <summary>
        /// Asks for a name and, on Ok, creates the folder for the current child. The returned
        /// folder list goes through HandleResult, so the new folder appears in its sorted place. A
        /// cancelled prompt changes nothing.
        /// </summary>
        public ICommand NieuweMapCommand => nieuweMapCommand ?? (nieuweMapCommand = new Command<BerichtMap>(async x =>
                                                                 {
                                                                     SelectedObject = null;

                                                                     var result = await UserDialogs.Instance.PromptAsync("Naam", "Map toevoegen", "Ok", "annuleren");
                                                                     if (result.Ok)
                                                                     {
                                                                         var apiResult = await TryApiCall(async () =>
                                                                                          {
                                                                                              var maps = await berichtProvider.CreateMapWithNameAsync(result.Text, UserContextService.HuidigKindPersoonId);
                                                                                              HandleResult(maps);
                                                                                          }, false);
                                                                         await HandleApiErrorResult(apiResult);
                                                                     }
                                                                 }));

        /// <summary>
        /// The command is enabled through CanHernoemMap, which needs exactly one selected folder,
        /// so the first selected folder is the one to rename. A cancelled prompt or an empty name
        /// leaves the folder unchanged. The new name is set on the object before saving, and
        /// afterwards the view returns to Default mode and reloads local data.
        /// </summary>
        public ICommand HernoemCommand => hernoemCommand ?? (hernoemCommand = new Command<BerichtMap>(async parameter =>
                                                            {
                                                                var map = SelectedCollection.FirstOrDefault();
                                                                // The current name is passed as the prompt's message
                                                                // text.
                                                                var result = await UserDialogs.Instance.PromptAsync(map.Naam, "Map hernoemen", "Ok", "annuleren", "");
                                                                if (result.Ok && !string.IsNullOrEmpty(result.Text))
                                                                {
                                                                    map.Naam = result.Text;
                                                                    await TryApiCall(async () =>
                                                                                     {
                                                                                         await berichtProvider.WijzigMapAsync(map, UserContextService.HuidigKindPersoonId);
                                                                                         await ResetToSelectionMode(SelectionMode.Default);
                                                                                     }, false);
                                                                }
                                                            }, _ => CanHernoemMap));

        /// <summary>
        /// Switches between Default and Mappen mode. The items are flagged only after
        /// GetDataInternalAsync, because the reload replaces Collection with fresh objects that
        /// would not carry earlier flags. Only folders whose Id is greater than Postvak_UIT become
        /// selectable, which keeps the standard folders out of multi-select.
        /// </summary>
        public ICommand SelectionCommand => selectionCommand ?? (selectionCommand = new Command(async () =>
                                                                 {
                                                                     if (SelectionMode == SelectionMode.Default)
                                                                     {
                                                                         SelectionMode = SelectionMode.Mappen;
                                                                         IsMultiSelectMode = true;
                                                                     }
                                                                     else
                                                                     {
                                                                         SelectionMode = SelectionMode.Default;
                                                                         IsMultiSelectMode = false;
                                                                     }

                                                                     await GetDataInternalAsync();
                                                                     foreach (var item in Collection)
                                                                     {
                                                                         item.IsSelected = false;
                                                                         item.IsSelectable = IsMultiSelectMode && item.Id > (int) StandaardMap.Postvak_UIT;
                                                                     }

                                                                     RaisePropertyChanged(nameof(CanDeleteMappen));
                                                                     RaisePropertyChanged(nameof(CanHernoemMap));
                                                                 }, () => true));

        /// <summary>
        /// Does anything only in Mappen mode; it is enabled through CanDeleteMappen, so at least
        /// one folder must be selected.
        /// </summary>
        public ICommand VerwijderMultiCommand => verwijderMultiCommand ?? (verwijderMultiCommand = new Command(async obj =>
                                                                      {
                                                                          if (SelectionMode == SelectionMode.Mappen)
                                                                          {
                                                                              await MultiSelectVerwijderen();
                                                                          }
                                                                      }, obj => CanDeleteMappen));

        /// <summary>
        /// Recomputed from Collection on each access; nothing is cached.
        /// </summary>
        public List<BerichtMap> SelectedCollection => Collection.Where(x => x.IsSelected).ToList();

        /// <summary>
        /// Every Can flag needs a connection plus the MailboxenAanmaken privilege with
        /// MuteerbaarRecht. CanEditMap also needs a folder with an Id above Postvak_UIT,
        /// CanDeleteMappen needs one or more selected folders, and CanHernoemMap needs exactly one.
        /// </summary>
        public bool CanCreateMap => IsConnected && HeeftBerichtMakenRecht();

        public bool CanEditMap => IsConnected && HeeftBerichtMakenRecht() && Collection.Any(map => map.Id > (int) StandaardMap.Postvak_UIT);

        public bool CanDeleteMappen => IsConnected && HeeftBerichtMakenRecht() && SelectedCollection.Count > 0;

        public bool CanHernoemMap => IsConnected && HeeftBerichtMakenRecht() && SelectedCollection.Count == 1;

        public BerichtMappenViewModel(IBerichtProvider berichtProvider, IMessengerService messengerService)
        {
            // A null provider or messenger throws here. The inherited UserContextService is cached
            // in a field for the later calls.
            this.berichtProvider = berichtProvider ?? throw new ArgumentNullException(nameof(berichtProvider));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));

            userContextService = UserContextService;
            refreshTimeout = REFRESH_TIMEOUT;
            SelectionMode = SelectionMode.Default;

            SubscribeToMessages();
        }

        /// <summary>
        /// Has an empty body and changes no state.
        /// </summary>
        public void OnBerichtMapStateUpdate(BerichtProvider sender, BerichtMap args) { }

        /// <summary>
        /// A null parameter or one that is not a (SelectionMode, bool) tuple makes the cast throw.
        /// Only the bool is kept here; the mode is applied in InitializeAsync.
        /// </summary>
        public void Initialize(object parameter)
        {
            PageTitle = "Postbussen";
            (SelectionMode _, bool postvakIn) = ((SelectionMode mode, bool postvakIn)) parameter;
            goDirectlyToPostvakIn = postvakIn;
        }

        /// <summary>
        /// Sets the mode and then resets to it, which clears all selection flags and reloads from
        /// the local store.
        /// </summary>
        public async Task InitializeAsync(object parameter)
        {
            (SelectionMode selectionMode, bool _) = ((SelectionMode selectionMode, bool postvakIn)) parameter;
            SelectionMode = selectionMode;
            await ResetToSelectionMode(selectionMode);
        }

        /// <summary>
        /// The direct-to-inbox flag is cleared first so that later shows behave normally. If
        /// nothing has loaded yet, a remote fetch runs, and the folder that sorts first (the first
        /// root) is opened. Without the flag, a due refresh fetches remotely; otherwise local data
        /// is reloaded and the inbox's unread count is refreshed.
        /// </summary>
        public override async void OnShow()
        {
            base.OnShow();
            if (goDirectlyToPostvakIn)
            {
                goDirectlyToPostvakIn = false;
                if (Collection.Count == 0)
                {
                    await GetDataExternalAsync();
                }

                if (Collection.Count > 0)
                {
                    await navigationService.NavigateToPageAsync(Pages.Berichten, (Collection[0].Id, string.Empty), false);
                }
            }
            else if (ShouldRefresh())
            {
                await GetDataExternalAsync();
            }
            else
            {
                await GetDataInternalAsync();
                await GetOngelezenAantalForPostvakIn();
            }
        }

        public override void ConnectedChanged()
        {
            // Only CanCreateMap is re-raised on a connection change.
            RaisePropertyChanged(nameof(CanCreateMap));
        }

        public override async Task RefreshDataAsync()
        {
            // Local data is shown at once, and a remote fetch follows only when ShouldRefresh says
            // one is due.
            var map = await berichtProvider.GetMappenAsync(null, Source.Internal, userContextService.HuidigKindPersoonId);
            HandleResult(map);

            if (ShouldRefresh())
            {
                await GetDataExternalAsync();
            }
        }

        public override async Task GetDataExternalAsync()
        {
            // Errors from the remote call are caught by TryApiCall and shown through
            // HandleApiErrorResult, so Collection stays as it was on failure.
            var result = await TryApiCall(async () =>
                                          {
                                              var maps = await berichtProvider.GetMappenAsync(null, Source.External, userContextService.HuidigKindPersoonId);
                                              HandleResult(maps);
                                          });

            await HandleApiErrorResult(result);
        }

        private bool HeeftBerichtMakenRecht() =>
            userContextService.HasPrivilege(PrivilegeName.MailboxenAanmaken, AccessType.MuteerbaarRecht);

        private async Task GetOngelezenAantalForPostvakIn()
        {
            var result = await TryApiCall(async () =>
            {
                // The folders come from the local store, but the inbox's unread count comes from
                // the server. Only the inbox entry in Collection is replaced, so the other folders
                // and their flags stay untouched.
                var berichtMappen = await berichtProvider.GetMappenInternalWithExternalOngelezenAantalForPostvakIn(userContextService.HuidigKindPersoonId);
                var postvakInFromDb = berichtMappen.FirstOrDefault(m => m.Id == (int) StandaardMap.Postvak_IN);
                if (postvakInFromDb != null)
                    Collection.ReplaceObjectByFunc(m => m.Id == postvakInFromDb.Id, postvakInFromDb);
            });

            await HandleApiErrorResult(result);
        }

        private void HandleResult(List<BerichtMap> result)
        {
            // A folder is kept unless it is Postvak_UIT and the role is neither Ouder nor
            // Leerling. Every other folder passes for all roles.
            var maps = result.Where(map => userContextService.Rol == Role.Ouder || map.Id != (int) StandaardMap.Postvak_UIT || userContextService.Rol == Role.Leerling);
            var mappen = new List<BerichtMap>();

            // Tree ordering starts at the root level, parentId 0.
            SorteerMappenRecursive(maps.ToList(), 0, mappen);
            
            // Postvak UIT niet tonen bij berichten/bericht selectie mode
            if (SelectionMode == SelectionMode.Bericht || SelectionMode == SelectionMode.Berichten)
            {
                mappen = mappen.Where(map => map.Id != (int) StandaardMap.Postvak_UIT).ToList();
            }
            
            // Replaces the whole list, which drops any IsSelected or IsSelectable flags set on the
            // earlier objects.
            Collection.ReplaceRange(mappen);

            RaisePropertyChanged(nameof(CanEditMap));
        }

        /// <summary>
        /// Builds a depth-first list: each folder is followed directly by its children, and then by
        /// the next sibling. For example, roots A (Id 1) and B (Id 2) with children "Zeta" and
        /// "Alpha" under Id 1 come out as A, Alpha, Zeta, B. A folder whose ParentId matches no
        /// folder in the list is never reached and is left out.
        /// </summary>
        private void SorteerMappenRecursive(List<BerichtMap> all, int parentId, List<BerichtMap> result)
        {
            if (parentId > 0)
            {
                // Sorteer op naam
                // De standaard mappen moeten vanzelf bovenaan blijven
                all = all.OrderBy(m => m.DisplayNaam).ToList();
            }

            // Root folders keep the provider's order because the sort above runs only for parentId
            // above 0.
            foreach (var map in all.Where(x => x.ParentId == parentId))
            {
                result.Add(map);
                SorteerMappenRecursive(all, map.Id, result);
            }
        }

        private async Task GetDataInternalAsync()
        {
            List<BerichtMap> map = await berichtProvider.GetMappenAsync(null, Source.Internal, userContextService.HuidigKindPersoonId);
            HandleResult(map);
            // NoData reflects the list after filtering, so a folder list emptied by the filters
            // also counts as no data.
            NoData = Collection.Count == 0;
        }

        private void SubscribeToMessages()
        {
            // When the provider reports a deleted folder, the matching Id is removed from
            // Collection without a reload.
            messengerService.Subscribe<BerichtProvider, BerichtMap>(this, MessageType.BerichtMapVerwijderd.ToString(), (sender, map) =>
            {
                Collection.RemoveObjectById(b => b.Id == map.Id);
            });
        }

        // Bij afsluiten mode moet alles gereset worden
        private async Task ResetToSelectionMode(SelectionMode resetMode)
        {
            // Returns to the given mode with multi-select off, reloads local data, clears the
            // selection flags on every item and stops the refresh indicator.
            SelectionMode = resetMode;
            IsMultiSelectMode = false;
            await GetDataInternalAsync();
            foreach (var item in Collection)
            {
                item.IsSelected = false;
                item.IsSelectable = false;
            }

            IsRefreshing = false;
        }

        private async Task MultiSelectVerwijderen()
        {
            var teVerwijderen = Collection.Where(x => x.IsSelected).ToList();
            // Whether "definitief" appears depends on the first selected folder alone. For
            // example, two selected folders with the first one inside Prullenbak give "Alle 2
            // definitief mappen verwijderen?".
            string text = teVerwijderen.Count == 1
                              ? $"De map {teVerwijderen.FirstOrDefault().Naam}{(teVerwijderen.FirstOrDefault().ParentId == (int) StandaardMap.Prullenbak ? " definitief" : "")} verwijderen?"
                              : $"Alle {teVerwijderen.Count()}{(teVerwijderen.FirstOrDefault().ParentId == (int) StandaardMap.Prullenbak ? " definitief" : "")} mappen verwijderen?";
            bool ok = await UserDialogs.Instance.ConfirmAsync(text, "Verwijderen", "Ok", "annuleren");
            // The confirmation is asked before the API call, and a cancel means no folder is
            // touched.
            await TryApiCall(async () =>
                             {
                                 if (ok)
                                 {
                                     foreach (var map in teVerwijderen)
                                     {
                                         // Folders already in Prullenbak are deleted outright; any
                                         // other folder is moved there by setting its ParentId and
                                         // saving it.
                                         if (map.ParentId == (int) StandaardMap.Prullenbak)
                                         {
                                             await berichtProvider.DeleteMapAsync(map, UserContextService.HuidigKindPersoonId);
                                         }
                                         else
                                         {
                                             map.ParentId = (int) StandaardMap.Prullenbak;
                                             await berichtProvider.WijzigMapAsync(map, UserContextService.HuidigKindPersoonId);
                                         }
                                     }
                                 }
                             }, false);

            // Runs whatever the answer or outcome, so the view always leaves Mappen mode and
            // reloads local data.
            await ResetToSelectionMode(SelectionMode.Default);
        }
    }
}
