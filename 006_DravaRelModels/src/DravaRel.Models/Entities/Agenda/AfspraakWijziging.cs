/*
 * Describes one change to an appointment as an old and a new version, and classifies it. Old only
 * means Vervallen, new only means Nieuw, a moved and non-overlapping period means Verplaatst, and
 * anything else means Gewijzigd.
 */
namespace DravaRel.Models.Entities.Agenda
{
	using System;

	using DravaRel.Models.Repos.Links;
	using DravaRel.Utils;

	using Newtonsoft.Json;

	public class AfspraakWijziging
	{
		[JsonProperty(PropertyName = "oud")]
		public Afspraak Oud { get; set; }

		[JsonProperty(PropertyName = "nieuw")]
		public Afspraak Nieuw { get; set; }

		[JsonProperty(PropertyName = "links")]
		internal AfspraakWijzigingLinks Links { get; set; } = new AfspraakWijzigingLinks();

		public WijzigingType WijzigingType()
		{
			if (Oud != null && Nieuw == null)
			{
				return Entities.Agenda.WijzigingType.Vervallen;
			}
			else if (Oud == null && Nieuw != null)
			{
				return Entities.Agenda.WijzigingType.Nieuw;
			}
			else if (IsVerplaatst(Oud.Period, Nieuw.Period))
			{
				return Entities.Agenda.WijzigingType.Verplaatst;
			}

			return Entities.Agenda.WijzigingType.Gewijzigd;
		}

		/// <summary>
		/// Only counts as moved when the old period has real bounds, neither being MinValue, and
		/// does not overlap the new one.
		/// </summary>
		internal static bool IsVerplaatst(Period oud, Period nieuw)
			=> !IsGewijzigd(oud) && !oud.OverlapsWith(nieuw);

		internal static bool IsGewijzigd(Period period)
			=> IsMinValue(period.Begin) || IsMinValue(period.End)
			   || (!IsMinValue(period.Begin) && IsMinValue(period.End))
			   || (!IsMinValue(period.Begin) && IsMinValue(period.End));

		/// <summary>
		/// Both sides are converted to local time first, so a stored MinValue is recognised after
		/// the same conversion.
		/// </summary>
		private static bool IsMinValue(DateTime date)
			=> date.ToLocalTime() == DateTime.MinValue.ToLocalTime();
	}
}
