/*
 * Wraps a set of absences together with the first link's Href and the moment they were
 * synchronized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Magister.Api.Service.Dto;

namespace Magister.Api.Model
{
	public class Absenties
	{
		public IEnumerable<Absentie> Items { get; set; }
		public string AbsentieMeldenHref { get; set; }
		public DateTime LastSynchronized { get; set; }

		public Absenties()
		{
			Items = new List<Absentie>();
		}

		public Absenties(AbsentiesDto dto, DateTime lastSynchronized)
		{
			// Select is deferred, so new Absentie objects are built on each enumeration. A null
			// dto leaves Items null, not an empty list.
			Items = dto?.Items.Select(a => new Absentie(a));
			AbsentieMeldenHref = dto?.Links?.FirstOrDefault()?.Href;
			LastSynchronized = lastSynchronized;
		}
	}
}
