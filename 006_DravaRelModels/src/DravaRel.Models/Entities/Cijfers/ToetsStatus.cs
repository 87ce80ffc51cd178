using System.Diagnostics;
using Newtonsoft.Json;

using DravaRel.Models.Entities.Schoolstructuur;

namespace DravaRel.Models.Entities.Cijfers
{
	/// <summary>Status van de cijfers van een gegeven toets.</summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class ToetsStatus : EntityBase
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int bkf;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int bkg;

		/// <summary>Default constructor.</summary>
		internal ToetsStatus() {}

		/// <summary>Constructor.</summary>
		/// <param name="source">De te clonen collega.</param>
		protected ToetsStatus(ToetsStatus source) : this() => source.CopyProperties(this);

		/// <summary>Het aantal cijfers in de eindcijferlijst.</summary>
		[JsonProperty(PropertyName = "aantalDeelnemers")]
		public int AantalDeelnemers
		{
			get => bkf;
			internal set
			{
				if (bkf == value)
					return;
				bkf = value;
				// Each derived property reads both counts, so both setters raise the same three.
				OnPropertyChanged(nameof(AantalNietIngevoerd));
				OnPropertyChanged(nameof(HasNoBeoordelingen));
				OnPropertyChanged(nameof(IsBeoordeeld));
				OnPropertyChanged();
			}
		}

		/// <summary>Het aantal ingevoerde cijfers.</summary>
		[JsonProperty(PropertyName = "aantalIngevoerd")]
		public int AantalIngevoerd
		{
			get => bkg;
			internal set
			{
				if (bkg == value)
					return;
				bkg = value;
				OnPropertyChanged(nameof(AantalNietIngevoerd));
				OnPropertyChanged(nameof(HasNoBeoordelingen));
				OnPropertyChanged(nameof(IsBeoordeeld));
				OnPropertyChanged();
			}
		}

		/// <summary>Het aantal nog in te voeren cijfers.</summary>
		[JsonIgnore]
		public int AantalNietIngevoerd => AantalDeelnemers - AantalIngevoerd;

		/// <summary>
		/// Also true when nothing is entered, which keeps IsBeoordeeld false for 0 of 25 and for 0
		/// of 0.
		/// </summary>
		[JsonIgnore]
		public bool HasNoBeoordelingen => AantalDeelnemers == 0 || AantalIngevoerd == 0;

		/// <summary>
		/// Uses &gt;= so that a count above AantalDeelnemers still counts as beoordeeld. 25 of 25
		/// gives true, while AantalNietIngevoerd is a plain subtraction and goes negative in that
		/// case.
		/// </summary>
		[JsonIgnore]
		public bool IsBeoordeeld => AantalIngevoerd >= AantalDeelnemers && !HasNoBeoordelingen;

		/// <summary>Clone dit object.</summary>
		/// <returns>Het gecloonede object.</returns>
		public override object Clone() => new ToetsStatus(this);
	}
}
