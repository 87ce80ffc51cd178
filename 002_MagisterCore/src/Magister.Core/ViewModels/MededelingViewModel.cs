/*
 * Shows one message (Bericht) and the actions on it. InitializeAsync must run first with an (id,
 * mapId) tuple. RefreshDataAsync then reads the message from cache, marks it read when allowed,
 * reads the cache again, and may fetch from the API. Reply, forward, delete and the extra-options
 * sheet are all gated on CanCreateMessageAndIsConnected, which ConnectedChanged and the
 * CanCreateMessage setter keep current. Moving a message is split across two steps: the sheet
 * opens the folder picker, and the chosen folder comes back through the MessageDropped
 * subscription, which lasts until CleanUp or UnHookEvents.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Magister.Api.Enum;
using Magister.Api.Exceptions;
using Magister.Api.Helper;
using Magister.Api.Interface;
using Magister.Api.Providers.Base;
using Magister.Core.Enums;
using Magister.Core.Interfaces;
using Magister.Core.ViewModels.Base;
using Magister.Api.Model;
using Magister.Api;
using DravaRel.Models.Entities.Accounts;
using DravaRel.ViewModels.Localization;
using Xamarin.Forms;

namespace Magister.Core.ViewModels
{
  public class MededelingViewModel : ViewModelDetail<Bericht>, IInitializable
  {
    private readonly IBerichtProvider berichtProvider;
    private readonly IMessengerService messengerService;
    /// <summary>
    /// Set only by InitializeAsync and passed to every provider read, so all fetches need
    /// initialization first.
    /// </summary>
    private int id;
    private int mapId;
    /// <summary>
    /// Backing value for the create privilege; the setter below re-raises everything that depends
    /// on it.
    /// </summary>
    private bool canCreateMessage;
    /// <summary>
    /// The commands are built lazily on first read, so these stay null until then; that is why the
    /// refresh calls use ?. before ChangeCanExecute.
    /// </summary>
    private Command beantwoordenCommand;
    private Command doorsturenCommand;
    private Command verwijderCommand;
    private Command extraOptionsCommand;

    protected override string OriginId => typeof(MededelingViewModel).Name;
    
    public MededelingViewModel(IBerichtProvider berichtProvider, IMessengerService messengerService)
    {
      PageTitle = "Details";
      this.berichtProvider = berichtProvider ?? throw new ArgumentNullException(nameof(berichtProvider));
      this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));

      // The subscription lives as long as this instance or until UnHookEvents removes it under the
      // same type pair and message name.
      messengerService.Subscribe<BerichtMappenViewModel, BerichtMap>(this, MessageType.MessageDropped.ToString(), OnMessageUpdate);
    }

    public bool CanCreateMessage
    {
      get { return canCreateMessage; }
      // Acts only on a real change. It notifies the combined flag and the commands, then calls
      // ChangeCanExecute so bound buttons re-query their predicate.
      private set
      {
        if (canCreateMessage == value)
          return;
        canCreateMessage = value;
        RaisePropertyChanged(() => CanCreateMessageAndIsConnected);
        RaisePropertyChanged(() => BeantwoordenCommand);
        RaisePropertyChanged(() => DoorsturenCommand);
        RaisePropertyChanged(() => VerwijderCommand);
        RaisePropertyChanged(() => ExtraOptionsCommand);
        RaisePropertyChanged(() => CanCreateMessage);
        verwijderCommand?.ChangeCanExecute();
        beantwoordenCommand?.ChangeCanExecute();
        doorsturenCommand?.ChangeCanExecute();
        extraOptionsCommand?.ChangeCanExecute();
      }
    }
    
    public bool CanCreateMessageAndIsConnected => CanCreateMessage && IsConnected;

    #region Commands
    public ICommand BeantwoordenCommand => beantwoordenCommand ?? (beantwoordenCommand = new Command(async () => {
      // Sends a (action, message id, -1) tuple, the same shape NewBerichtViewModel.Initialize
      // casts its parameter to; the reply path there does not use the third value.
      await navigationService.NavigateToPageModalAsync(Pages.NewBericht, (BerichtAction.Beantwoorden, SelectedObject.Id, -1));
    }, () => CanCreateMessageAndIsConnected));

    public ICommand DoorsturenCommand => doorsturenCommand ?? (doorsturenCommand = new Command(async () => {
      await navigationService.NavigateToPageModalAsync(Pages.NewBericht, (BerichtAction.Doorsturen, SelectedObject.Id, -1));
    }, () => CanCreateMessageAndIsConnected));

    public ICommand VerwijderCommand => verwijderCommand ?? (verwijderCommand = new Command(async () => {
      await DeleteBericht(SelectedObject);
    }, () => CanCreateMessageAndIsConnected));
    
    public ICommand ExtraOptionsCommand => extraOptionsCommand ?? (extraOptionsCommand = new Command(async () =>
    {
      await ExecuteExtraOptions();
    }, () => CanCreateMessageAndIsConnected));
    #endregion

    public void CleanUp()
    {
      UnHookEvents();
    }

    public void UnHookEvents()
    {
      messengerService.Unsubscribe<BerichtMappenViewModel, BerichtMap>(this, MessageType.MessageDropped.ToString());
    }

    private void OnMessageUpdate(BerichtMappenViewModel sender, BerichtMap args)
    {
      // Ignores drops when no message is loaded or when the folder page was not opened in Bericht
      // selection mode, so folder picks made for other purposes do not move this message.
      if (SelectedObject == null || sender.SelectionMode != SelectionMode.Bericht)
        return;
      VerplaatsBericht(SelectedObject, args);
    }
    
    public async Task InitializeAsync(object parameter)
    {
      (int id, int mapId) = ((int, int))parameter;
      this.id = id;
      this.mapId = mapId;
      // Clearing the selection first means the privilege check below depends only on mapId. For
      // example, mapId 4 gives false before anything is loaded.
      SelectedObject = null;
      CanCreateMessage = HeeftBerichtMakenRecht();
      await RefreshDataAsync();
    }

    public override void ConnectedChanged()
    {
      // Recomputed on every connectivity change. The combined flag is raised here even when the
      // setter found no change, because IsConnected alone may have flipped.
      CanCreateMessage = HeeftBerichtMakenRecht();
      RaisePropertyChanged(() => CanCreateMessageAndIsConnected);
      verwijderCommand?.ChangeCanExecute();
      beantwoordenCommand?.ChangeCanExecute();
      doorsturenCommand?.ChangeCanExecute();
      extraOptionsCommand?.ChangeCanExecute();
    }

    /// <summary>
    /// True only with the Berichten/Creeren privilege and when either the opened folder is not 4 or
    /// the loaded message's MapId is not 4. For example, mapId 4 with no message loaded gives false
    /// whatever the privilege; mapId 2 leaves it to the privilege.
    /// </summary>
    private bool HeeftBerichtMakenRecht()
    {
      return (mapId != 4 || (SelectedObject != null && SelectedObject.MapId != 4)) &&
        UserContextService.HasPrivilege(PrivilegeName.Berichten, AccessType.Creeren);
    }

    public override async Task RefreshDataAsync()
    {
      try
      {
        // First read comes from cache. If it returns null, the read-marking block is skipped and
        // only ShouldRefresh decides whether the API is asked.
        SelectedObject = await berichtProvider.GetBerichtAsync(id, mapId, Source.Cache, UserContextService.HuidigKindPersoonId);
        if (SelectedObject != null)
        {
          ApiErrorResult result = await TryApiCall(async () =>
          {
            // Marks as read only when online, permitted and still unread. A ProviderException here
            // is swallowed so the cache re-read below still runs.
            if (IsConnected && HeeftBerichtMakenRecht() && !SelectedObject.IsGelezen)
            {
              try
              {
                await berichtProvider.SetGelezenStatusBerichtAsync(SelectedObject, true, UserContextService.HuidigKindPersoonId);
              }
              catch (ProviderException) { }              
            }
            
            
            // The second cache read happens after marking, and HandleResult makes it the shown
            // message.
            Bericht bericht = await berichtProvider.GetBerichtAsync(id, mapId, Source.Cache, UserContextService.HuidigKindPersoonId);
            if (bericht != null)
            {
              await HandleResult(bericht);
            }
          }, false);
          await HandleApiErrorResult(result);
        }

        // Runs after the cache path even when the cache gave null; whether the API fetch follows
        // is left to ShouldRefresh.
        if(ShouldRefresh(SelectedObject))
          await GetDataExternalAsync();
      }
      catch (ProviderException exception)
      {
        // Provider failures show their own message; any other exception gets the default alert.
        await dialogService.ShowAlertAsync(exception.Message);
      }
      catch (Exception)
      {
        await dialogService.ShowAlertAsync();
      }

    }

    public override async Task GetDataExternalAsync()
    {
      ApiErrorResult result = await TryApiCall(async () =>
      {
        // An API read replaces the shown message, and the explicit notification makes the view
        // rebind.
        SelectedObject = await berichtProvider.GetBerichtAsync(id, mapId, Source.Api, UserContextService.HuidigKindPersoonId);
        RaisePropertyChanged(() => SelectedObject);
      }, false);
      await HandleApiErrorResult(result);
    }

    private async Task DeleteBericht(Bericht bericht)
    {
      ApiErrorResult apiErrorResult = await TryApiCall(async () =>
      {
        // A message whose MapId is already 3 is deleted through the provider. Any other message is
        // saved with MapId 3; for example, a message in map 1 becomes map 3 through
        // WijzigBerichtAsync.
        if (bericht.MapId == 3)
          await berichtProvider.DeleteBerichtAsync(bericht, UserContextService.HuidigKindPersoonId);
        else
        {
          bericht.MapId = 3;
          await berichtProvider.WijzigBerichtAsync(bericht, UserContextService.HuidigKindPersoonId);
        }
      }, false);
      await HandleApiErrorResult(apiErrorResult);
      // HandleDelete then clears the selection and navigates back.
      await HandleDelete(apiErrorResult);
    }

    private async Task HandleResult(Bericht bericht)
    {
      SelectedObject = bericht;
    }

    private async Task ExecuteExtraOptions()
    {
      // The first button is the message's current MarkeerStatus label. The switch matches the
      // returned string, so "Ongelezen" and "Gelezen" both toggle, and any other return does
      // nothing.
      string[] buttons = { SelectedObject.MarkeerStatus, "Verplaats" };
      switch (await dialogService.ShowActionSheet(buttons))
      {
        case "Ongelezen":
        case "Gelezen":
          await MarkeerOngelezen(SelectedObject);
          break;
        case "Verplaats":
          // Only opens the picker; the move itself happens later in OnMessageUpdate when that page
          // sends MessageDropped.
          await navigationService.NavigateToPageAsync(Pages.BerichtMappen, (SelectionMode.Bericht, false));
          break;
      }

    }

    private async Task HandleDelete(ApiErrorResult apiErrorResult)
    {
      SelectedObject = null;
      await navigationService.NavigateBackAsync();
    }

    private async Task MarkeerOngelezen(Bericht bericht)
    {

      ApiErrorResult apiErrorResult = await TryApiCall(async () =>
      {
        // Sends the inverse of the current IsGelezen, so the same action toggles either way.
        await berichtProvider.SetGelezenStatusBerichtAsync(bericht, !bericht.IsGelezen, UserContextService.HuidigKindPersoonId);
      }, false);
      await HandleApiErrorResult(apiErrorResult);
    }

    private async Task VerplaatsBericht(Bericht bericht, BerichtMap map)
    {
      ApiErrorResult apiErrorResult = await TryApiCall(async () =>
      {
        // MapId changes on the object before the save call. The page navigates back only when the
        // call succeeded.
        bericht.MapId = map.Id;
        await berichtProvider.WijzigBerichtAsync(bericht, UserContextService.HuidigKindPersoonId);
      }, false);
      await HandleApiErrorResult(apiErrorResult);

      if (apiErrorResult.Succes)
        await navigationService.NavigateBackAsync();
    }
  }
}
