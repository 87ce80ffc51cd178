/*
 * Holds one child's row in OuderavondViewModel.PersoneelKindSelecties. The constructor copies the
 * child's name and id, the invitation id, both limits and the current conversation count from a
 * Persoon and an Uitnodiging. UpdateKeuzeOmschrijving re-reads the count when the parent view
 * model refreshes. KeuzeOmschrijving and PersoneelKeuzeGemaakt derive from that count, and the
 * navigation command passes a tuple that identifies the invitation and child.
 */
using System;
using Magister.Api;
using Magister.Api.Model;
using Magister.Api.Model.Ouderavonden;
using Magister.Core.Enums;
using Magister.Core.ViewModels.Base;
using Xamarin.Forms;

namespace Magister.Core.ViewModels.Ouderavonden
{
    public class PersoneelKindSelectieViewModel : BaseViewModel
    {
        private int _idKind;
        public int IdKind
        {
            get { return _idKind; }
            private set
            {
                if (_idKind == value)
                    return;
                _idKind = value;
                OnPropertyChanged(nameof(IdKind));
            }
        }
        
        private string _kindnaam;
        public string Kindnaam
        {
            get { return _kindnaam; }
            private set
            {
                if (string.Equals(_kindnaam, value, StringComparison.Ordinal))
                    return;
                _kindnaam = value;
                OnPropertyChanged(nameof(Kindnaam));
            }
        }

        private int _uitnodigingId;
        public int UitnodigingId
        {
            get { return _uitnodigingId; }
            private set
            {
                if (_uitnodigingId == value)
                    return;
                _uitnodigingId = value;
                OnPropertyChanged(nameof(UitnodigingId));
            }
        }
        private int _maximaalAantalGesprekKindPerOuder;
        public int MaximaalAantalGesprekKindPerOuder
        {
            get { return _maximaalAantalGesprekKindPerOuder; }
            private set
            {
                if (_maximaalAantalGesprekKindPerOuder == value)
                    return;
                _maximaalAantalGesprekKindPerOuder = value;
                OnPropertyChanged(nameof(MaximaalAantalGesprekKindPerOuder));
            }
        }
        private int _maximaalAantalGesprekPerKind;
        /// <summary>
        /// Only this limit appears in KeuzeOmschrijving, so a change re-announces that text.
        /// </summary>
        public int MaximaalAantalGesprekPerKind
        {
            get { return _maximaalAantalGesprekPerKind; }
            private set
            {
                if (_maximaalAantalGesprekPerKind == value)
                    return;
                _maximaalAantalGesprekPerKind = value;
                OnPropertyChanged(nameof(KeuzeOmschrijving));
                OnPropertyChanged(nameof(MaximaalAantalGesprekPerKind));
            }
        }
        private int _aantalGesprekkenKind;
        /// <summary>
        /// Both KeuzeOmschrijving and PersoneelKeuzeGemaakt derive from this count, so the setter
        /// re-announces both.
        /// </summary>
        public int AantalGesprekkenKind
        {
            get { return _aantalGesprekkenKind; }
            private set
            {
                if (_aantalGesprekkenKind == value)
                    return;
                _aantalGesprekkenKind = value;
                OnPropertyChanged(nameof(KeuzeOmschrijving));
                OnPropertyChanged(nameof(PersoneelKeuzeGemaakt));
                OnPropertyChanged(nameof(AantalGesprekkenKind));
            }
        }

        public PersoneelKindSelectieViewModel(Uitnodiging uitnodiging, Persoon kind)
        {
            Kindnaam = kind.OfficieleVoornamen;
            IdKind = kind.PersoonId;
            UitnodigingId = uitnodiging.Id;
            // uitnodiging.OuderavondInschrijving must be non-null, because the count for this
            // child is read from it directly.
            AantalGesprekkenKind = uitnodiging.OuderavondInschrijving.AantalGesprekkenKind(IdKind);
            MaximaalAantalGesprekKindPerOuder = uitnodiging.MaximaalAantalGesprekkenPerOuder;
            MaximaalAantalGesprekPerKind = uitnodiging.MaximaalAantalGesprekkenPerKind;
        }

        /// <summary>
        /// A new Command is built on every read. The tuple (UitnodigingId, IdKind, Kindnaam) is the
        /// navigation parameter, and the command can always execute.
        /// </summary>
        public Command NavigateToPersoneelKeuzeCommand => new Command(async () => 
        {
            await DependencyContainer.Instance.Resolve<Interfaces.INavigationService>().NavigateToPageAsync(
                Pages.OuderavondPersoneelKeuze, 
                (UitnodigingId, IdKind, Kindnaam), 
                false);
        }, () => true);
        
        public string KeuzeOmschrijving
        {
            get
            {
                // With a count of 0 or less, a fixed text is returned. Otherwise 1 gets singular
                // "gesprek" and anything higher the plural, e.g. count 2 with limit 3 gives "2
                // gesprekken (max. 3)".
                if (!this.PersoneelKeuzeGemaakt)
                    return "Geen selectie gemaakt";
                
                string gesprekken = this.AantalGesprekkenKind > 1 ? "gesprekken" : "gesprek";
                return $"{this.AantalGesprekkenKind} {gesprekken} (max. {MaximaalAantalGesprekPerKind})";
            }
        }
        public bool PersoneelKeuzeGemaakt => this.AantalGesprekkenKind > 0;
        
        internal void UpdateKeuzeOmschrijving(Uitnodiging uitnodiging)
        {
            // The setter already raises both derived properties when the count changes; the
            // explicit raises here also fire when the count stays the same.
            AantalGesprekkenKind = uitnodiging.OuderavondInschrijving.AantalGesprekkenKind(IdKind);
            RaisePropertyChanged(() => PersoneelKeuzeGemaakt);
            RaisePropertyChanged(() => KeuzeOmschrijving);
        }
    }
}
