/*
 * Edits or creates a single Afspraak. Initialize copies an incoming Afspraak into bindable fields
 * and records its id, where -1 marks a new one. The time setters keep start before end and refresh
 * the save command's enabled state. OpslaanCommand has CreateAfspraak build a fresh Afspraak from
 * the fields. Save then posts it when its id is 0 or updates it otherwise, and the page navigates
 * back only on success. Initialize has to run before saving, since TypeAfspraak is parsed and
 * would otherwise be null.
 */
using Magister.Api.Enum;
using Magister.Api.Model;
using Magister.Api.Model.Base;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Interfaces;
using Magister.Core.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using static Magister.Api.Helper.DateTimeHelper;
using Command = Xamarin.Forms.Command;

namespace Magister.Core.ViewModels
{
    public class EditAfspraakViewModel : ViewModelDetail<Afspraak>, IInitializable
    {
        private readonly IAfsprakenProvider afsprakenProvider;
        /// <summary>
        /// -1 marks a new appointment. CreateAfspraak maps it to AfspraakId 0, which makes Save
        /// post instead of update.
        /// </summary>
        private int id;
        private ICommand annulerenCommand, opslaanCommand;
        private string onderwerp;
        private bool duurtHeleDag;
        /// <summary>
        /// Keeps OpslaanCommand from starting a second save while one is still awaited.
        /// </summary>
        private bool isSaving;

        public EditAfspraakViewModel(IAfsprakenProvider afsprakenProvider)
        {
            this.afsprakenProvider = afsprakenProvider ?? throw new ArgumentNullException(nameof(afsprakenProvider));

            // Fills the type picker with the names of two AfspraakType values. TypeAfspraak must
            // later hold a name Enum.Parse accepts in CreateAfspraak.
            InitAfspraakTypeItems();
        }

        public List<string> AfspraakTypeItems
        {
            get => _afspraakTypeItems;
            set
            {
                // This is a reference comparison, so a new list with the same items still
                // notifies.
                if (Equals(AfspraakTypeItems, value)) return;

                _afspraakTypeItems = value;

                RaisePropertyChanged("AfspraakTypeItems");
            }
        }

        public string TypeAfspraak
        {
            get => _typeAfspraak;
            set
            {
                if (string.Equals(_typeAfspraak, value, StringComparison.Ordinal)) return;

                _typeAfspraak = value;

                RaisePropertyChanged("TypeAfspraak");
            }
        }

        public DateTime Date
        {
            get => _date;
            set
            {
                if (DateTime.Equals(_date, value)) return;

                _date = value;

                RaisePropertyChanged("Date");
            }
        }

        public string Onderwerp
        {
            get => onderwerp;
            set
            {
                if (string.Equals(onderwerp, value, StringComparison.Ordinal)) return;

                onderwerp = value;

                // ChangeCanExecute makes bound controls re-query KanOpslaan. Before OpslaanCommand
                // is first read the field is null, so the call is skipped.
                RaisePropertyChanged("OpslaanCommand");
                RaisePropertyChanged("Onderwerp");
                RaisePropertyChanged("KanOpslaan");
                (opslaanCommand as Command)?.ChangeCanExecute();
            }
        }

        public string Inhoud
        {
            get => _inhoud;
            set
            {
                if (string.Equals(_inhoud, value, StringComparison.Ordinal)) return;

                _inhoud = value;

                RaisePropertyChanged("Inhoud");
            }
        }

        public string Lokatie
        {
            get => _lokatie;
            set
            {
                if (string.Equals(_lokatie, value, StringComparison.Ordinal)) return;

                _lokatie = value;

                RaisePropertyChanged("Lokatie");
            }
        }

        public TimeSpan StartTijd
        {
            get => _startTijd;
            set
            {
                if (TimeSpan.Equals(_startTijd, value)) return;

                _startTijd = value;

                RaisePropertyChanged("KanOpslaan");
                RaisePropertyChanged("OpslaanCommand");
                RaisePropertyChanged("StartTijd");

                // Runs after the field is stored so the helper sees the new start. The helper
                // writes _eindTijd directly, bypassing the EindTijd setter, so the two adjustments
                // cannot set each other off.
                IncreaseEindTijdIfNecessary(value);
                (opslaanCommand as Command)?.ChangeCanExecute();
            }
        }

