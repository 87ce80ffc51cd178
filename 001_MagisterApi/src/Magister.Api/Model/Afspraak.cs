/*
 * Models one calendar appointment, plus many JSON-ignored derived properties that the display
 * layer reads. Most derived values build on each other. Status and IsVerwijderd feed IsVervallen
 * and IsVervallenLes, and these suppress the Has* flags. Those flags in turn drive HWType, IsToets
 * and HuiswerkState. Begin and Einde are kept as given and converted with ToLocalTime for the
 * display texts and the day checks.
 */
using System;
using Magister.Api.Enum;
using Magister.Api.Helpers;
using Magister.Api.Model.Base;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Magister.Api.EventArgs;
using Newtonsoft.Json;

namespace Magister.Api.Model
{
	public class Afspraak : BaseModel
	{
		public int AfspraakId { get; set; }
		public int TerugkommmaatregelId { get; set; }
		private string inhoud;

		public string Inhoud
		{
			get { return inhoud; }
			set
			{
				inhoud = value;
				// Content longer than 10000 characters is cut to its first 10000. Null stays null.
				if (inhoud?.Length > 10000)
					inhoud = inhoud.Substring(0, 10000);
			}
		}

		public DateTime Begin { get; set; }
		public DateTime Einde { get; set; }
		public int? Lesuur { get; set; }
		public int? LesuurTM { get; set; }
		public AfspraakType Type { get; set; }
		public AfspraakSubtype Subtype { get; set; }
		public InfoType InfoType { get; set; }
		public Status Status { get; set; }
		public string Onderwerp { get; set; }
		public string Lokatie { get; set; }
		public bool DuurtHeleDag { get; set; }
		public bool HeeftBijlagen { get; set; }
		public string Aantekening { get; set; }
		public bool Afgerond { get; set; }
		public int WeergaveType { get; set; }
		public List<AfspraakBijlage> Bijlagen { get; set; }

		public List<Vak> Vakken { get; set; }
		public List<Docent> Docenten { get; set; }

		public int OpdrachtId { get; set; }
		public List<Studiewijzer> Studiewijzers { get; set; }
		public DateTime TaakAangemaaktOp { get; set; }
		public DateTime TaakGewijzigdOp { get; set; }
		public bool IsOnlineDeelname { get; set; }

		/// <summary>
		/// Starts a personal appointment with AfspraakId -1 and IsNieuw true. It lasts exactly one
		/// hour from dateTime.
		/// </summary>
		public static Afspraak CreateDefaultPersoonlijkeAfspraak(DateTime dateTime) => new Afspraak { AfspraakId = -1, IsNieuw = true, Begin = dateTime, Einde = dateTime.AddHours(1), Status = Status.GeroosterdHandmatig, Type = AfspraakType.Persoonlijk, InfoType = InfoType.None, WeergaveType = 1 };

		/// <summary>
		/// An inclusive overlap test. An exam counts if it starts on or before the period's end and
		/// ends on or after the period's begin.
		/// </summary>
		public bool IsExamenRoosterBinnenPeriode(PeriodUTC periode) => Type == AfspraakType.ExamenRooster && Begin <= periode.End && Einde >= periode.Begin;

		#region Local

		/// <summary>
		/// Either cancelled status overrides the base ObjectState with IsDeleted.
		/// </summary>
		[JsonIgnore] public ObjectState AfspraakObjectState => Status == Status.VervallenAutomatisch || Status == Status.VervallenHandmatig ? ObjectState.IsDeleted : ObjectState;
		[JsonIgnore] public bool IsVervallen => Status == Status.VervallenAutomatisch || Status == Status.VervallenHandmatig || IsVerwijderd;
		[JsonIgnore] public bool IsVervallenLes => IsLes && (Status == Status.VervallenAutomatisch || Status == Status.VervallenHandmatig || IsVerwijderd);
		[JsonIgnore] public bool IsPersoonlijk => Type == AfspraakType.Persoonlijk;
		[JsonIgnore] public bool IsPlanning => Type == AfspraakType.Planning;
		[JsonIgnore] public bool IsPersoonlijkOfPlanning => Type == AfspraakType.Persoonlijk || Type == AfspraakType.Planning;
		/// <summary>
		/// Four appointment types count as lessons, so only these can be a cancelled lesson.
		/// </summary>
		[JsonIgnore] public bool IsLes => Type == AfspraakType.Les || Type == AfspraakType.Stage || Type == AfspraakType.Studiehuis || Type == AfspraakType.Kwt;

		[JsonIgnore] public bool IsLesuur => Lesuur != null && Lesuur > 0;

		[JsonIgnore]
		public string LesuurDisplay
		{
			get
			{
				if (Lesuur == null)
					return string.Empty;

				// Lesuur 3 with LesuurTM 4 gives "3-4". A LesuurTM that is null, 0, or not above
				// Lesuur gives just "3".
				return IsLesuurTM ? $"{Lesuur}-{LesuurTM}" : Lesuur.ToString();
			}
		}

		[JsonIgnore] public bool IsLesuurTM => LesuurTM != null && LesuurTM > 0 && LesuurTM > Lesuur;
		[JsonIgnore]
		public bool Hide { get; set; }

