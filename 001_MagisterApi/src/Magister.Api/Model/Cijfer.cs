/*
 * Holds one deserialized record with its value text, flags, entry date and links to a period,
 * column, subject and optional extra info, and derives display strings from them. Every derived
 * property carries JsonIgnore, so Json.NET neither writes nor reads it, and each is recomputed
 * from the stored fields on every access. Several of them read CijferKolom.IsGemiddeldeKolom, so
 * the column kind decides whether a date is shown and how the record sorts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Magister.Api.Model.Base;
using Newtonsoft.Json;

namespace Magister.Api.Model
{
	public class Cijfer : BaseModel
	{
		public int Id { get; set; }

		public string CijferStr { get; set; }

		public bool IsVoldoende { get; set; }

		public string IngevoerdDoor { get; set; }

		public DateTime? DatumIngevoerd { get; set; }

		public bool Inhalen { get; set; }

		public bool Vrijstelling { get; set; }

		public bool TeltMee { get; set; }

		public int CijferKolomIdEloOpdracht { get; set; }

		public string Docentcode { get; set; }

		public bool VakOntheffing { get; set; }

		public bool VakVrijstelling { get; set; }

		public CijferPeriode CijferPeriode { get; set; }

		public CijferKolom CijferKolom { get; set; }

		public CijferVak Vak { get; set; }

		public CijferExtraInfo CijferExtraInfo { get; set; }

		public List<CijferGerelateerdeKolom> CijferGerelateerdeKolommen { get; set; }

		public int IndicatorGemiddelde { get; set; }

		[JsonIgnore]
		public bool IsNewOrChanged => IsNieuw || IsGewijzigd;

		/// <summary>
		/// Adds the " - " separator only when both the period name and the column name are
		/// non-empty. For period "P1" and column "SE1" it yields "P1 - SE1", and with only the
		/// column it yields "SE1".
		/// </summary>
		[JsonIgnore]
		public string ExtraVakInfo
		{
			get
			{
				var periode = CijferPeriode != null && CijferPeriode.Naam != "" ? CijferPeriode.Naam : "";
				var kolom = CijferKolom != null && CijferKolom.KolomNaam != ""
					? (periode != "" ? " - " : "") + CijferKolom.KolomNaam
					: "";
				var result = periode + kolom;
				return result;
			}
		}

		/// <summary>
		/// Converts the entry date to local time and formats it as day, full month name and year.
		/// If DefaultThreadCurrentCulture is null, ToString falls back to the current culture.
		/// </summary>
		[JsonIgnore]
		public string DisplayDetailInvoerDatum
		{
			get
			{
				if (!DatumIngevoerd.HasValue)
				{
					return string.Empty;
				}

				return DatumIngevoerd.Value.ToLocalTime()
					.ToString("d MMMM yyyy", CultureInfo.DefaultThreadCurrentCulture);
			}
		}

		/// <summary>
		/// Shows "-" when there is no extra info or no work-information date. Otherwise it shows
		/// that date in the same long local format.
		/// </summary>
		[JsonIgnore]
		public string DisplayDetailToetsDatum
		{
			get
			{
				return CijferExtraInfo?.WerkInformatieDatumInvoer == null
					? "-"
					: CijferExtraInfo.WerkInformatieDatumInvoer.Value.ToLocalTime()
						.ToString("d MMMM yyyy", CultureInfo.DefaultThreadCurrentCulture);
			}
		}

		[JsonIgnore]
		public bool IsDetailBeschikbaar => CijferExtraInfo != null;

		/// <summary>
		/// Prefers the work-information description and falls back to the column description. It is
		/// null when no extra info exists.
		/// </summary>
		[JsonIgnore]
		public string DisplayDetailOmschrijving =>
			CijferExtraInfo?.WerkInformatieOmschrijving ?? CijferExtraInfo?.KolomOmschrijving;

		/// <summary>
		/// Formats the weight with up to two decimals and an "x" suffix. For example, 2 gives "2x",
		/// and 1.5 gives "1.5x" under an English UI culture.
		/// </summary>
		[JsonIgnore]
		public string DisplayExtraInfoWeging => CijferExtraInfo == null
			? "-"
			: string.Format(CultureInfo.CurrentUICulture, "{0:0.##}x", CijferExtraInfo?.Weging);

		[JsonIgnore]
		public string DisplayDatumIngevoerd
		{
			get
			{
				return CijferKolom.IsGemiddeldeKolom
					? string.Empty
					: DatumIngevoerd?.ToString("dd-MM") ?? string.Empty;
			}
		}

		/// <summary>
		/// Average columns return their column number, and every other record returns 10000. In
		/// ascending order, averages therefore come first while their number stays below 10000.
		/// </summary>
		[JsonIgnore]
		public int CijferSortValue => !CijferKolom.IsGemiddeldeKolom ? 10000 : CijferKolom.KolomNummer;

		[JsonIgnore]
		public string DisplayInvoerDatumTijd
		{
			get
			{
				if (!DatumIngevoerd.HasValue)
				{
					return string.Empty;
				}

				return DatumIngevoerd.Value.ToLocalTime()
					.ToString("dd-MM", CultureInfo.DefaultThreadCurrentCulture);
			}
		}

		/// <summary>
		/// Uses the column header when it is non-empty, otherwise the column name.
		/// </summary>
		[JsonIgnore]
		public string DisplayKolomKopOfNaam
		{
			get {
				if (!string.IsNullOrEmpty(CijferKolom?.KolomKop)) {
					return CijferKolom?.KolomKop;
				} else {
					return CijferKolom.KolomNaam;
				}
			}
		}
	}
}
