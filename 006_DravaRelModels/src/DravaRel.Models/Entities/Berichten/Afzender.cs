/*
 * Represents the author of a Bericht as a JSON-serialized entity with a name and self links. It
 * derives a one- or two-letter label from the name and converts itself to a Persoon Contact that
 * carries only its Id.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;

using DravaRel.Models.Entities.Contacten;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Repos.Links;

namespace DravaRel.Models.Entities.Berichten
{
	/// <summary>Auteur van een <see cref="Bericht" />.</summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class Afzender : EntityBase, IContact
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string bkh;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SelfLinks bki;

		internal Afzender() {}

		internal Afzender(Afzender source)
		{
			source.CopyProperties(this);
		}

		/// <summary>Eén tot twee initialen die het berichten label vormen.</summary>
		public string Afkorting
		{
			get
			{
				// A missing name gives an empty label rather than an exception.
				if (Naam == null)
					return string.Empty;

				// Splits on single spaces, trims the pieces, and drops empty pieces and any piece
				// containing '('. For example, "Jan de Vries (stage)" leaves Jan, de and Vries.
				var delen =
					Naam.Split(' ')
						.Select(w => w.Trim())
						.Where(w => !string.IsNullOrEmpty(w) && !w.Contains('(')).ToList();
				if (delen.Count == 0)
					return string.Empty;
				// With two or more pieces, the label is the first letters of the first and last
				// pieces, so "Jan de Vries" gives "JV". A single piece gives one letter.
				if (delen.Count > 1)
					return delen.First().First().ToString() + delen.Last().First();
				return delen.First().First().ToString();
			}
		}

		/// <summary>Naam van de auteur.</summary>
		[JsonProperty(PropertyName = "naam")]
		public string Naam
		{
			get => bkh;
			internal set
			{
				if (string.Equals(bkh, value, StringComparison.Ordinal))
					return;
				bkh = value;
				// Afkorting is computed from Naam, so a name change raises its notification as
				// well.
				OnPropertyChanged(nameof(Afkorting));
				OnPropertyChanged();
			}
		}

		[JsonProperty(PropertyName = "links")]
		public SelfLinks Links
		{
			get => bki;
			internal set
			{
				if (Equals(bki, value))
					return;
				bki = value;
				OnPropertyChanged();
			}
		}

		/// <summary>Clone dit object.</summary>
		/// <returns>Het gecloonede object.</returns>
		public override object Clone() => new Afzender(this);

		/// <summary>
		/// Only Id and a fixed Persoon type are carried over; the name is not.
		/// </summary>
		public Contact ToContact() => new Contact {Id = Id, Type = ContactType.Persoon};

		public override string ToString() => Naam?.Trim() ?? string.Empty;
	}
}
