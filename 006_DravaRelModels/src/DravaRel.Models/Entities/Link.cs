/*
 * A href/rel pair; Clone returns a new Link holding the same two strings, and only this assembly
 * sets them.
 */
using Newtonsoft.Json;
using System;

namespace DravaRel.Models.Entities
{
	public class Link : ICloneable
	{
		[JsonProperty(PropertyName = "href")]
		public string Href { get; internal set; }

		[JsonProperty(PropertyName = "rel")]
		public string Rel { get; internal set; }

		public object Clone() => new Link
		{
			Href = Href,
			Rel = Rel
		};
	}
}
