/*
 * One part of a study guide as bound from JSON, plus display-only values that the serializer
 * skips: reformatted HTML content, flags for the number of attachments, and a Dutch date-range
 * caption built from the optional Van and TotEnMet dates.
 */
using System;
using System.Collections.Generic;
using Magister.Api.Enum;
using Magister.Api.Helpers;
using Magister.Api.Model.Base;
using Newtonsoft.Json;

namespace Magister.Api.Model
{
	public class StudiewijzerOnderdeel : BaseModel
	{
		public int Id { get; set; }

		public string Titel { get; set; }

		public string Omschrijving { get; set; }

		public DateTime? Van { get; set; }

		public DateTime? TotEnMet { get; set; }

		public bool IsZichtbaar { get; set; }

		public Kleur Kleur { get; set; }

		public int Volgnummer { get; set; }

		public StudiewijzerOnderdeelDetail StudiewijzerOnderdeelDetail { get; set; } = new StudiewijzerOnderdeelDetail();

		public List<StudiewijzerOnderdeelBijlage> Bronnen { get; set; } = new List<StudiewijzerOnderdeelBijlage>();

		/// <summary>
		/// Passes the detail's Html through HtmlHelper.ReFormatHTML; if the detail is null, null is
		/// passed on.
		/// </summary>
		[JsonIgnore] public string HtmlInhoud => HtmlHelper.ReFormatHTML(StudiewijzerOnderdeelDetail?.Html);
		/// <summary>
		/// A null Bronnen list makes both count flags false, because a null count neither equals 1
		/// nor compares greater than 1.
		/// </summary>
		[JsonIgnore] public bool HasOneBijlagen => Bronnen?.Count == 1;
		[JsonIgnore] public bool HasMultipleBijlagen => Bronnen?.Count > 1;
		[JsonIgnore] public bool HasStartEindeDisplay => Van.HasValue || TotEnMet.HasValue;

		[JsonIgnore]
		public string StartEindeDisplay
		{
			get
			{
				// Both dates are converted to local time before formatting. With only Van the
				// caption starts with "Vanaf", with only TotEnMet it starts with "T/m", and with
				// neither it is empty.
				if (Van.HasValue && TotEnMet.HasValue)
					return $"{Van.Value.ToLocalTime():d MMMM yyyy} t/m {TotEnMet.Value.ToLocalTime():d MMMM yyyy}";
				if (Van.HasValue)
					return $"Vanaf {Van.Value.ToLocalTime():d MMMM yyyy}";
				if (TotEnMet.HasValue)
					return $"T/m {TotEnMet.Value.ToLocalTime():d MMMM yyyy}";
				return string.Empty;
			}
		}

		[JsonIgnore] public string SubTitleDisplay => StartEindeDisplay;
	}
}