        public TimeSpan EindTijd
        {
            get => _eindTijd;
            set
            {
                if (TimeSpan.Equals(_eindTijd, value)) return;

                _eindTijd = value;

                RaisePropertyChanged("KanOpslaan");
                RaisePropertyChanged("OpslaanCommand");
                RaisePropertyChanged("EindTijd");

                // Mirror of the start case: an end at or before the start moves _startTijd, again
                // without going through the StartTijd setter.
                DecreaseStartTijdIfNecessary(value);
                (opslaanCommand as Command)?.ChangeCanExecute();
            }
        }

        public bool DuurtHeleDag
        {
            get => duurtHeleDag;
            set
            {
                if (duurtHeleDag == value) return;

                duurtHeleDag = value;

                RaisePropertyChanged("KanOpslaan");
                RaisePropertyChanged("OpslaanCommand");
                // ShowTijden is derived from this flag, so its change is announced here too.
                RaisePropertyChanged("ShowTijden");
                RaisePropertyChanged("DuurtHeleDag");
                (opslaanCommand as Command)?.ChangeCanExecute();
            }
        }

        public bool KanOpslaan => KanAfspraakOpslaan();

        public ICommand AnnulerenCommand => annulerenCommand ?? (annulerenCommand = new Command(async () =>
        {
            await navigationService.NavigateBackAsync();
        }));

        public ICommand OpslaanCommand => opslaanCommand ?? (opslaanCommand = new Command(async () =>
        {
            // While a save is in flight, further taps do nothing. The flag is cleared once Save
            // returns, whether it succeeded or not.
            if(!isSaving)
            {
                isSaving = true;

                var success = await Save();

                isSaving = false;

                // On failure the page stays open with the entered values.
                if (success)
                    await navigationService.NavigateBackAsync();
            }
        }, () => KanOpslaan));


        public bool ShowTijden => !DuurtHeleDag;

        private List<string> _afspraakTypeItems;
        private string _typeAfspraak;
        private DateTime _date;
        private string _inhoud;
        private string _lokatie;
        private TimeSpan _startTijd;
        private TimeSpan _eindTijd;

        protected override string OriginId => typeof(EditAfspraakViewModel).Name;

        private async Task<bool> Save()
        {
            var afspraak = CreateAfspraak();

            // Id 0 selects PostAfspraakAsync and any other id selects UpdateAfspraakAsync; both
            // pass UserContextService.HuidigKindPersoonId. An incoming AfspraakId of 0 also posts,
            // but then with IsNieuw false.
            ApiErrorResult result = await TryApiCall(async () =>
            {
                if(afspraak.AfspraakId == 0)
                {
                    await afsprakenProvider.PostAfspraakAsync(afspraak, UserContextService.HuidigKindPersoonId);
                }
                else
                {
                    await afsprakenProvider.UpdateAfspraakAsync(afspraak, UserContextService.HuidigKindPersoonId);
                }
            }, false);
            // The result is handled before its Succes flag goes back to OpslaanCommand.
            await HandleApiErrorResult(result);

            return result.Succes;
        }

        private bool KanAfspraakOpslaan()
        {
            // Saving needs IsConnected, a subject with at least one non-space character, and a
            // start strictly before the end unless the appointment lasts all day. For example,
            // 09:00–09:00 is rejected, but it is accepted with DuurtHeleDag set.
            return IsConnected
                &&
                !string.IsNullOrWhiteSpace(Onderwerp)
                &&
                (StartTijd < EindTijd || DuurtHeleDag);
            
        }

        private void InitAfspraakTypeItems()
        {
            // Assigning the new list through the property raises AfspraakTypeItems once; the two
            // Adds afterwards raise nothing.
            AfspraakTypeItems = new List<string>();

            AfspraakTypeItems.Add(AfspraakType.Afspraak.ToString());
            AfspraakTypeItems.Add(AfspraakType.Huiswerk.ToString());
        }

