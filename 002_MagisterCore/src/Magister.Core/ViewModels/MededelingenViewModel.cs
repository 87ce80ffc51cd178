using Acr.UserDialogs;
using Magister.Api.Enum;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Model.Base;
using Magister.Api.Providers;
using Magister.Api.Providers.Base;
using Magister.Core.Enums;
using Magister.Core.Interfaces;
using Magister.Core.Resource;
using Magister.Core.ViewModels.Base;
using DravaRel.Models.Entities.Accounts;
using DravaRel.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Magister.Core.ViewModels
{
    /// <summary>
    /// Lists the berichten of one map. Default mode opens a message on tap; multi-select mode
    /// allows bulk delete, move and mark.
    /// </summary>
    public class MededelingenViewModel : ViewModelCollection<Bericht>, IInitializable
    {
        private const int REFRESH_TIMEOUT = 5;
        private SelectionMode mode;

        #region fields
        private readonly IBerichtProvider berichtProvider;
        private readonly IMessengerService messengerService;
        private bool isMultiSelectMode;
        private ICommand gotoDetailCommand;
        private ICommand verwijderCommand;
        private ICommand verwijderMultiCommand;
        private ICommand verplaatsCommand;
        private ICommand markeerCommand;
        private ICommand ongelezenCommand;
        private ICommand selectionCommand;
        private ICommand navigateToCommand;

        private int mapId;
        public int MapId
        {
            get => mapId;
            private set
            {
                // HeeftBerichtMakenRecht depends on MapId, so every Can* flag and its command is
                // re-raised when the map changes.
                if (mapId == value)
                {
                    return;
                }

                mapId = value;
                RaisePropertyChanged(() => CanCreateMessage);
                RaisePropertyChanged(() => OngelezenCommand);
                RaisePropertyChanged(() => CanDeleteMessage);
                RaisePropertyChanged(() => VerwijderCommand);
                RaisePropertyChanged(() => CanDeleteMessages);
                RaisePropertyChanged(() => VerwijderMultiCommand);
                RaisePropertyChanged(() => CanVerplaatsMessage);
                RaisePropertyChanged(() => VerplaatsCommand);
                RaisePropertyChanged(() => CanMarkeerMessage);
                RaisePropertyChanged(() => MarkeerCommand);
                RaisePropertyChanged(() => CanEditMessages);
                RaisePropertyChanged(() => MapId);
            }
        }

        private string mapNaam;
        public string MapNaam
        {
            get => mapNaam;
            private set
            {
                if (string.Equals(mapNaam, value, StringComparison.Ordinal))
                {
                    return;
                }

                mapNaam = value;
                RaisePropertyChanged(() => MapNaam);
            }
        }

        private string status;
        public string Status
        {
            get => status;
            set
            {
                if (string.Equals(status, value, StringComparison.Ordinal))
                {
                    return;
                }

                status = value;
                RaisePropertyChanged(() => Status);
            }
        }

        private bool isBusy;
        #endregion
        protected override string OriginId => typeof(MededelingenViewModel).Name;

        public bool IsMultiSelectMode
        {
            // The getter also returns true when mode is Berichten, but the setter writes only the
            // flag, so both are set together below.
            get => isMultiSelectMode || mode == SelectionMode.Berichten;
            set
            {
                if (isMultiSelectMode == value)
                {
                    return;
                }

                isMultiSelectMode = value;
                RaisePropertyChanged(() => SelectionModeText);
                RaisePropertyChanged(() => IsMultiSelectMode);
                // Pull-to-refresh is off while selecting because a reload replaces the collection
                // that carries the selection flags.
                PullToRefreshEnabled = !value;
            }
        }

        public string SelectionModeText => !IsMultiSelectMode ? "Wijzig" : "Annuleer";

        /// <summary>
        /// Rebuilt on every read. The Can* properties count it, so they must be re-raised whenever
        /// an IsSelected changes.
        /// </summary>
        public List<Bericht> SelectedCollection => Collection.Where(x => x.IsSelected).ToList();

        #region Commands

        public bool CanCreateMessage => IsConnected && HeeftBerichtMakenRecht();
        public bool CanDeleteMessage => IsConnected && HeeftBerichtMakenRecht();
        public Command NieuwBerichtCommand => new Command(async x =>
        {
            SelectedObject = null;
            // -1 stands for "no message"; the current MapId is passed so the new message starts
            // from this map.
            await navigationService.NavigateToPageModalAsync(Pages.NewBericht, (BerichtAction.Nieuw, -1, MapId));
        });

        public ICommand GotoDetailCommand => gotoDetailCommand ?? (gotoDetailCommand =
            new Command<Bericht>(parameter =>
            {
                // The tuple (Id, MapId) matches the (int, int) cast in
                // MededelingViewModel.InitializeAsync.
                navigationService.NavigateToPageAsync(Pages.Bericht, (parameter.Id, parameter.MapId));
            }));

        /// <summary>
        /// GetLogCommand builds a new command on every read, so re-raising VerwijderCommand hands
        /// the view a fresh instance. It acts only in default mode.
        /// </summary>
        public ICommand VerwijderCommand => Commands.GetLogCommand<object>(async obj =>
        {
            if (mode == SelectionMode.Default)
            {
                if (obj != null)
                {
                    await DeleteBericht((Bericht)obj);
                }
            }
        }, obj => CanDeleteMessage);

        public bool CanDeleteMessages => IsConnected && HeeftBerichtMakenRecht() && SelectedCollection.Count > 0;

        public ICommand VerwijderMultiCommand => verwijderMultiCommand ?? (verwijderMultiCommand = new Command(async obj =>
        {
            if (mode == SelectionMode.Berichten)
            {
                await MultiSelectVerwijderen();
            }
        }, obj => CanDeleteMessages));

        public bool CanVerplaatsMessage => IsConnected && HeeftBerichtMakenRecht() && SelectedCollection.Count > 0;
        public ICommand VerplaatsCommand => verplaatsCommand ?? (verplaatsCommand = new Command(async () =>
        {
            if (mode == SelectionMode.Berichten)
            {
                await navigationService.NavigateToPageAsync(Pages.BerichtMappen, (SelectionMode.Berichten, false));
            }
        }, () => CanVerplaatsMessage));

        public bool CanMarkeerMessage => IsConnected && HeeftBerichtMakenRecht() && SelectedCollection.Count > 0;
        public ICommand MarkeerCommand => markeerCommand ?? (markeerCommand = new Command(async obj =>
        {
            if (mode == SelectionMode.Berichten)
            {
                await MultiSelectMarkeren();
            }
        }, obj => CanMarkeerMessage));

        public ICommand OngelezenCommand => Commands.GetLogCommand<object>(async obj =>
        {
            if (obj != null)
            {
                await MarkeerOngelezen((Bericht)obj, !((Bericht)obj).IsGelezen);
            }
        }, obj => CanCreateMessage);

        public bool CanEditMessages => IsConnected && HeeftBerichtMakenRecht() && Collection.Any();

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy == value)
                {
                    return;
                }

                isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        public ICommand SelectionCommand => selectionCommand ?? (selectionCommand = new Command(async () =>
        {
            if (mode == SelectionMode.Default)
            {
                // Toggles between default and multi-select mode. Leaving multi-select also resets
                // the list.
                mode = SelectionMode.Berichten;
                IsMultiSelectMode = true;
            }
            else
            {
                mode = SelectionMode.Default;
                IsMultiSelectMode = false;
                await ResetToDefaultSelectionMode();
            }

            // Reloads from cache first, then clears every selection; items become selectable only
            // in multi-select mode.
            await GetDataInternalAsync();
            foreach (var bericht in Collection)
            {
                bericht.IsSelected = false;
                bericht.IsSelectable = IsMultiSelectMode;
            }

            RaisePropertyChanged(() => CanDeleteMessages);
            RaisePropertyChanged(() => CanVerplaatsMessage);
            RaisePropertyChanged(() => CanMarkeerMessage);
        }, () => true));

        public ICommand NavigateToCommand => navigateToCommand ?? (navigateToCommand =
            new Command<Bericht>(parameter =>
            {
                switch (mode)
                {
                    case SelectionMode.Default:
                        if (parameter != null)
                        {
                            navigationService.NavigateToPageAsync(Pages.Bericht, (parameter.Id, parameter.MapId));
                            // Opened items in map 4 keep their IsNieuw and IsGewijzigd flags.
                            if (parameter.MapId != 4)
                            {
                                parameter.IsNieuw = false;
                                parameter.IsGewijzigd = false;
                            }
                        }
                        break;
                    case SelectionMode.Berichten:
                        if (parameter != null)
                        {
                            // Taps only toggle selection here. The counts behind the Can* flags
                            // change, so they are raised.
                            parameter.IsSelected = !parameter.IsSelected;
                        }

                        RaisePropertyChanged(() => CanDeleteMessages);
                        RaisePropertyChanged(() => CanVerplaatsMessage);
                        RaisePropertyChanged(() => CanMarkeerMessage);

                        break;
                }
            }));

        public Command SelectKeuzeCommand => new Command<Bericht>((bericht) =>
        {
            bericht.IsSelected = !bericht.IsSelected;
        });
        #endregion

        public MededelingenViewModel(IBerichtProvider berichtProvider, IMessengerService messengerService)
        {
            this.berichtProvider = berichtProvider ?? throw new ArgumentNullException(nameof(berichtProvider));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
            refreshTimeout = REFRESH_TIMEOUT;
            SubscribeToMessages();
        }
        public async Task InitializeAsync(object parameter)
        {
            // The map name in the tuple is ignored here; Initialize handles it.
            var (mapId, _) = ((int, string))parameter;
            MapId = mapId;

            await ResetToDefaultSelectionMode();
        }

        public void Initialize(object parameter)
        {
            LogTitle = "Mededelingen";
            var (mapId, mapNaam) = ((int, string))parameter;
            MapId = mapId;
            // A null or empty name is looked up from the provider by map id.
            if (string.IsNullOrEmpty(mapNaam))
            {
                MapNaam = berichtProvider.MapNaam(mapId);
            }
            else
            {
                MapNaam = mapNaam;
            }
        }

        public override async void OnShow()
        {
            base.OnShow();
            if (ShouldRefresh())
            {
                await GetDataExternalAsync();
            }
        }

        public override void ConnectedChanged()
        {
            RaisePropertyChanged(() => CanCreateMessage);
        }

        public override async Task RefreshDataAsync()
        {
            try
            {
                // Cache first. If a refresh is due, the external fetch sets NoData itself, so this
                // returns early.
                HandleResult(await berichtProvider.GetBerichtenAsync(MapId, Source.Cache,
                UserContextService.HuidigKindPersoonId));
                if (ShouldRefresh())
                {
                    await GetDataExternalAsync();
                    return;
                }

                NoData = Collection.Count == 0;
            }
            catch (ProviderException pe)
            {
                await dialogService.ShowAlertAsync(pe.Message);
            }
            catch (Exception)
            {
                await dialogService.ShowAlertAsync();
            }
        }

        public override async Task GetDataExternalAsync()
        {
            var errorResult = await TryApiCall(async () =>
            {
                var result = await berichtProvider.GetBerichtenAsync(MapId, Source.External,
                    UserContextService.HuidigKindPersoonId);

                NoData = result.Count == 0;
                HandleResult(result);
            });

            await HandleApiErrorResult(errorResult);
        }

        private void HandleResult(List<Bericht> result)
        {
            Collection.Clear();
            // Sorted newest Begin first.
            Collection.ReplaceRange(result.OrderByDescending(b => b.Begin));
            RaisePropertyChanged(() => CanEditMessages);
        }

        private async Task DeleteBericht(Bericht bericht)
        {
            var errorResult = await TryApiCall(async () =>
            {
                // IsBusy is reset after HandleApiErrorResult, so it also clears when the call
                // fails.
                IsBusy = true;
                if (bericht.MapId == 3)
                {
                    if (await berichtProvider.DeleteBerichtAsync(bericht, UserContextService.HuidigKindPersoonId))
                    {
                        Collection.Remove(bericht);
                    }
                }
                else
                {
                    bericht.MapId = 3;
                    if (await berichtProvider.WijzigBerichtAsync(bericht, UserContextService.HuidigKindPersoonId))
                    {
                        Collection.Remove(bericht);
                    }
                    else
                    {
                        // A failed move throws so TryApiCall reports it. A false result from
                        // DeleteBerichtAsync only leaves the item in the list.
                        throw new ViewModelException(ViewModelResourceStrings.ERROR_BERICHTEN_VERWIJDEREN);
                    }
                }
            }, true);

            await HandleApiErrorResult(errorResult);
            IsBusy = false;
        }

        private async Task MarkeerOngelezen(Bericht bericht, bool gelezenstatus)
        {
            var errorResult = await TryApiCall(async () =>
            {
                IsBusy = true;
                await berichtProvider.SetGelezenStatusBerichtAsync(bericht, gelezenstatus,
                    UserContextService.HuidigKindPersoonId);
            }, true);

            await HandleApiErrorResult(errorResult);
            IsBusy = false;
        }

        private async Task GetDataInternalAsync()
        {
            HandleResult(await berichtProvider.GetBerichtenAsync(MapId, Source.Cache,
                                                       UserContextService.HuidigKindPersoonId));

            NoData = Collection.Count == 0;
        }

        private bool HeeftBerichtMakenRecht()
        {
            return (MapId != 4 || (SelectedObject != null && SelectedObject.MapId != 4))
                   && UserContextService.HasPrivilege(PrivilegeName.BerichtenBasis,
                                                      AccessType.Leesbewerking);
        }

        private void HandleChange(Bericht bericht, ChangeFlags changes)
        {
            // Only New changes are handled; every other flag is ignored.
            if (changes == ChangeFlags.New)
            {
                BerichtAdded(bericht);
            }
        }

        private void BerichtAdded(Bericht bericht)
        {
            // Only map 2 takes in incoming messages. They go on top and are not marked new.
            if (MapId == 2)
            {
                bericht.IsNieuw = false;
                Collection.Insert(0, bericht);
            }
        }

        private void SubscribeToMessages()
        {
            messengerService.Subscribe<BerichtProvider, Bericht>(this, MessageType.New.ToString(),
                (sender, bericht) =>
                {
                    BerichtAdded(bericht);
                });

            messengerService.Subscribe<BerichtProvider, Bericht>(this, MessageType.Delete.ToString(),
                (sender, bericht) =>
                {
                    // Removes by Id, since the sent instance need not be the one in the list.
                    Collection.RemoveObjectById(b => b.Id == bericht.Id);
                });

            messengerService.Subscribe<BerichtProvider, Bericht>(this, MessageType.Edit.ToString(),
                (sender, bericht) =>
                {
                    // An edit that moves the message to another map removes it from this list;
                    // otherwise the item is replaced in place.
                    if (bericht.MapId != MapId)
                    {
                        Collection.RemoveObjectById(b => b.Id == bericht.Id);
                    }
                    else
                    {
                        Collection.ReplaceObjectById(item => item.Id == bericht.Id, bericht);
                    }
                });

            messengerService.Subscribe<BerichtProvider, Bericht>(this, MessageType.Merge.ToString(),
                (sender, bericht) =>
                {
                    Collection.ReplaceObjectById(item => item.Id == bericht.Id, bericht);
                });

            messengerService.Subscribe<BerichtMappenViewModel, BerichtMap>(this, MessageType.Edit.ToString(),
              async (sender, map) =>
            {
                // Only the bulk picker moves messages here. Single-message picks reach
                // MededelingViewModel through MessageDropped instead.
                if (sender.SelectionMode == SelectionMode.Berichten)
                {
                    await MultiSelectVerplaatsenNaarMap(map);
                }
            });
        }

        private void UnSubscribeToMessages()
        {
            messengerService.Unsubscribe<BerichtProvider, Bericht>(this, MessageType.New.ToString());
            messengerService.Unsubscribe<BerichtProvider, Bericht>(this, MessageType.Delete.ToString());
            messengerService.Unsubscribe<BerichtProvider, Bericht>(this, MessageType.Edit.ToString());
            messengerService.Unsubscribe<BerichtProvider, Bericht>(this, MessageType.Merge.ToString());
            messengerService.Unsubscribe<BerichtMappenViewModel, BerichtMap>(this, MessageType.Edit.ToString());
        }

        private async Task ResetToDefaultSelectionMode()
        {
            mode = SelectionMode.Default;
            IsMultiSelectMode = false;
            await GetDataInternalAsync();
            foreach (var bericht in Collection)
            {
                bericht.IsSelected = false;
                bericht.IsSelectable = false;
            }

            RaisePropertyChanged(() => SelectedCollection);
            IsRefreshing = false;
        }

        private async Task MultiSelectVerwijderen()
        {
            var verwijder = true;
            var teVerwijderen = Collection.Where(x => x.IsSelected).ToList();
            // The whole batch is judged by its first item. The user is asked to confirm only when
            // that item is in map 3, which means permanent deletion.
            if (teVerwijderen.FirstOrDefault().MapId == 3)
            {
                var message = teVerwijderen.Count == 1
                    ? string.Format("Het bericht {0} definitief verwijderen?", teVerwijderen.FirstOrDefault().Onderwerp)
                    : string.Format("De {0} geselecteerde berichten definitief verwijderen?", teVerwijderen.Count());

                verwijder = await UserDialogs.Instance.ConfirmAsync(message, "Verwijderen", "Ok", "annuleren");
            }

            if (verwijder)
            {
                // IsRefreshing stays on during the batch; ResetToDefaultSelectionMode switches it
                // off.
                IsRefreshing = true;
                foreach (var bericht in teVerwijderen)
                {
                    // Each deletion is its own API call. A failure is reported and the loop
                    // continues.
                    await DeleteBericht(bericht);
                }
                await ResetToDefaultSelectionMode();
            }
        }

        private async Task MultiSelectMarkeren()
        {
            // The sheet offers only the first selected item's MarkeerStatus. The target status is
            // the opposite of that item's read state and is applied to all.
            var status = SelectedCollection.FirstOrDefault().MarkeerStatus;
            var action = await dialogService.ShowActionSheet(new string[] { status });

            if (action == "Ongelezen" || action == "Gelezen")
            {
                var teMarkeren = Collection.Where(x => x.IsSelected).ToList();
                var tostatus = !SelectedCollection.FirstOrDefault().IsGelezen;
                foreach (var bericht in teMarkeren)
                {
                    await MarkeerOngelezen(bericht, tostatus);
                }

                await ResetToDefaultSelectionMode();
            }
        }

        private async Task MultiSelectVerplaatsenNaarMap(BerichtMap map)
        {
            var teVerplaatsen = Collection.Where(x => x.IsSelected).ToList();
            foreach (var bericht in teVerplaatsen)
            {
                var errorResult = await TryApiCall(async () =>
                {
                    // The old MapId is restored when the save returns false, then the error is
                    // thrown. The remaining items are still tried.
                    var oudeMapId = bericht.MapId;
                    bericht.MapId = map.Id;
                    if (!await berichtProvider.WijzigBerichtAsync(bericht, UserContextService.HuidigKindPersoonId))
                    {
                        bericht.MapId = oudeMapId;
                        throw new ViewModelException(ViewModelResourceStrings.ERROR_BERICHTEN_VERWIJDEREN);
                    }
                }, true);

                await HandleApiErrorResult(errorResult);
            }

            // Without a selection, nothing changed, so mode and list are kept.
            if (teVerplaatsen.Count > 0)
            {
                await ResetToDefaultSelectionMode();
            }
        }

        /// <summary>
        /// Undoes all five subscriptions made in the constructor.
        /// </summary>
        public void CleanUp()
        {
            UnSubscribeToMessages();
        }
    }
}
