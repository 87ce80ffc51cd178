/*
 * Extends Leerling with exam data: a level, a Studie, a provisional and a definitive Cijfer, and a
 * list of related grades. The setters raise notifications for every derived property that depends
 * on them. UpdateBeoordeling writes an incoming grade into the provisional or definitive slot,
 * depending on whether the Toets is published, and then merges or removes related and computed
 * grades. GetDeltaAantalIngevoerd gives the change in the entered count for such an edit, and
 * PubliceerBeoordeling moves the provisional grade into the definitive slot. ToetsExtensions
 * reactively counts insufficient grades across a toets's participants.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using Newtonsoft.Json;

using DravaRel.Models.Extensions;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Entities.Schoolstructuur;

namespace DravaRel.Models.Entities.Cijfers
{
    /// <summary>
    /// Eindtoetsdeelnemer.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToetsDeelnemer : Leerling
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string bjd;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Cijfer bje;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Cijfer bjf;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Studie bjg;

        [JsonIgnore]
        internal ObservableCollection<Cijfer> BeoordelingenInternal { get; } = new ObservableCollection<Cijfer>();

        /// <summary>Constructor.</summary>
        internal ToetsDeelnemer()
        {
            // The setters notify only when the Cijfer reference changes. A Waarde change inside an
            // existing Cijfer is caught here instead, so HasDifferentVoorlopigeBeoordeling is
            // still refreshed.
            Observable
                .Merge(this.WhenPropertyChanged(l => l.VoorlopigeBeoordeling.Waarde).ToUnit(),
                       this.WhenPropertyChanged(l => l.DefinitieveBeoordeling.Waarde).ToUnit())
                .Do(_ => RaisePropertyChanged(() => HasDifferentVoorlopigeBeoordeling))
                .Subscribe();
        }

        /// <summary>Constructor.</summary>
        /// <param name="source">De te clonen collega.</param>
        internal ToetsDeelnemer(ToetsDeelnemer source) : this() => source.CopyProperties(this);

        [JsonProperty("niveau")]
        public string Niveau
        {
            get => bjd;
            internal set
            {
                if (string.Equals(bjd, value, StringComparison.Ordinal))
                    return;
                bjd = value;
                // Niveau feeds ComposedNiveauStudieProfiel, and through it DisplaySubtitle.
                OnPropertyChanged(nameof(ComposedNiveauStudieProfiel));
                OnPropertyChanged(nameof(DisplaySubtitle));
                OnPropertyChanged();
            }
        }

        [JsonProperty("definitieveBeoordeling")]
        public Cijfer DefinitieveBeoordeling
        {
            get => bje;
            internal set
            {
                if (Equals(bje, value))
                    return;
                bje = value;
                // The four flags below all read this slot, so each must be notified whenever it
                // changes.
                OnPropertyChanged(nameof(HasDefinitieveBeoordeling));
                OnPropertyChanged(nameof(HasDifferentVoorlopigeBeoordeling));
                OnPropertyChanged(nameof(HasBeoordeling));
                OnPropertyChanged(nameof(ActiveBeoordeling));
                OnPropertyChanged();
            }
        }

        [JsonProperty("voorlopigeBeoordeling")]
        public Cijfer VoorlopigeBeoordeling
        {
            get => bjf;
            internal set
            {
                if (Equals(bjf, value))
                    return;
                bjf = value;
                OnPropertyChanged(nameof(HasVoorlopigeBeoordeling));
                OnPropertyChanged(nameof(HasDifferentVoorlopigeBeoordeling));
                OnPropertyChanged(nameof(HasBeoordeling));
                OnPropertyChanged(nameof(ActiveBeoordeling));
                OnPropertyChanged();
            }
        }

        [JsonProperty(PropertyName = "studie")]
        public Studie Studie
        {
            get => bjg;
            internal set
            {
                if (Equals(bjg, value))
                    return;
                bjg = value;
                OnPropertyChanged(nameof(ComposedNiveauStudieProfiel));
                OnPropertyChanged(nameof(DisplaySubtitle));
                OnPropertyChanged();
            }
        }

		/// <summary>
		/// Niveau only adds a leading "*"; its text is not included. For example, Niveau "x",
		/// Studie code "H4" and Profielen ["NT","NG"] give "*H4 - NT,NG". A null Studie gives "* -
		/// NT,NG".
		/// </summary>
		[JsonIgnore]
        public string ComposedNiveauStudieProfiel => (Niveau != null ? "*" : string.Empty) +
                                                      Studie?.Code + " - " +
                                                      (Profielen != null
                                                          ? string.Join(",", Profielen)
                                                          : string.Empty);

        [JsonIgnore]
        public bool HasVoorlopigeBeoordeling => VoorlopigeBeoordeling != null;

        [JsonIgnore]
        public bool HasDefinitieveBeoordeling => DefinitieveBeoordeling != null;

        public bool HasDifferentVoorlopigeBeoordeling =>
            HasVoorlopigeBeoordeling && HasDefinitieveBeoordeling &&
            VoorlopigeBeoordeling.Waarde != DefinitieveBeoordeling.Waarde;

        /// <summary>
        /// ActiveBeoordeling is non-null whenever either grade exists, so dereferencing it here is
        /// guarded by the first condition. A grade marked MoetInhalen counts as no grade.
        /// </summary>
        public bool HasBeoordeling => (HasVoorlopigeBeoordeling || HasDefinitieveBeoordeling) && !ActiveBeoordeling.MoetInhalen;

        /// <summary>
        /// The provisional grade takes precedence over the definitive one.
        /// </summary>
        [JsonIgnore]
        public Cijfer ActiveBeoordeling => VoorlopigeBeoordeling ?? DefinitieveBeoordeling;

        public override string DisplaySubtitle => ComposedNiveauStudieProfiel;

        /// <summary>Alle cijfers voor deze deelnemer.</summary>
        [JsonIgnore]
        public virtual ReadOnlyObservableCollection<Cijfer> Beoordelingen => new ReadOnlyObservableCollection<Cijfer>(BeoordelingenInternal);

        /// <summary>
        /// Serialized alias for Id; setting it writes Id.
        /// </summary>
        [JsonProperty("persoonId")]
        internal int PersoonId
        {
            get => Id;
            set
            {
                if (PersoonId == value)
                    return;
                Id = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Clone dit object.</summary>
        /// <returns>Het gecloonede object.</returns>
        public override object Clone() => new ToetsDeelnemer(this);

		/// <summary>
		/// Copies the provisional grade into DefinitieveBeoordeling, then clears the provisional
		/// slot. If there is no provisional grade, the definitive grade is left unchanged.
		/// </summary>
		internal void PubliceerBeoordeling()
        {
            var definitieveBeoordeling = VoorlopigeBeoordeling;
            if (definitieveBeoordeling != null)
                definitieveBeoordeling.CopyObjectOrProperties(this, deelnemer => deelnemer.DefinitieveBeoordeling);
            VoorlopigeBeoordeling = null;
        }

		/// <summary>
		/// A published toets edits the definitive slot and an unpublished one edits the provisional
		/// slot. Related and computed grades are updated in both cases.
		/// </summary>
		internal Unit UpdateBeoordeling(Toets toets, Cijfer newCijfer, IList<Cijfer> berekendeCijfers)
		{
            if (toets.IsGepubliceerd)
            {
                UpdateBeoordeling(() => DefinitieveBeoordeling, c => DefinitieveBeoordeling = c, newCijfer);
            }
            else
            {
                UpdateBeoordeling(() => VoorlopigeBeoordeling, c => VoorlopigeBeoordeling = c, newCijfer);
            }

            UpdateGerelateerdeBeoordelingen(toets, Studie, BeoordelingenInternal, newCijfer, berekendeCijfers);
            return Unit.Default;
        }

        /// <summary>
        /// Returns -1, 0 or +1. For example, a new grade "7" with no active grade returns +1, and
        /// the same grade replacing an active grade returns 0. A new MoetInhalen value replacing an
        /// active grade returns -1.
        /// </summary>
        internal int GetDeltaAantalIngevoerd(Toets toets, Resultaat newWaarde)
        {
            var newIsEmpty = string.IsNullOrWhiteSpace(newWaarde?.Waarde);
            var newMoetInhalen = newWaarde?.MoetInhalen ?? false;
            var newHasBeoordeling = !newIsEmpty && !newMoetInhalen;

            // `?.MoetInhalen == false` is false for a null grade, so a missing grade counts as not
            // entered.
            var activeHasBeoordeling = ActiveBeoordeling?.MoetInhalen == false;

            var definitiveHasBeoordeling = DefinitieveBeoordeling?.MoetInhalen == false;

            if (!newIsEmpty)
            {
                var deltaAantalIngevoerd = newHasBeoordeling ? 1 : 0;
                if (activeHasBeoordeling)
                {
                    deltaAantalIngevoerd--;
                }

                return deltaAantalIngevoerd;
            }

            // Clearing a provisional inhaal mark brings a counted definitive grade back into
            // force, so the count rises by one.
            if (definitiveHasBeoordeling && HasVoorlopigeBeoordeling && VoorlopigeBeoordeling.MoetInhalen)
                return 1;

            // On an unpublished toets, clearing a provisional grade while a counted definitive
            // grade remains returns 0.
            if ((toets.IsGepubliceerd || !definitiveHasBeoordeling) && activeHasBeoordeling)
                return -1;

            return 0;
        }

        internal virtual Unit UpdateBeoordelingen(Toets toets, Cijfer newCijfer, IEnumerable<Cijfer> berekendeCijfers) =>
            UpdateGerelateerdeBeoordelingen(toets, Studie, BeoordelingenInternal, newCijfer, berekendeCijfers);
		
		protected static Unit UpdateGerelateerdeBeoordelingen(Toets toets, Studie studie, IList<Cijfer> beoordelingen,
		                                                      Cijfer newCijfer, IEnumerable<Cijfer> berekendeCijfers)
		{
			// A null newCijfer removes the grades in the column coupled to this participant's
			// Studie.
			if (newCijfer == null)
			{
				// Bepaal het juiste toetskolom-ID
				var koppeling = toets.KoppelingenInternal.FirstOrDefault(k => k?.Studievak.Studie == studie);

				// Beoordeling weghalen?
                beoordelingen.RemoveWhere(b => koppeling.Kolom.Id == b.KolomId);
            }
			else
			{
                // Beoordeling mergen
                newCijfer.MergeWith(beoordelingen);
            }

			// An empty computed list removes every grade tied to the result toets, which is the
			// Herkansingen entry without a Volgnummer. A null list skips both branches, because
			// `?.Count() == 0` is false and `?.MergeWith` does nothing.
			if (berekendeCijfers?.Count() == 0)
			{
				// Alle (gekoppelde kolom-)beoordelingen van deze toets weghalen
				var resultaatToets = toets.Herkansingen.First(t => !t.Volgnummer.HasValue);
                beoordelingen.RemoveWhere(c => c.IsFor(resultaatToets));
			}
			else
			{
				berekendeCijfers?.MergeWith(beoordelingen, true);
			}

            return Unit.Default;
        }

        /// <summary>
        /// If the slot is empty or the new value lacks a Waarde, the slot is replaced by a copy or
        /// by null. Otherwise the properties are copied into the existing Cijfer, so the slot
        /// setter is not called.
        /// </summary>
        private static void UpdateBeoordeling(Func<Cijfer> get, Action<Cijfer> set, Cijfer newCijfer)
        {
            Cijfer cijfer = get();
            if (cijfer == null || newCijfer?.Waarde == null)
            {
                set(newCijfer == null || newCijfer.Waarde == null ? null : new Cijfer(newCijfer));
                return;
            }

            newCijfer.CopyProperties(cijfer);
        }
    }

    public static class ToetsExtensions
    {
        /// <summary>
        /// For each emitted Toets, switches to that toet's participant change set and re-evaluates
        /// when either grade or its IsVoldoende or TeltMee changes. It then counts participants
        /// whose active grade counts and is insufficient. For example, active grades voldoende,
        /// onvoldoende, and onvoldoende with TeltMee false give 1.
        /// </summary>
        public static IObservable<int> GetAantalOnvoldoendes(this IObservable<Toets> toets) =>
            toets
                .Select(t => t.Deelnemers.ToObservableChangeSet(x => x.GetHashCode()))
                .Switch()
                .AutoRefresh(d => d.VoorlopigeBeoordeling)
                .AutoRefresh(d => d.DefinitieveBeoordeling)
                .AutoRefresh(d => d.VoorlopigeBeoordeling.IsVoldoende)
                .AutoRefresh(d => d.DefinitieveBeoordeling.IsVoldoende)
                .AutoRefresh(d => d.VoorlopigeBeoordeling.TeltMee)
                .AutoRefresh(d => d.DefinitieveBeoordeling.TeltMee)
                .ToCollection()
                .Select(deelnemers => deelnemers
                                          .Select(d => d.VoorlopigeBeoordeling ?? d.DefinitieveBeoordeling)
                                          .Where(beoordeling => beoordeling != null && beoordeling.TeltMee)
                                          .Sum(beoordeling => beoordeling.IsVoldoende ? 0 : 1));
    }
}
