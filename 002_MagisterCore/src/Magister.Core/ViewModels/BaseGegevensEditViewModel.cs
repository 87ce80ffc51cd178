/*
 * Backs an edit screen for Mobiel, Email and EmailPrive, which the Leerling and Ouder edit view
 * models both derive from. A subclass's Initialize assigns persoonlijkeGegevens and then the three
 * field values. From then on, each setter re-announces KanOpslaan and OpslaanCommand so bindings
 * re-read whether saving is allowed. KanOpslaan requires that at least one value differs from the
 * model and that each non-empty value matches its format pattern. OpslaanCommand runs
 * PutPersoonlijkeGegevens, which awaits the subclass's PutPersoonlijkeGegevensApiCall, and
 * navigates back only when that reports success.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Magister.Api.Model;
using Magister.Core.Resource;
using Magister.Core.ViewModels.Base;
using DravaRel.Models.Entities.Accounts;
using Xamarin.Forms;

namespace Magister.Core.ViewModels
{
    public partial class BaseGegevensEditViewModel : ViewModelDetail<PersoonlijkeGegevens>
    {
        #region const
        protected override string OriginId => typeof(BaseGegevensEditViewModel).Name;
        #endregion
        #region Member vars
        /// <summary>
        /// Both commands are created on the first read of their properties and cached in these
        /// fields.
        /// </summary>
        internal ICommand annulerenCommand;
        internal ICommand opslaanCommand;
        // model waarin de persoonlijke gegevens zitten
        internal PersoonlijkeGegevens persoonlijkeGegevens;

        /// <summary>
        /// Working copies of the edited values. They stay null until a subclass's Initialize fills
        /// them, and they are compared against persoonlijkeGegevens to detect changes.
        /// </summary>
        internal string email;
        internal string emailPrive;
        internal string mobiel;
        #endregion
        #region Properties
        /// <summary>
        /// Exposed as a length limit for the input. The mobile pattern in
        /// KanProfrofielGegevensOpslaan would accept up to 20 digits plus separators, so this is
        /// the tighter bound wherever it is applied.
        /// </summary>
        public int MobielMaxLengteInvoer => 15;
        public string Mobiel
        {
            get => mobiel;
            set
            {
                // Returns early on an ordinal-equal value so no events are raised. Null and empty
                // string count as different here.
                if (string.Equals(mobiel, value, StringComparison.Ordinal)) return;

                mobiel = value;

                // A new value can flip KanOpslaan, so both it and the command are re-announced for
                // anything bound to them.
                RaisePropertyChanged("KanOpslaan");
                RaisePropertyChanged("OpslaanCommand");
                RaisePropertyChanged("Mobiel");

                RaisePropertyChanged(() => KanOpslaan);
            }
        }
        public string Email
        {
            get => email;
            set
            {
                if (string.Equals(email, value, StringComparison.Ordinal)) return;

                email = value;

                RaisePropertyChanged("KanOpslaan");
                RaisePropertyChanged("OpslaanCommand");
                RaisePropertyChanged("Email");

                RaisePropertyChanged(() => KanOpslaan);
            }
        }
        public string EmailPrive
        {
            get => emailPrive;
            set
            {
                if (string.Equals(emailPrive, value, StringComparison.Ordinal)) return;

                emailPrive = value;

                RaisePropertyChanged("KanOpslaan");
                RaisePropertyChanged("OpslaanCommand");
                RaisePropertyChanged("EmailPrive");
                RaisePropertyChanged(() => KanOpslaan);
            }
        }
        /// <summary>
        /// Recomputed on every read, so listeners only see a new value after a setter raises its
        /// change event.
        /// </summary>
        public bool KanOpslaan => KanProfrofielGegevensOpslaan();

        /// <summary>
        /// Actieve gebruiker heeft recht om persoonlijke informatie te wijzigen
        /// </summary>
        public bool HeeftRechtOmMobielTeWijzigen => UserContextService.HasPrivilege(PrivilegeName.PersoonlijkeInfo31, AccessType.Edit);

        /// <summary>
        /// Actieve gebruiker heeft recht om persoonlijke informatie te wijzigen
        /// </summary>
        public bool HeeftRechtOmEmailPriveTeWijzigen => UserContextService.HasPrivilege(PrivilegeName.PersoonlijkeInfo30, AccessType.Edit);

        /// <summary>
        /// Actieve gebruiker heeft recht om persoonlijke informatie te wijzigen
        /// </summary>
        public bool HeeftRechtOmEmailTeWijzigen => UserContextService.HasPrivilege(PrivilegeName.PersoonlijkeInfo29, AccessType.Edit);

        /// <summary>
        /// Cancelling only navigates back. Nothing is written to persoonlijkeGegevens or sent.
        /// </summary>
        public ICommand AnnulerenCommand => annulerenCommand ?? (annulerenCommand = new Command(async () =>
        {
            await navigationService.NavigateBackAsync();
        }));

        /// <summary>
        /// The canExecute delegate reads KanOpslaan. On a failed save the page stays open with the
        /// edits intact.
        /// </summary>
        public ICommand OpslaanCommand => opslaanCommand ?? (opslaanCommand = new Command(async () =>
        {
            if (await PutPersoonlijkeGegevens())
                await navigationService.NavigateBackAsync();
        }, () => KanOpslaan));
        #endregion

        #region Methods

        /// <summary>
        /// resulteert in een true of false als het opslaan is gelukt.
        /// </summary>
        private async Task<bool> PutPersoonlijkeGegevens()
        {
            // The result goes through HandleApiErrorResult before its Succes flag is returned,
            // whether or not the caller then navigates.
            ApiErrorResult result = await PutPersoonlijkeGegevensApiCall();
            await HandleApiErrorResult(result);

            return result.Succes;
        }

        /// <summary>
        /// Nothing is fetched remotely here; the data comes from the subclass's Initialize, so both
        /// refresh paths complete immediately.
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
        /// kijkt of de huidige waardes afwijken van het model.
        /// </summary>
        internal virtual bool ProfielGegevensBevatWijzigingen()
        {
            // A null model means nothing is loaded, so there is no change and saving stays
            // disabled. String != is value equality, so a null in the model against an empty input
            // still counts as a change.
            return persoonlijkeGegevens != null && (persoonlijkeGegevens.Communicatie.Mobiel != Mobiel ||
                                                    persoonlijkeGegevens.Communicatie.Email != Email ||
                                                    persoonlijkeGegevens.Communicatie.EmailPrive != EmailPrive);
        }

        private bool KanProfrofielGegevensOpslaan()
        {
            var bevatWijzigingen = ProfielGegevensBevatWijzigingen();

            // kijken of de emailadressen leeg zijn of een goed formaat hebben.
            var eMailPriveCorrect = string.IsNullOrEmpty(EmailPrive) || Regex.IsMatch(EmailPrive,
                                        @"\A[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])+\z",
                                        RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));

            var eMailCorrect = string.IsNullOrEmpty(Email) || Regex.IsMatch(Email,
                                        @"\A[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])+\z",
                                        RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));

            // Kijk of het mobielnummer leeg is of een goed formaat heeft.
            var mobielCorrect = string.IsNullOrEmpty(Mobiel) ||  Regex.IsMatch(Mobiel,
                                        @"^\(?\+?([0-9]{2,4})\)?[-. ]?([0-9]{1,4})[-. ]?([0-9]{1,4})[-. ]?([0-9]{0,4})[-. ]?([0-9]{0,4})$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));

            // The mobile pattern allows an optional (, an optional +, 2–4 digits and an optional
            // ), then groups of 1–4, 1–4, 0–4 and 0–4 digits, each optionally preceded by -, . or
            // a space. For example, 06-12345678 matches as 06, 1234, 5678. Saving needs a change
            // plus all three formats valid.
            return bevatWijzigingen && mobielCorrect && eMailCorrect && eMailPriveCorrect;
        }
        #endregion
    }
}
