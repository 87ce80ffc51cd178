/*
 * Holds one absence record built from a VerantwoordingDto, copying the related appointment's id,
 * subject, location and start into its own flat fields. The read-state flags IsNieuw and
 * IsGewijzigd are set by ZetGelezenMet against a previously stored copy, or reset by the two
 * static helpers. ObjectState turns the two flags into one state.
 */
using System;
using Magister.Api.Enum;
using Magister.Api.Comparer;
using Magister.Api.Service.Dto;
using Newtonsoft.Json;

namespace Magister.Api.Model
{
	public class Absentie
	{
		public int Id { get; set; }
		public bool IsGewijzigd { get; set; }
		public bool IsNieuw { get; set; }

		[JsonIgnore]
		public ObjectState ObjectState
		{
			get
			{
				// New takes precedence over changed, so a record with both flags set reports
				// IsNew.
				if (IsNieuw)
					return ObjectState.IsNew;

				return IsGewijzigd ? ObjectState.IsChanged : ObjectState.Default;
			}
		}


		public DateTime Start { get; set; }

		public DateTime Eind { get; set; }

		public int? Lesuur { get; set; }

		public int? LesuurTM { get; set; }

		public bool Geoorloofd { get; set; }

		public string Omschrijving { get; set; }

		public VerantwoordingType VerantwoordingType { get; set; }

		public string Code { get; set; }

		//afspraak
		public int AfspraakId { get; set; }

		public string AfspraakOnderwerp { get; set; }

		public string AfspraakLokatie { get; set; }

		public DateTime AfspraakStartDatum { get; set; }

		public Absentie()
		{
		}


		public Absentie(VerantwoordingDto dto)
		{
			// A null dto leaves every property at its default value.
			if (dto == null)
				return;

			Id = dto.Id;
			Start = dto.Start;
			Eind = dto.Eind;
			Lesuur = dto.Lesuur;
			LesuurTM = dto.Afspraak?.LesuurTM;
			Geoorloofd = dto.Geoorloofd;
			Omschrijving = dto.Omschrijving;
			VerantwoordingType = dto.VerantwoordingType;
			Code = dto.Code;

			//afspraak
			AfspraakId = dto.Afspraak?.Id ?? 0;
			AfspraakOnderwerp = dto.Afspraak?.Onderwerp;
			AfspraakLokatie = dto.Afspraak?.Lokatie;
			AfspraakStartDatum = dto.Afspraak?.Begin ?? DateTime.MinValue;
		}

		public Absentie ZetGelezenMet(Absentie other)
		{
			// A missing stored copy marks this record as new. IsGewijzigd is still set from the
			// comparer's result for the same pair.
			IsNieuw = other == null;
			IsGewijzigd = !AbsentieComparerStatic.Equals(this, other);

			return this;
		}

		public static Absentie ZetOpIsGelezen(Absentie abs)
		{
			abs.IsNieuw = false;
			abs.IsGewijzigd = false;

			return abs;
		}

		public static Absentie ZetOpIsNieuw(Absentie abs)
		{
			abs.IsNieuw = true;
			abs.IsGewijzigd = false;

			return abs;
		}
	}
}
