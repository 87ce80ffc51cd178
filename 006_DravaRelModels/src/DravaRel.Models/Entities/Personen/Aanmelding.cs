/*
 * Entity tying a studie, groep, lesperiode, mentor and profielen together, with begin and einde
 * dates kept in one Period object. Each setter skips a value equal to the current one and
 * otherwise notifies through OnPropertyChanged. Clone builds a copy with the protected copy
 * constructor, which fills it by CopyProperties.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using DravaRel.Models.Entities.Schoolstructuur;
using DravaRel.Models.Repos.Links;
using Prism.Mvvm;
using DravaRel.Utils;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Personen
{
	public class Aanmelding : EntityBase
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Studie studie;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Stamklas groep;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Lesperiode lesperiode;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Medewerker persoonlijkeMentor;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool isHoofdAanmelding;

		/// <summary>
		/// Both bounds start at DateTime.MinValue until begin and einde are written through the
		/// internal Begin and Einde properties below.
		/// </summary>
		public Period Period { get; } = new Period(DateTime.MinValue, DateTime.MinValue);

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private AanmeldingLinks links = new AanmeldingLinks();


		/// <summary>
		/// Get-only, so deserialization fills this existing collection instead of replacing it.
		/// </summary>
		[JsonProperty(PropertyName = "profielen")]
		internal ObservableCollection<Profiel> ProfielenInternal { get; } = new ObservableCollection<Profiel>();

		internal Aanmelding()
		{
		}

		protected Aanmelding(Aanmelding source)
		{
			source.CopyProperties(this);
		}


		[JsonProperty(PropertyName = "studie")]
		public Studie Studie
		{
			get => studie;
			internal set
			{
				// Studie derives from EntityBase, so this == uses its Equals: another Studie
				// object with the same Id and type counts as equal and leaves the field and
				// listeners untouched.
				if (studie == value)
					return;

				studie = value;
				OnPropertyChanged();
			}
		}

		[JsonProperty(PropertyName = "groep")]
		public Stamklas Groep
		{
			get => groep;
			internal set
			{
				if (groep == value)
					return;

				groep = value;
				OnPropertyChanged();
			}
		}

		[JsonProperty(PropertyName = "lesperiode")]
		public Lesperiode Lesperiode
		{
			get => lesperiode;
			internal set
			{
				if (lesperiode == value)
					return;

				lesperiode = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Wraps ProfielenInternal in a new read-only view on each read; callers see later changes
		/// to the list but cannot add or remove items.
		/// </summary>
		[JsonIgnore]
		public ReadOnlyObservableCollection<Profiel> Profielen => new ReadOnlyObservableCollection<Profiel>(ProfielenInternal);

		[JsonProperty(PropertyName = "persoonlijkeMentor")]
		public Medewerker PersoonlijkeMentor
		{
			get => persoonlijkeMentor;
			internal set
			{
				if (persoonlijkeMentor == value)
					return;

				persoonlijkeMentor = value;
				OnPropertyChanged();
			}
		}

		[JsonProperty(PropertyName = "isHoofdAanmelding")]
		public bool IsHoofdAanmelding
		{
			get => isHoofdAanmelding;
			internal set
			{
				if (isHoofdAanmelding == value)
					return;

				isHoofdAanmelding = value;
				OnPropertyChanged();
			}
		}

		[JsonProperty(PropertyName = "begin")]
		internal DateTime Begin
		{
			get => Period.Begin;
			set
			{
				// Reads through Period, so the stored value is the Period's own Begin rather than
				// a separate field.
				if (DateTime.Equals(Begin, value))
					return;

				Period.Begin = value;
				OnPropertyChanged();
			}
		}

		[JsonProperty(PropertyName = "einde")]
		internal DateTime Einde
		{
			get => Period.End;
			set
			{
				if (DateTime.Equals(Einde, value))
					return;

				Period.End = value;
				OnPropertyChanged();
			}
		}

		public AanmeldingLinks Links
		{
			get => links;
			internal set
			{
				if (links == value)
					return;

				links = value;
				OnPropertyChanged();
			}
		}

		#region Cloning

		public override object Clone() => new Aanmelding(this);

		#endregion
	}
}
