/*
 * Plain record for a school: a Guid id, a name and a URL.
 */
using System;

namespace Magister.Api.Model
{
	public class School
	{
		public Guid Id { get; set; }

		public string Naam { get; set; }

		public string Url { get; set; }
	}
}