        private Afspraak CreateAfspraak()
        {
            // Times are added to the calendar day of Date (StartTijd 10:30 gives 10:30 on that
            // day) and converted with ToUniversalTime. A whole-day appointment runs from that
            // day's midnight to the next day's midnight and ignores both times. Status, InfoType,
            // Subtype and WeergaveType are fixed values. Enum.Parse throws if TypeAfspraak is null
            // or not an AfspraakType name.
            var afspraak = new Afspraak
            {
                AfspraakId = id == -1 ? 0 : id,
                IsNieuw = id == -1 ? true : false,
                DuurtHeleDag = DuurtHeleDag,
                Begin = DuurtHeleDag == false ? (Date.Date + StartTijd).ToUniversalTime() : Date.Date.ToUniversalTime(),
                Einde = DuurtHeleDag == false ? (Date.Date + EindTijd).ToUniversalTime() : (Date.Date.AddDays(1)).ToUniversalTime(),
                Status = Status.Ingepland,
                Type = (AfspraakType)System.Enum.Parse(typeof(AfspraakType), TypeAfspraak),
                InfoType =  InfoType.Normaal,
                Subtype = AfspraakSubtype.Gewoon,
                WeergaveType = 1,
                Onderwerp = Onderwerp,
                Lokatie = Lokatie,
                Inhoud = Inhoud
            };

            return afspraak;
        }

        private void IncreaseEindTijdIfNecessary(TimeSpan newStartTijd)
        {
            // Equality also triggers the adjustment. For example, start 10:00 with end 09:00
            // passes 23:59:59 and 11:00 to MinTimeSpan, while start 23:30 passes 23:59:59 and
            // 24:30.
            if (newStartTijd >= _eindTijd)
            {
                _eindTijd = MinTimeSpan(new TimeSpan(23, 59, 59), _startTijd.Add(new TimeSpan(1, 0, 0)));

                RaisePropertyChanged("EindTijd");
            }
        }

        private void DecreaseStartTijdIfNecessary(TimeSpan newEindTijd)
        {
            if (newEindTijd <= _startTijd)
            {
                // End 08:00 at or before the start passes 00:00 and 07:00 to MaxTimeSpan, while
                // end 00:30 passes 00:00 and minus 30 minutes.
                _startTijd = new TimeSpan(0, 0, 0).MaxTimeSpan(_eindTijd.Add(-new TimeSpan(1, 0, 0)));
                
                RaisePropertyChanged("StartTijd");
            }
        }

        /// <summary>
        /// Nothing to fetch; the appointment arrives through Initialize.
        /// </summary>
        public override Task GetDataExternalAsync()
        {
            return Task.FromResult(0);
        }

        public override Task RefreshDataAsync()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// A no-op; all setup happens in the synchronous Initialize.
        /// </summary>
        public async Task InitializeAsync(object parameter)
        {
            await Task.FromResult(0);
        }

        public void Initialize(object parameter)
        {
            // Any other type, null included, is rejected with ArgumentException.
            if (!(parameter is Afspraak))
                throw new ArgumentException();

            var afspraak = (Afspraak)parameter;
            
            this.id = afspraak.AfspraakId;

            this.TypeAfspraak = afspraak.Type.ToString();
            // StartTijd is assigned before EindTijd, so the first setter may move _eindTijd and
            // the second then replaces it with the stored end. If that stored end is not after the
            // start, the start is moved back instead.
            this.StartTijd = afspraak.TijdStart;
            this.EindTijd = afspraak.TijdEinde;
            this.Date = afspraak.LocalBegin;
            this.Onderwerp = afspraak.Onderwerp;
            this.Lokatie = afspraak.Lokatie;
            this.Inhoud = afspraak.Inhoud;
            // Assigned after the times, so the time adjustments above run even for whole-day
            // appointments.
            this.DuurtHeleDag = afspraak.DuurtHeleDag;

            // This changes the caller's object; the list is not part of what CreateAfspraak
            // builds.
            if(afspraak.Studiewijzers == null)
                afspraak.Studiewijzers = new List<Studiewijzer>();

            // The title follows the same -1 convention as CreateAfspraak.
            PageTitle = id == -1 ? "Nieuw" : "Bewerken";
        }
    }
}
