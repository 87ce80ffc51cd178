/*
 * Study-guide record with an optional date range and its parts; the parts list starts empty rather
 * than null, so it can be iterated without a null check.
 */
using System;
using System.Collections.Generic;
using Magister.Api.Model.Base;

namespace Magister.Api.Model
{
	public class Studiewijzer : BaseModel
	{
		public int Id { get; set; }

		public string Titel { get; set; }

		public DateTime? Van { get; set; }

		public DateTime? TotEnMet { get; set; }

		public bool InLeerlingArchief { get; set; }

		public bool IsProject { get; set; }

		public List<StudiewijzerOnderdeel> Onderdelen { get; set; } = new List<StudiewijzerOnderdeel>();
	}
}
