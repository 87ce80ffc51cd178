/*
 * Extends BerichtBase with a body text (Inhoud) and cc and bcc recipient lists. Those lists are
 * deserialized into internal collections and exposed publicly as read-only wrappers. The
 * constructors support an empty message, a copy of another Bericht, promotion of a BerichtBase to
 * a full Bericht, and composing a new message from contacts, text and files.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using DynamicData;
using Newtonsoft.Json;

using DravaRel.Models.Entities.Contacten;

namespace DravaRel.Models.Entities.Berichten
{
	/// <summary>Gedetailleerde informatie over een bericht.</summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class Bericht : BerichtBase
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string bko;

		/// <summary>
		/// These internal collections are the JSON targets. The public KopieOntvangers and
		/// BlindeKopieOntvangers are JsonIgnore wrappers over them, so cc and bcc data is
		/// serialized only through these.
		/// </summary>
		[JsonProperty(PropertyName = "kopieOntvangers")]
		internal ObservableCollection<Contact> KopieOntvangersInternal { get; } =
			new ObservableCollection<Contact>();

		[JsonProperty(PropertyName = "blindeKopieOntvangers")]
		internal ObservableCollection<Contact> BlindeKopieOntvangersInternal { get; } =
			new ObservableCollection<Contact>();

		internal Bericht() {}

		internal Bericht(Bericht source)
		{
			source.CopyProperties(this);
		}
		/// <summary>
		/// Copies the header fields one by one. Inhoud and the cc and bcc lists stay empty here.
		/// </summary>
		internal Bericht(BerichtBase source)
		{
			Id = source.Id;
			Onderwerp = source.Onderwerp;
			Afzender = source.Afzender;
			// Recipients are merged into this instance's own OntvangersInternal collection rather
			// than taking over the source's list.
			source.OntvangersInternal.MergeWith(OntvangersInternal);
			HeeftPrioriteit = source.HeeftPrioriteit;
			HeeftBijlagen = source.HeeftBijlagen;
			IsGelezen = source.IsGelezen;
			VerzondenOp = source.VerzondenOp;
			MapId = source.MapId;
			Links = source.Links;

		}

		internal Bericht(string onderwerp, IEnumerable<IContact> ontvangers, string inhoud,
						 IEnumerable<Bestand> bestanden)
		{
			Onderwerp = onderwerp;
			// Each recipient goes through ToContact, so an Afzender, for example, becomes a
			// Persoon contact that holds only its Id.
			OntvangersInternal.AddRange(ontvangers.Select(o => o.ToContact()));
			Inhoud = inhoud;
			// Null bestanden yields no attachments. Each Bestand becomes an UploadedBestand
			// holding its BestandId with type "upload".
			BestandenInternal.AddRange(bestanden?.Select(bestand => new UploadedBestand
			                                                        {
				                                                        Id = bestand.BestandId,
				                                                        Type = "upload"
			                                                        }) ?? new List<UploadedBestand>());
		}

		/// <summary>Emailbericht.</summary>
		[JsonProperty(PropertyName = "inhoud")]
		public string Inhoud
		{
			get => bko;
			internal set
			{
				if (string.Equals(bko, value, StringComparison.Ordinal))
					return;
				bko = value;
				OnPropertyChanged();
			}
		}

		/// <summary>Alle kopie-ontvangers van dit bericht.</summary>
		[JsonIgnore]
		public ReadOnlyObservableCollection<Contact> KopieOntvangers =>
			new ReadOnlyObservableCollection<Contact>(KopieOntvangersInternal);

		/// <summary>Alle blinde kopie-ontvangers van dit bericht.</summary>
		[JsonIgnore]
		public ReadOnlyObservableCollection<Contact> BlindeKopieOntvangers =>
			new ReadOnlyObservableCollection<Contact>(BlindeKopieOntvangersInternal);

		/// <summary>Clone dit object.</summary>
		/// <returns>Het gecloonede object.</returns>
		public override object Clone() => new Bericht(this);
	}
}
