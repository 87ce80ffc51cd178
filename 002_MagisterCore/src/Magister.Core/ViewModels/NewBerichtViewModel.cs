/*
 * Composes a new message, a reply or a forward. Initialize receives a (BerichtAction, id, mapId)
 * tuple and builds the working Bericht: a clone of the cached message for reply or forward,
 * otherwise a fresh one. It then prefixes the subject and quotes the old content. OnShow calls
 * Prepare, which adds the original sender as a recipient for replies, while the contact search
 * page adds others through a messenger subscription. KanVerzenden gates sending, and Send
 * assembles the final content and posts it.
 */
using Magister.Api;
using Magister.Api.Helper;
using Magister.Api.Helpers;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Core.Enums;
using Magister.Core.Helper;
using Magister.Core.Interfaces;
using Magister.Core.ObservableCollection;
using Magister.Core.Services;
using Magister.Core.ViewModels.Base;
using DravaRel.Models.Entities.Accounts;
using DravaRel.ViewModels.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Magister.Core.ViewModels
{
  public class NewBerichtViewModel : ViewModelDetail<Bericht>, IInitializable
  {
    private MagisterObservableCollection<Contact> contactPersonen;
    private readonly IBerichtProvider berichtProvider;

    /// <summary>
    /// The subject lives on SelectedObject, so the setter needs Initialize to have run; it then
    /// re-raises KanVerzenden and the command.
    /// </summary>
    public string Onderwerp
    {
      get { return SelectedObject?.Onderwerp; }
      set
      {
        if (Onderwerp == value) return;
        SelectedObject.Onderwerp = value;

        RaisePropertyChanged(() => KanVerzenden);
        RaisePropertyChanged(() => VerzendenCommand);
        RaisePropertyChanged(() => Onderwerp);
      }
    }

    public bool KanVerzenden
    {
      get
      {
        // Contacts with Id 0 do not count as recipients. A list holding only such contacts gives
        // false.
        List<Contact> verzendNaarContacten =
          SelectedContacts.Where(c=> c.Id != 0).ToList();
        
        // Also blocked while a send is in flight and when the subject is empty or whitespace.
        return !_isSending && !string.IsNullOrWhiteSpace(Onderwerp) && verzendNaarContacten != null && verzendNaarContacten.Any();
      }
    }

    private readonly IMessengerService messengerService;
    private Contact selectedItem;
    private List<Contact> _selectedContacts;
    private Command<Contact> cellSelectedCommand;
    private ICommand annulerenCommand;
    private Command verzendenCommand;
    private ICommand contactCommand;

    public NewBerichtViewModel(IBerichtProvider berichtProvider, IMessengerService messengerService) 
    {
      this.berichtProvider = berichtProvider ?? throw new ArgumentNullException(nameof(berichtProvider));
      this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
      _selectedContacts = new List<Contact>();
      // Contacts picked on the search page arrive here. The handler skips any contact whose Id is
      // already selected.
      messengerService.Subscribe<ContactZoekenViewModel, Contact>(this, ContactZoekenViewModel.MESSAGE_CONTACT_ADDED,OnContactAddedMessage);
    }

    private void OnContactAddedMessage(ContactZoekenViewModel vm, Contact contact)
    {
      if (SelectedContacts.FirstOrDefault(c => c.Id == contact.Id) == null)
        AddContact(contact);
    }

    public ICommand AnnulerenCommand => annulerenCommand ?? (annulerenCommand = new Command(async () => { await Annuleren(); }));

    public ICommand VerzendenCommand =>
      verzendenCommand ?? (verzendenCommand =
        new Command(async () => { await Verzenden(); }, () => KanVerzenden));
    
    /// <summary>
    /// Opens the contact search modal; the chosen contact returns through the message subscribed in
    /// the constructor.
    /// </summary>
    public ICommand ContactCommand => contactCommand = new Command((()=>
    {
      navigationService.NavigateToPageModalAsync(Pages.ContactZoeken);
    }));

    /// <summary>
    /// True only while Verzenden awaits Send, which keeps KanVerzenden false and blocks a second
    /// send.
    /// </summary>
    private bool _isSending;
    private bool isBeantwoorden;
    private bool isDoorsturen;
    private int id;
    private bool isNew;
    private int mapId;
    private BerichtAction berichtAction;

    public EventHandler <ContactAddedArgs> ContactAdded;
    /// <summary>
    /// Does nothing; the real setup happens in the synchronous Initialize.
    /// </summary>
    public Task InitializeAsync(object parameter)
    {
      return Task.FromResult(0);
    }

    protected override string OriginId => typeof(NewBerichtViewModel).Name;

    public void OnContactAdded(Contact contact)
    {
      // An Id 0 contact may already be in the list, because AddContact adds before calling this,
      // but it raises no event and no KanVerzenden refresh.
      if (contact.Id == 0)
      {
        return;
      }

      ContactAdded?.Invoke(this, new ContactAddedArgs{ SelectedContact = contact});
      RaisePropertyChanged(()=>KanVerzenden);
    }

    public void Initialize (object parameter)
    {
      (BerichtAction berichtAction, int id, int mapId) = ((BerichtAction, int, int)) parameter;
      this.berichtAction = berichtAction;
      this.id = id;
      this.mapId = mapId;
      isBeantwoorden = berichtAction == BerichtAction.Beantwoorden;
      isDoorsturen = berichtAction == BerichtAction.Doorsturen;
      isNew = berichtAction == BerichtAction.Nieuw;

      SelectedObject = null;    
      SelectedContacts.Clear();
      // Reply and forward need message id in the provider cache and work on its clone. A new
      // message takes mapId from the parameter and starts with an empty sender.
      Bericht bericht = isBeantwoorden || isDoorsturen ? berichtProvider.GetBerichtFromCache(id).Clone() : new Bericht{IsNieuw = true, MapId = mapId, Afzender = new Contact(), Ontvangers = null};
      SelectedObject = bericht;
      SetOnderwerpEnInhoud(bericht);
      RaisePropertyChanged(() => Title);
      RaisePropertyChanged(() => Onderwerp);
    }

    public override void OnShow()
    {
      Prepare();
      base.OnShow();
    }

    /// <summary>
    /// For replies the original sender becomes a recipient. AddContact's Id check keeps repeated
    /// OnShow calls from adding it twice.
    /// </summary>
    public void Prepare()
    {
      if (SelectedObject == null)
        return;

      if (isBeantwoorden && SelectedObject.Afzender != null)
      {
        AddContact(SelectedObject.Afzender);
      }
    }

    public async Task<bool> Send(Bericht bericht)
    {
      bool result = false;
      // Sets the recipient list, type Mail and the current time as Begin before posting.
      bericht.Ontvangers = SelectedContacts;
      bericht.HeeftBijlagen = false;
      bericht.Soort = Api.Enum.Soort.Mail;
      bericht.Begin = DateTime.Now;
      string origineleInhoud = bericht.Inhoud;
      // The new text goes through EntersToHtmlBR, then a <br/>, then the existing content, which
      // for replies and forwards holds the quoted header.
      bericht.Inhoud = $"{bericht.NieuweInhoud.EntersToHtmlBR()}<br/>{bericht.Inhoud}";
      

      ApiErrorResult apiErrorResult = await TryApiCall(async () =>
       {
         result = await berichtProvider.VerstuurBerichtAsync(bericht, UserContextService.HuidigKindPersoonId);
       }, false);

      // result stays false if TryApiCall caught a failure. Restoring the content stops a retry
      // from prepending the new text a second time.
      if (!result)
        bericht.Inhoud = origineleInhoud;

      await HandleApiErrorResult(apiErrorResult);

      return result;
    }

    public MagisterObservableCollection<Contact> ContactPersonen
    {
      get { return contactPersonen; }
      set
      {
        if (Equals(ContactPersonen, value)) return;
        contactPersonen = value;
        RaisePropertyChanged(() => ContactPersonen);
      }
    }

    public Command<Contact> CellSelectedCommand => cellSelectedCommand ?? (cellSelectedCommand = new Command<Contact>(c => { }));

    /// <summary>
    /// Adds only when no selected contact has the same Id, then calls OnContactAdded.
    /// </summary>
    public void AddContact(Contact contact)
    {
      if (_selectedContacts.FirstOrDefault(c => c.Id == contact.Id) == null)
      {
        _selectedContacts.Add(contact);
        OnContactAdded(contact);
      }
    }

    public void RemoveContact(Contact contact)
    {
      // List.Remove matches by Equals and removes the first match only.
      SelectedContacts.Remove(contact);
      RaisePropertyChanged(()=>KanVerzenden);
    }
    
    public Contact SelectedItem
    {
      get { return selectedItem; }
      set
      {
        if (Equals(selectedItem, value)) return;
        selectedItem = value;
        RaisePropertyChanged(() => SelectedItem);
      }
    }

    public List<Contact> SelectedContacts
    {
      get { return _selectedContacts; }
      set
      {
        if (Equals(SelectedContacts, value)) return;
        _selectedContacts = value;
        RaisePropertyChanged(()=>KanVerzenden);
        RaisePropertyChanged(()=>VerzendenCommand);
        RaisePropertyChanged(() => SelectedContacts);
      }
    }

    /// <summary>
    /// The title is the action's enum name, so it follows BerichtAction.
    /// </summary>
    public string Title => berichtAction.ToString();
    
    public override async Task RefreshDataAsync()
    {
    }

    public override Task GetDataExternalAsync()
    {
      return Task.FromResult(0);
    }

    private async Task Annuleren()
    {
      SelectedObject = null;
      await navigationService.NavigateBackAsync();
    }

    private async Task Verzenden()
    {
      try
      {
        // The finally block resets the flag even if Send throws. The keyboard is hidden and the
        // page closed only on success.
        _isSending = true;
        Bericht bericht = SelectedObject;
        if (await Send(bericht))
        {
          DependencyContainer.Instance.Resolve<IKeyBoardHelper>().HideKeyboard();
          await navigationService.NavigateBackAsync();
        }
      }
      finally
      {
        _isSending = false;
      }
    }

    private void SetOnderwerpEnInhoud(Bericht bericht)
    {
      // For reply and forward, a header block is put in front of the old body: sender name, sent
      // date, recipients and subject.
      if (isBeantwoorden || isDoorsturen)
        SelectedObject.Inhoud = $"<hr/>" +
                             $"<b>Van:</b> {SelectedObject.Afzender.VolledigeNaam} " +
                             $"<br/>" +
                             $"<b>Verzonden:</b> {SelectedObject.DatumVerzonden}" +
                             $"<br/>" +
                             $"<b>Aan:</b> {SelectedObject.DisplayOntvangers}<br/>" +
                             $"<b>Onderwerp:</b> {SelectedObject.Onderwerp}<br/>" +
                             $"<br/>" + SelectedObject.Inhoud;
      // Forwards get "FW: " and replies "RE: ", so a forward of "Rooster" becomes "FW: Rooster";
      // new messages keep their subject.
      SelectedObject.Onderwerp = (isDoorsturen ? "FW: " : (isBeantwoorden ? "RE: " : "")) + SelectedObject.Onderwerp;

    }
  }
}