		[JsonIgnore] public DateTime LocalBegin => Begin.ToLocalTime();
		[JsonIgnore] public DateTime LocalEinde => Einde.ToLocalTime();
		[JsonIgnore] public string DisplayStartEndTime
		{
			get
			{
				// Both local times at midnight, such as 00:00 to the next day's 00:00, mean an
				// all-day appointment.
				if (LocalBegin.Hour == 0 && LocalBegin.Minute == 0 && LocalEinde.Hour == 0 && LocalEinde.Minute == 0)
					return "Hele dag";

				// When DefaultThreadCurrentCulture is null, ToString falls back to the current
				// culture.
				return LocalBegin.ToString("HH:mm", System.Globalization.CultureInfo.DefaultThreadCurrentCulture) + " - " + LocalEinde.ToString("HH:mm", System.Globalization.CultureInfo.DefaultThreadCurrentCulture);
			}
		}

		[JsonIgnore]
		TimeSpan _tijdStart;
		[JsonIgnore]
		public TimeSpan TijdStart
		{
			// A zero backing value counts as unset and falls back to the local begin time. An
			// explicit midnight therefore cannot be stored.
			get { return _tijdStart == TimeSpan.Zero ? LocalBegin.TimeOfDay : _tijdStart; }
			set { _tijdStart = value; }
		}

		[JsonIgnore]
		private TimeSpan _tijdEinde;
		[JsonIgnore]
		public TimeSpan TijdEinde
		{
			// Same fallback as TijdStart, using the local end time.
			get { return _tijdEinde == TimeSpan.Zero ? LocalEinde.TimeOfDay : _tijdEinde; }
			set { _tijdEinde = value; }
		}

		/// <summary>
		/// Uses the current culture, so day and month names follow the device language.
		/// </summary>
		[JsonIgnore] public string DisplayDatum => LocalBegin.Date.ToString("dddd dd MMMM");

		[JsonIgnore]
		public string DisplayOnderwerp
		{
			get
			{
				// A cancelled lesson hides its subject behind "-". Cancelled non-lessons still
				// show it.
				if (IsVervallenLes)
					return "-";

				if (!string.IsNullOrEmpty(Lokatie))
					return $"{Onderwerp} ({Lokatie})";

				return Onderwerp;
			}
		}

		[JsonIgnore]
		public string DisplayHuiswerkOnderwerp => HasVakken ? DisplayVakken : DisplayOnderwerp;

		[JsonIgnore] public bool HasInhoud => !string.IsNullOrEmpty(Inhoud);
		[JsonIgnore] public string HtmlInhoud => HtmlHelper.ReFormatHTML(Inhoud);
		[JsonIgnore] public string DisplayInhoud => HtmlHelper.StripHTML(Inhoud);

		/// <summary>
		/// Both ends are inclusive and compared in local time.
		/// </summary>
		[JsonIgnore] public bool IsCurrentlyActive => DateTime.Now >= LocalBegin && DateTime.Now <= LocalEinde;
		/// <summary>
		/// Only the start and end days match, so the days in between a multi-day appointment do
		/// not.
		/// </summary>
		[JsonIgnore] public bool IsCurrentDay => DateTime.Now.Date == LocalBegin.Date || DateTime.Now.Date == LocalEinde.Date;

		[JsonIgnore]
		public DisplayState DisplayState
		{
			get
			{
				// Cancelled is checked first, so a cancelled appointment that is running now is
				// still shown as deleted.
				if (IsVervallen)
					return DisplayState.Deleted;

				if (IsCurrentlyActive)
					return DisplayState.Hightlighted;

				return DisplayState.Default;
			}
		}


		[JsonIgnore]
		public string HW
		{
			get
			{
				if (Type == AfspraakType.ExamenRooster)
					return "EX";

				// Exam schedules are handled above. Otherwise no content and no attachments gives
				// empty text. Personal, planning and general appointments say "Informatie", and
				// all others say "Huiswerk".
				return (!HasInhoud && !HeeftBijlagen) ? string.Empty : (Type == AfspraakType.Persoonlijk || Type == AfspraakType.Planning || Type == AfspraakType.Algemeen) ? "Informatie" : "Huiswerk";
			}
		}

		[JsonIgnore] public string SO => InfoType == InfoType.SchriftelijkeOverhoring ? "SO" : string.Empty;
		[JsonIgnore] public string MO => InfoType == InfoType.MondelingeOverhoring ? "MO" : string.Empty;
		[JsonIgnore] public string PW => InfoType == InfoType.Proefwerk ? "Proefwerk" : string.Empty;
		[JsonIgnore] public string TT => InfoType == InfoType.Tentamen ? "Tentamen" : string.Empty;

