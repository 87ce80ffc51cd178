/*
 * Plain pair of a type string and an id, with no change notifications.
 */
using Newtonsoft.Json;
using System;

namespace DravaRel.Models.Entities.Berichten
{
	public class UploadedBestand
	{
		public string Type { get; set; }

		public int Id { get; set; }
	}
}
