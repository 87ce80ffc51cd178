/*
 * Models one agenda appointment as a change-notifying entity whose JSON-mapped fields feed many
 * computed properties. The Period, and the Begin and Einde properties that write into it, hold the
 * time span. Tasks, subjects, participations, locations, justifications and pupils live in
 * internal observable collections that are exposed only through read-only wrappers. The
 * parameterless constructor subscribes to the task collection so that Huiswerk and Test follow its
 * contents. Every other constructor chains to it. Setters pass the names of the dependent computed
 * properties to SetField, so that those properties are notified along with the field.
 */
namespace DravaRel.Models.Entities.Agenda
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Reactive.Linq;

	using DynamicData;
	using DynamicData.Binding;

	using DravaRel.Models.Entities.Agenda.Verantwoordingen;
	using DravaRel.Models.Entities.Schoolstructuur;
	using DravaRel.Models.Extensions;
	using DravaRel.Models.Repos.Links;
	using DravaRel.Utils;
	using DravaRel.Utils.Services;

	using Newtonsoft.Json;

	public class Afspraak : EntityBase
	{
		/// <summary>
		/// Starts with both bounds at DateTime.MinValue and is never replaced; the constructors and
		/// the Begin/Einde setters change its bounds in place.
		/// </summary>
		public Period Period { get; } = new Period(DateTime.MinValue, DateTime.MinValue);
		private AfspraakLinks links = new AfspraakLinks();
		internal ObservableCollection<Taak> TakenInternal { get; } = new ObservableCollection<Taak>();

		[JsonProperty(PropertyName = "vakken")]
		internal ObservableCollection<Vak> VakkenInternal { get; } = new ObservableCollection<Vak>();

		[JsonProperty(PropertyName = "deelnames")]
		internal ObservableCollection<Deelname> DeelnamesInternal { get; } = new ObservableCollection<Deelname>();

		[JsonProperty(PropertyName = "locaties")]
		internal ObservableCollection<Locatie> LocatiesInternal { get; } = new ObservableCollection<Locatie>();

		[ExternalData]
		internal ObservableCollection<Verantwoordingen.Verantwoordingen> VerantwoordingenInternal { get; } = new ObservableCollection<Verantwoordingen.Verantwoordingen>();

		[ExternalData]
		internal ObservableCollection<LeerlingDeelnemer> LeerlingenInternal { get; } = new ObservableCollection<LeerlingDeelnemer>();

		internal Afspraak()
		{
			// Recomputes Huiswerk and Test whenever a task is added or removed, or when the Type
			// of any task already in the list changes. Each property is set to the first matching
			// task, or null if none matches.
			var takenCollectionChanged = TakenInternal.ToObservableChangeSet();

			var takenIsRelevantChanged = takenCollectionChanged
				.WhenPropertyChanged(t => t.Type);

			takenCollectionChanged
				.ToUnit()
				.Merge(takenIsRelevantChanged.ToUnit())
				.Do(_ =>
				{
					Huiswerk = TakenInternal.FirstOrDefault(t => t.IsHuiswerk);
					Test = TakenInternal.FirstOrDefault(t => t.IsTest);
				})
				.Subscribe();
		}

		internal Afspraak(Period period, IEnumerable<Deelname> deelnames, string inhoud, IEnumerable<string> locaties, string onderwerp)
			: this()
		{
			Onderwerp = onderwerp;
			// Period is get-only, so the values are copied into the existing instance instead of
			// assigning the passed period.
			Period.Begin = period.Begin;
			Period.End = period.End;
			Inhoud = inhoud;

			deelnames.MergeWith(DeelnamesInternal);
			// Each location string becomes a Locatie whose Omschrijving is that string.
			locaties.Select(locatie => new Locatie { Omschrijving = locatie }).MergeWith(LocatiesInternal);
		}

		internal Afspraak(Afspraak source)
			: this()
		{
			// Copies the marked external data as well, which makes this the copy used by Clone.
			source.CopyProperties(this, includeExternalData: true);
		}

		public static IComparer<Afspraak> DefaultSort => Comparer<Afspraak>.Default;

		[JsonProperty(PropertyName = "onderwerp")]
		public string Onderwerp
		{
			get => onderwerp;
			internal set => SetField(ref onderwerp, value, () =>
			{
				OnPropertyChanged(nameof(KorteOmschrijving));
				OnPropertyChanged(nameof(Omschrijving));
			});
		}

		public bool HasLesuur => Lesuur != null && (Lesuur.Begin.HasValue || Lesuur.Einde.HasValue);

		[JsonProperty(PropertyName = "lesuur")]
		public Lesuur Lesuur
		{
			get => lesuur;
			internal set => SetField(ref lesuur, value, () => OnPropertyChanged(nameof(HasLesuur)));
		}

		[JsonProperty(PropertyName = "onderwijstijd")]
		public int? Onderwijstijd
		{
			get => onderwijstijd;
			// These are the computed properties that read Onderwijstijd, either directly or
			// through HasOnderwijstijd, IsVerantwoord or HasHuiswerk.
			internal set => SetField(ref onderwijstijd, value, this.OnPropertyChanged(nameof(HasHuiswerk), nameof(HasHuiswerkNoTest), nameof(CanCreateNewHuiswerk), nameof(HasOnderwijstijd), nameof(IsVerantwoord), nameof(NeedsVerantwoording), nameof(IsInThePastAndNeedsVerantwoording), nameof(ShouldVerantwoordOrIsVerantwoord)));
		}

		[JsonProperty(PropertyName = "type")]
		public AfspraakType Type
		{
			get => type;
			internal set => SetField(ref type, value, this.OnPropertyChanged(nameof(KorteOmschrijving), nameof(Omschrijving), nameof(IsExamen)));
		}

		[JsonProperty(PropertyName = "subtype")]
		public AfspraakSubtype Subtype
		{
			get => subtype;
			internal set => SetField(ref subtype, value);
		}

		[JsonProperty(PropertyName = "isPrive")]
		public bool IsPrive
		{
			get => isPrive;
			internal set => SetField(ref isPrive, value);
		}

		[JsonProperty(PropertyName = "heeftBijlagen")]
		public bool HeeftBijlagen
		{
			get => heeftBijlagen;
			internal set => SetField(ref heeftBijlagen, value, this.OnPropertyChanged(nameof(HasHuiswerk), nameof(HasHuiswerkNoTest), nameof(CanCreateNewHuiswerk), nameof(HasBijlagenInTakenOrInAfspraak)));
		}

		[JsonProperty(PropertyName = "heeftInhoud")]
		public bool HeeftInhoud
		{
			get => heeftInhoud;
			internal set => SetField(ref heeftInhoud, value);
		}

		[JsonProperty(PropertyName = "inhoud")]
		public string Inhoud
		{
			get => inhoud;
			internal set => SetField(ref inhoud, value);
		}

		[JsonProperty(PropertyName = "verantwoordOp")]
		public DateTime? VerantwoordOp
		{
			get => verantwoordOp;
			internal set => SetField(ref verantwoordOp, value, this.OnPropertyChanged(nameof(IsVerantwoord), nameof(NeedsVerantwoording), nameof(IsInThePastAndNeedsVerantwoording), nameof(ShouldVerantwoordOrIsVerantwoord), nameof(CanCreateNewHuiswerk)));
		}

		[JsonProperty(PropertyName = "herhaalStatus")]
		public HerhaalStatus HerhaalStatus
		{
			get => herhaalStatus;
			internal set => SetField(ref herhaalStatus, value);
		}

		/// <summary>
		/// Counts as justified once VerantwoordOp is set, or when there is no positive teaching
		/// time. For example, Onderwijstijd 0 with VerantwoordOp null gives true, so
		/// NeedsVerantwoording is false.
		/// </summary>
		public virtual bool IsVerantwoord => VerantwoordOp != null || HasOnderwijstijd == false;
		/// <summary>
		/// Cancelled appointments (Vervallen) never need justification, even when they have
		/// teaching time.
		/// </summary>
		public virtual bool NeedsVerantwoording => !IsVerantwoord && HasOnderwijstijd && WijzigingType != WijzigingType.Vervallen;
		public bool IsInThePastAndNeedsVerantwoording => Period.IsInThePast && NeedsVerantwoording;
		/// <summary>
		/// True as soon as the appointment has begun according to AppDateTime.Now, or when it is
		/// already justified.
		/// </summary>
		public bool ShouldVerantwoordOrIsVerantwoord => Begin < AppDateTime.Now || IsVerantwoord;

		[JsonProperty(PropertyName = "heeftAantekening")]
		public bool HeeftAantekening
		{
			get => heeftAantekening;
			internal set => SetField(ref heeftAantekening, value);
		}

		/// <summary>
		/// Each access builds a new wrapper over the same internal collection, so the wrapper stays
		/// live but is not the same instance twice.
		/// </summary>
		public ReadOnlyObservableCollection<Vak> Vakken => new ReadOnlyObservableCollection<Vak>(VakkenInternal);
		public ReadOnlyBindableCollection<Locatie> Locaties => new ReadOnlyBindableCollection<Locatie>(LocatiesInternal);
		public ReadOnlyObservableCollection<Deelname> Deelnames => new ReadOnlyObservableCollection<Deelname>(DeelnamesInternal);
		public ReadOnlyObservableCollection<Taak> Taken => new ReadOnlyObservableCollection<Taak>(TakenInternal);
		public ReadOnlyObservableCollection<Verantwoordingen.Verantwoordingen> Verantwoordingen => new ReadOnlyObservableCollection<Verantwoordingen.Verantwoordingen>(VerantwoordingenInternal);
		public ReadOnlyObservableCollection<LeerlingDeelnemer> Leerlingen => new ReadOnlyObservableCollection<LeerlingDeelnemer>(LeerlingenInternal);

		public virtual string KorteOmschrijving => GetOmschrijving(true);
		public virtual string Omschrijving => GetOmschrijving(false);

		/// <summary>
		/// Bijlagen only count as homework when there is teaching time. A null Onderwijstijd makes
		/// the lifted comparison false.
		/// </summary>
		public bool HasHuiswerk => Huiswerk != null || (HeeftBijlagen && Onderwijstijd > 0);
		public bool HasHuiswerkNoTest => HasHuiswerk && !HasTest;
		public bool HasTest => Test != null;

		public bool IsExamen => Type == AfspraakType.Examen;
		public bool HasBijlagenInTakenOrInAfspraak => Taken.Any(t => t.HeeftBijlagen) || HeeftBijlagen;
		/// <summary>
		/// Counts a pupil as registered when they have a reason or are present in another lesson.
		/// </summary>
		public bool HasRegistraties => Leerlingen.Any(d => d.HasAReden || d.PresentInOtherLesson);

		[JsonIgnore]
		public Taak Test
		{
			get => test;
			private set => SetField(ref test, value, this.OnPropertyChanged(nameof(HasTest), nameof(HasHuiswerkNoTest)));
		}

		[JsonIgnore]
		public Taak Huiswerk
		{
			get => huiswerk;
			private set => SetField(ref huiswerk, value, this.OnPropertyChanged(nameof(HasHuiswerk), nameof(HasHuiswerkNoTest), nameof(CanCreateNewHuiswerk)));
		}

		public bool HasOnderwijstijd => Onderwijstijd != null && Onderwijstijd > 0;
		public bool CanCreateNewHuiswerk => !IsVerantwoord && !HasHuiswerk;

		[ExternalData]
		public WijzigingType WijzigingType
		{
			get => wijzigingType;
			internal set => SetField(ref wijzigingType, value, this.OnPropertyChanged(nameof(NeedsVerantwoording), nameof(IsInThePastAndNeedsVerantwoording)));
		}

		public virtual bool HideIsNow => false;

		[JsonProperty(PropertyName = "begin")]
		internal DateTime Begin
		{
			get => Period.Begin;
			set
			{
				// The early return on an equal value avoids raising notifications when nothing
				// changed.
				if (DateTime.Equals(Begin, value)) return;
				Period.Begin = value;
				// ShouldVerantwoordOrIsVerantwoord compares Begin with the current time, so it is
				// notified here as well.
				OnPropertyChanged(nameof(ShouldVerantwoordOrIsVerantwoord), nameof(Begin));
			}
		}

		[JsonProperty(PropertyName = "einde")]
		internal DateTime Einde
		{
			get => Period.End;
			set
			{
				if (DateTime.Equals(Einde, value)) return;
				Period.End = value;
				OnPropertyChanged(nameof(Einde));
			}
		}

		[JsonProperty(PropertyName = "links")]
		internal AfspraakLinks Links
		{
			get => links;
			set => SetField(ref links, value);
		}

		/// <summary>
		/// Orders by start time only. The argument must be an Afspraak, because a cast is used
		/// rather than a type test.
		/// </summary>
		public override int CompareTo(object obj) => Period.Begin.CompareTo(((Afspraak)obj).Period.Begin);
		public override object Clone() => new Afspraak(this);
		/// <summary>
		/// Exams hash on subject, begin and end. Other types use the base hash.
		/// </summary>
		public override int GetHashCode() => IsExamen ? (Onderwerp + Begin + Einde).GetHashCode() : base.GetHashCode();
		public override bool Equals(object obj) => base.Equals(obj); // http://stackoverflow.com/questions/371328/why-is-it-important-to-override-gethashcode-when-equals-method-is-overridden

		private string onderwerp;
		private Lesuur lesuur;
		private int? onderwijstijd;
		private AfspraakType type;
		private AfspraakSubtype subtype;
		private bool isPrive, heeftBijlagen, heeftInhoud;
		private string inhoud;
		private DateTime? verantwoordOp;
		private HerhaalStatus herhaalStatus;
		private bool heeftAantekening;
		private Taak test;
		private Taak huiswerk;
		private WijzigingType wijzigingType;

		/// <summary>
		/// For lessons, builds the group codes, then " - ", then the subjects. For example, with
		/// groups 4a and 4b and subject codes ne and en, shortened, the result is "4a, 4b - ne,
		/// en". A lesson without subjects falls back to Onderwerp. Exams list only their subjects,
		/// which gives an empty string when there are none. Any other type returns Onderwerp.
		/// </summary>
		internal string GetOmschrijving(bool shorten)
		{
			if (Type == AfspraakType.Les)
			{
				var groepen = Deelnames.Where(d => d.Type == DeelnameType.Groep).Select(d => d.Code);
				// When shortening, a subject whose Code is the empty string uses its Omschrijving
				// instead.
				var vakken = Vakken.Select(v => shorten && v.Code != string.Empty ? v.Code : v.Omschrijving);

				return vakken.Any()
						   ? string.Join(", ", groepen) + " - " + string.Join(", ", vakken)
						   : Onderwerp;
			}

			if (Type == AfspraakType.Examen)
			{
				var vakken = Vakken.Select(v => shorten && v.Code != string.Empty ? v.Code : v.Omschrijving);
				return string.Join(", ", vakken) ?? "";
			}

			return Onderwerp;
		}

		/// <summary>
		/// Matches on both the pupil id and this appointment's Id. It adds the created item, so
		/// repeated calls for one pupil return the same instance.
		/// </summary>
		internal Verantwoordingen.Verantwoordingen GetOrCreateVerantwoordingenForThisAfspraak(LeerlingDeelnemer deelnemer)
		{
			var verantwoordingen = VerantwoordingenInternal.FirstOrDefault(v => v.PersoonId == deelnemer.Id && v.AfspraakId == Id);
			if (verantwoordingen == null)
			{
				verantwoordingen = new Verantwoordingen.Verantwoordingen(this, deelnemer);
				VerantwoordingenInternal.Add(verantwoordingen);
			}

			return verantwoordingen;
		}

		/// <summary>
		/// If any of this pupil's justifications belonging to another appointment has an item with
		/// reason type Present, all of this pupil's justifications for other appointments are
		/// removed. Those for this appointment stay.
		/// </summary>
		internal void RemoveParallelRegistrationsFor(LeerlingDeelnemer deelnemer)
		{
			bool otherAfsprakenHasReden =
				VerantwoordingenInternal.Where(vw => vw.AfspraakId != Id && vw.PersoonId == deelnemer.Id)
					.Any(vs => vs.ItemsInternal.Any(v => v.Reden.Type == RedenType.Present));

			if (otherAfsprakenHasReden)
			{
				VerantwoordingenInternal.RemoveWhere(vw => vw.AfspraakId != Id && vw.PersoonId == deelnemer.Id);
			}
		}
	}
}
