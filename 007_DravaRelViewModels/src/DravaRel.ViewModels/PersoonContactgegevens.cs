/*
 * Builds the list of display rows for a person's contact page and raises change notifications so a
 * bound view can refresh. Initialize reads the person from the "deelnemer" navigation parameter
 * and runs the loads one after another. For a Leerling it also loads the parents. When that chain
 * ends, it turns the person and any parents into rows and assigns them to Details in a single
 * step. Each row is tagged with an automation id: "Persoon" for the person's own data, a parent's
 * title text for that parent's rows, and "Entry" for layout and title rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using DynamicData;
using DravaRel.Models;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Extensions;
using DravaRel.Utils;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using Prism.Logging;
using Prism.Navigation;
using ReactiveUI;

namespace DravaRel.ViewModels
{
    public class PersoonContactgegevensViewModel : ViewModelBase
    {
        private const string PersoonAutomationId = "Persoon";

        private Persoon? persoon;
        [System.Diagnostics.CodeAnalysis.SuppressMessage("CodeSmell", "S3604:Member initializer values should not be redundant", Justification = "Prevents compiler warning")]
        private List<PersoonContactDetailRow>? conDetails;

        public PersoonContactgegevensViewModel(IModel model, IServices services) : base(model, services)
        {
        }

        public Persoon? Persoon
        {
            get => persoon;
            private set
            {
                if (Equals(persoon, value))
                {
                    return;
                }

                persoon = value;
                // The constant's value equals the property name, so this notification names
                // Persoon.
                OnPropertyChanged(PersoonAutomationId);
            }
        }

        public List<PersoonContactDetailRow>? Details
        {
            get => conDetails;
            set
            {
                if (Equals(Details, value))
                {
                    return;
                }

                conDetails = value;
                OnPropertyChanged(nameof(Details));
            }
        }

        private ITranslationService T => Services.UI.TranslationService;

        public override IObservable<Unit> Initialize(INavigationParameters parameters)
        {
            // Without the parameter, Details stays unset and a single completed Unit is returned.
            if (parameters.TryGetValue("deelnemer", out Persoon? p))
            {
                Persoon = p;
                // Concat subscribes to each load only after the previous one completes.
                // Observable.If without an else source yields an empty sequence, so a non-Leerling
                // skips the parent load.
                return Model.Personen.ExtendPersoonWithDetails(p)
                    .Concat(Model.Personen.ExtendPersoonWithAdresAndContactGegevens(p, Model.Accounts.ActiveUserAccount))
                    .Concat(Observable.If(() => p is Leerling, Model.Personen.ExtendLeerlingWithGegevensAndOuders(p as Leerling, Model.Accounts.ActiveUserAccount)))
                    .FinallyOnMainThread(() =>
                    {
                        var rows = new List<PersoonContactDetailRow>();
                        rows.Add(FormatPersoon(p));
                        // Parents are sorted by Volgnummer, and the index refers to that sorted
                        // order. With two parents, only the first gets a trailing separator, so
                        // the list never ends in blank space.
                        rows.Add(p is Leerling l ? l.Ouders.OrderBy(o => o.Volgnummer).SelectMany((o, i) => FormatOuder(o, i == l.Ouders.Count - 1)).ToList() : new List<PersoonContactDetailRow>());
                        Details = rows;
                    });
            }

            return Observable.Return(Unit.Default);
        }

        private List<PersoonContactDetailRow> FormatPersoon(Persoon persoon)
        {
            var contactDetails = new List<PersoonContactDetailRow>();
            contactDetails.Add(FormatContactGegevens(persoon.Contactgegevens, PersoonAutomationId).Intersperse(Spacer()));
            contactDetails.Add(Spacer());
            contactDetails.Add(FormatAdresGegevens(persoon.Adresgegevens, PersoonAutomationId).Intersperse(Spacer()));
            contactDetails.Add(Spacer());
            // The birth-date row is added only when a date exists, because GeboorteDatum
            // dereferences the value with the null-forgiving operator.
            contactDetails.AddRange(persoon.GeboorteDatum.HasValue ? new List<PersoonContactDetailRow>
            {
                GeboorteDatum(persoon)
                , Spacer()
            } : new List<PersoonContactDetailRow>());

            // The last row doubles as the header for the parents section: a Leerling with parents
            // gets the translated OudersVerzorgers title, and anyone else gets a plain spacer.
            contactDetails.AddRange(new List<PersoonContactDetailRow>
            {
                Geslacht(persoon)
                , persoon is Leerling l && l.Ouders.Any() ? TitleRow(T.Translate(() => AppResources.OudersVerzorgers)) : Spacer()
            });

            return contactDetails;
        }

        private List<PersoonContactDetailRow> FormatOuder(Ouder ouder, bool isLastOuder)
        {
            // The title text serves both as the first row's label and as the automation id for
            // every row belonging to this parent.
            var titleRow = FormatOuderTitle(ouder);
            var contactDetails = new List<PersoonContactDetailRow>()
            {
                new PersoonContactDetailRow(Services, titleRow, ouder.VerzorgerType ?? string.Empty, PersoonContactDetailRow.Type.Text, titleRow),
                Spacer(),
            };
            contactDetails.Add(FormatContactGegevens(ouder.Contactgegevens, titleRow).Intersperse(Spacer()));
            contactDetails.Add(Spacer());
            contactDetails.Add(FormatAdresGegevens(ouder.Adresgegevens, titleRow).Intersperse(Spacer()));
            contactDetails.AddRange(isLastOuder ? new List<PersoonContactDetailRow>() : new List<PersoonContactDetailRow> { Whitespace() });

            return contactDetails;
        }

        private string FormatOuderTitle(Ouder ouder) =>
            $"{ouder.Aanhef?.Omschrijving} {ouder.Voorletters} {ouder.Achternaam}";

        /// <summary>
        /// Empty parts collapse through the trims. For example, Straat "A", Huisnummer "1" and an
        /// empty Toevoeging give "A 1" on the first line. If every field is empty, the joined
        /// newline is trimmed away and the result is an empty string.
        /// </summary>
        private string FormatAdres(Adresgegevens a) =>
            string.Join(Environment.NewLine, new[] { $"{a.Straat} {a.Huisnummer} {a.Toevoeging}".Trim(), $"{a.Postcode} {a.Plaats}".Trim() }).Trim();

        /// <summary>
        /// A secret phone number passes even with a blank number, because the row shows the
        /// translated Geheim text instead of the number.
        /// </summary>
        private bool IsValidContactGegeven(ContactgegevenBase contactgegeven) =>
            (contactgegeven is ContactGegevenEmail email && !string.IsNullOrWhiteSpace(email.Emailadres))
            || (contactgegeven is ContactGegevenTelefoonnummer telefoon && (!string.IsNullOrWhiteSpace(telefoon.Telefoonnummer) || telefoon.IsGeheim));

        private IEnumerable<PersoonContactDetailRow> FormatContactGegevens(IEnumerable<ContactgegevenBase> gegevens, string persoon) =>
            gegevens.Where(IsValidContactGegeven).Select(g => Contact(g, persoon));

        /// <summary>
        /// Only visiting addresses (AdresType.Bezoek) are shown; every other address type is
        /// dropped.
        /// </summary>
        private IEnumerable<PersoonContactDetailRow> FormatAdresGegevens(IEnumerable<Adresgegevens> gegevens, string persoon) =>
            gegevens.Where(adres => adres.Type == AdresType.Bezoek).Select(c => Adres(c, persoon));

        /// <summary>
        /// The Whitespace fallback covers contact types other than phone or email. After
        /// IsValidContactGegeven filters the input, it is not expected to be reached.
        /// </summary>
        private PersoonContactDetailRow Contact(ContactgegevenBase gegeven, string persoon) =>
            gegeven is ContactGegevenTelefoonnummer tel ? Telefoon(tel, persoon) : gegeven is ContactGegevenEmail email ? Email(email.Emailadres, persoon) : Whitespace()!;

        /// <summary>
        /// The label uses Soort when it is not blank and falls back to Label otherwise.
        /// </summary>
        private PersoonContactDetailRow Telefoon(ContactGegevenTelefoonnummer tel, string persoon) =>
            new PersoonContactDetailRow(Services, string.IsNullOrWhiteSpace(tel.Soort) ? tel.Label : tel.Soort,
                tel.IsGeheim ? T.Translate(() => AppResources.Geheim) : tel.Telefoonnummer,
                PersoonContactDetailRow.Type.Text, persoon);

        private PersoonContactDetailRow Email(string email, string persoon) =>
            new PersoonContactDetailRow(Services, T.Translate(() => AppResources.Emailadres), email,
                PersoonContactDetailRow.Type.Text, persoon);

        /// <summary>
        /// Whitespace and Spacer rows differ only in their Type, which the view can presumably
        /// render with different spacing.
        /// </summary>
        private PersoonContactDetailRow Whitespace() => new PersoonContactDetailRow(Services, string.Empty, string.Empty, PersoonContactDetailRow.Type.Whitespace, "Entry");
        private PersoonContactDetailRow Spacer() => new PersoonContactDetailRow(Services, string.Empty, string.Empty, PersoonContactDetailRow.Type.Spacer, "Entry");

        private PersoonContactDetailRow TitleRow(string title) => new PersoonContactDetailRow(Services, title, string.Empty, PersoonContactDetailRow.Type.Title, "Entry");

        private PersoonContactDetailRow Adres(Adresgegevens adresgegevens, string persoon) => new PersoonContactDetailRow(Services,
            T.Translate(() => AppResources.Adres), FormatAdres(adresgegevens), PersoonContactDetailRow.Type.Text, persoon);

        private PersoonContactDetailRow Geslacht(Persoon persoon) => new PersoonContactDetailRow(Services,
            T.Translate(() => AppResources.Geslacht),
            CultureInfo.CurrentCulture.TextInfo.ToTitleCase(persoon.Geslacht ?? string.Empty), PersoonContactDetailRow.Type.Text, PersoonAutomationId);

        private PersoonContactDetailRow GeboorteDatum(Persoon persoon) => new PersoonContactDetailRow(Services,
            T.Translate(() => AppResources.GeboorteDatum),
            FormatGeboorte(persoon.GeboorteDatum!.Value), PersoonContactDetailRow.Type.Text, PersoonAutomationId);

        private string FormatGeboorte(DateTime date)
        {
            // The month name comes from the current culture, giving a result shaped like "05
            // <month> 2010 (age translated-year-word)".
            var dateS = date.ToString("dd MMMM yyyy");
            var yearS = T.Translate(() => AppResources.Jaar)?.ToLower();
            return $"{dateS} ({date.CalculateAge()} {yearS})";
        }
    }
}