		[JsonIgnore]
		public string EX
		{
			get
			{
				if (Type != AfspraakType.ExamenRooster)
					return string.Empty;

				switch (Subtype)
				{
					case AfspraakSubtype.Oefen: return "Oefenexamen";
					case AfspraakSubtype.Tentamen: return "Tentamen";
					default: return "Examen";
				}
			}
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||, so this reads (content and not Maatregelen) or
		/// attachments. The whole is then blocked for a cancelled lesson.
		/// </summary>
		[JsonIgnore] public bool HasHW => (!string.IsNullOrEmpty(Inhoud) && Type != AfspraakType.Maatregelen || HeeftBijlagen) && !IsVervallenLes;
		[JsonIgnore] public bool HasSO => InfoType == InfoType.SchriftelijkeOverhoring && !IsVervallenLes;
		[JsonIgnore] public bool HasMO => InfoType == InfoType.MondelingeOverhoring && !IsVervallenLes;
		[JsonIgnore] public bool HasPW => InfoType == InfoType.Proefwerk && !IsVervallenLes;
		[JsonIgnore] public bool HasTT => InfoType == InfoType.Tentamen && !IsVervallenLes;
		[JsonIgnore] public bool HasEX => Type == AfspraakType.ExamenRooster && !IsVervallenLes;

		[JsonIgnore]
		public string HWType
		{
			get
			{
				// The order sets priority. An appointment with InfoType SchriftelijkeOverhoring
				// that is also an exam schedule reports "SO".
				if (HasSO) return "SO";
				if (HasMO) return "MO";
				if (HasPW) return "Proefwerk";
				if (HasTT) return "Tentamen";
				if (HasEX) return EX;
				if (HasHW) return (Type == AfspraakType.Persoonlijk || Type == AfspraakType.Planning || Type == AfspraakType.Algemeen) ? "Informatie" : "Huiswerk";

				return "";
			}
		}


		[JsonIgnore]
		public bool HeeftBijlagenActieveLes => HeeftBijlagen && !IsVervallenLes;

		[JsonIgnore] public bool HasDeelnemers => Docenten != null && Docenten.Count > 0;
		[JsonIgnore] public bool HasVakken => Vakken != null && Vakken.Count > 0;
		[JsonIgnore] public bool HasLocatie => !string.IsNullOrEmpty(Lokatie);
		[JsonIgnore] public bool HasOpdracht => OpdrachtId > 0;

		[JsonIgnore]
		public string DisplayVakken
		{
			get
			{
				if (Vakken == null)
					return string.Empty;

				// Names are joined with a comma and no space, such as "En,Wi".
				return string.Join(",", Vakken.Select(v => v.Naam));
			}
		}

		[JsonIgnore]
		public string DisplayDeelnemers
		{
			get
			{
				if (Docenten == null)
					return string.Empty;

				return string.Join(",", Docenten.Select(d => d.Naam));
			}
		}

		[JsonIgnore]
		public string DisplayHuiswerkType
		{
			get
			{
				// Maatregelen and Algemeen override whatever InfoType holds.
				if (Type == AfspraakType.Maatregelen)
					return "Omschrijving";
				if (Type == AfspraakType.Algemeen)
					return "Informatie";

				switch (InfoType)
				{
					case InfoType.None: return "Huiswerk";
					case InfoType.Huiswerk: return "Huiswerk";
					case InfoType.Proefwerk: return "Proefwerk";
					case InfoType.Tentamen: return "Tentamen";
					case InfoType.SchriftelijkeOverhoring: return "Schriftelijke overhoring";
					case InfoType.MondelingeOverhoring: return "Mondelinge overhoring";
					case InfoType.Informatie: return "Informatie";
					case InfoType.Aantekening: return "Aantekening";
					default: return string.Empty;
				}
			}
		}

		[JsonIgnore] public bool HasKeuzewerktijd => Type == AfspraakType.Kwt;

		[JsonIgnore]
		public string KeuzewerktijdStatus
		{
			get
			{
				if (!HasKeuzewerktijd)
					return string.Empty;

				// Any teacher present means enrolled. Otherwise the slot is "Gesloten" once its
				// start has passed, else "KWT".
				if (Docenten != null && Docenten.Any())
					return "Ingeschreven";

				return LocalBegin < DateTime.Now ? "Gesloten" : "KWT";
			}
		}

		[JsonIgnore] public bool IsKWTPlaceholder => Type == AfspraakType.Kwt && (Docenten == null || !Docenten.Any());
		#endregion

		#region Datumhelpers

		/// <summary>
		/// Subtracting one millisecond keeps an appointment that ends exactly at midnight off the
		/// next day. For example, 9 March 00:00 to 10 March 00:00 matches only 9 March. The
		/// datetime argument is compared as given against dates at midnight.
		/// </summary>
		public bool ContainsDay(DateTime datetime) => LocalBegin.Date <= datetime && LocalEinde.AddMilliseconds(-1).Date >= datetime;

		#endregion

		#region State helpers

		[JsonIgnore]
		public bool IsToets => HasHW && (HasSO || HasMO || HasTT || HasPW || HasEX);

		[JsonIgnore]
		public HuiswerkState HuiswerkState
		{
			get
			{
				// Afgerond wins over every other state, then toets, then homework.
				if (Afgerond)
					return HuiswerkState.Afgerond;
				if (IsToets)
					return HuiswerkState.Toets;
				if (HasHW)
					return HuiswerkState.Huiswerk;

				return HuiswerkState.Geen;
			}
		}

		#endregion
	}
}
