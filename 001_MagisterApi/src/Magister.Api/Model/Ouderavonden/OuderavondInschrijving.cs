using System;
using System.Collections.Generic;
using System.Linq;
using Magister.Api.Helper;
using Magister.Api.Service.Dto.Ouderavonden;
using Newtonsoft.Json;

namespace Magister.Api.Model.Ouderavonden
{
    /// <summary>
    /// Contains appointment evening choices.
    /// </summary>
    public class OuderavondInschrijving
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OuderavondInschrijving" /> class.
        /// </summary>
        internal OuderavondInschrijving() : this(0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OuderavondInschrijving" /> class.
        /// </summary>
        /// <param name="idPersoon">The identifier of the person these choices are for.</param>
        internal OuderavondInschrijving(int idPersoon)
        {
            // A new subscription that has not been saved yet. Id is 0, and the lists start empty
            // rather than null, so the count-based members below work at once.
            Id = 0;
            IdPersoon = idPersoon;
            IsGeroosterd = false;
            LocatieOmschrijving = string.Empty;
            LocatieAdres = string.Empty;
            DagdeelVoorkeuren = new List<DagdeelVoorkeur>();
            Personeelkeuzes = new List<Personeelkeuze>();
            // Marked as changed from the start, because nothing of it exists on the server yet.
            IsGewijzigd = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OuderavondInschrijving" /> class.
        /// </summary>
        /// <param name="dto">The data transfer object (DTO).</param>
        /// <param name="lastSync">The last synchronize date and time.</param>
        internal OuderavondInschrijving(OuderavondInschrijvingDto dto, DateTime lastSync)
        {
            // Built from server data, so IsGewijzigd starts false. LastSynchronized and
            // ServerChecksum record the state it came from.
            Id = dto.Id;
            IdPersoon = dto.IdPersoon;
            IsGeroosterd = dto.IsGeroosterd;
            LocatieOmschrijving = dto.LocatieOmschrijving;
            LocatieAdres = dto.LocatieAdres;
            // Both lists are rebuilt as model objects. A null list in the DTO throws here.
            DagdeelVoorkeuren = dto.DagdeelVoorkeuren.Select(v => new DagdeelVoorkeur(v)).ToList();
            Personeelkeuzes = dto.Personeelkeuzes.Select(v => new Personeelkeuze(v)).ToList();
            LastSynchronized = lastSync;
            // The checksum input is the whole DTO serialized to JSON, including fields this model
            // does not keep. Any difference in the DTO therefore gives a different input string.
            ServerChecksum = Crypt.ToMd5(JsonConvert.SerializeObject(dto));
            IsGewijzigd = false;
        }

        /// <summary>
        /// Gets the identifier of the appointment evening subscription.
        /// </summary>
        [JsonProperty]
        public int Id { get; internal set; }

        /// <summary>
        /// Gets the identifier of the person these choices are for.
        /// </summary>
        [JsonProperty]
        public int IdPersoon { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the student is appointed.
        /// </summary>
        [JsonProperty]
        public bool IsGeroosterd { get; internal set; }

        /// <summary>
        /// Gets the description of the location.
        /// </summary>
        [JsonProperty]
        public string LocatieOmschrijving { get; internal set; }

        /// <summary>
        /// Gets the address of the location.
        /// </summary>
        [JsonProperty]
        public string LocatieAdres { get; internal set; }

        /// <summary>
        /// Gets a list of preferences of the parent. This represents the part of the day when the parent indicates to be [not] available.
        /// </summary>
        [JsonProperty]
        public List<DagdeelVoorkeur> DagdeelVoorkeuren { get; internal set; }

        /// <summary>
        /// Gets a list of preferences of conversations with the staff members. This represents the staff member, whether the
        /// conversation is of double length and if the parent needs a translator.
        /// </summary>
        [JsonProperty]
        public List<Personeelkeuze> Personeelkeuzes { get; internal set; }



        /// <summary>
        /// Gets the date and time when this model was last synchronized.
        /// </summary>
        [JsonProperty]
        public DateTime LastSynchronized { get; internal set; }

        /// <summary>
        /// Gets the checksum of the settings when last synachronized with the server.
        /// </summary>
        [JsonProperty]
        public string ServerChecksum { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this instance is gewijzigd.
        /// </summary>
        [JsonProperty]
        public bool IsGewijzigd { get; internal set; }

        #region personeelkeuzes
        /// <summary>
        /// Gets a value indicating whether this instance has a conversation with staff members.
        /// </summary>
        [JsonIgnore]
        public bool HasGesprekken => Personeelkeuzes.Count > 0;

        /// <summary>
        /// Gets the total number of conversations [as a single].
        /// </summary>
        /// <value>The aantal gesprekkent otaal.</value>
        [JsonIgnore]
        public int AantalGesprekkenTotaal => Personeelkeuzes.Select(k => k.DubbeleDuur ? 2 : 1).Sum();

        /// <summary>
        /// Gets the total number of conversations for the specified student [as a single].
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int AantalGesprekkenKind(int idPersoonLeerling) => Personeelkeuzes.Where(k => k.IdPersoonLeerling == idPersoonLeerling).Select(k => k.DubbeleDuur ? 2 : 1).Sum();
        #endregion

        #region dagdeelvoorkeur
        /// <summary>
        /// Gets a value indicating whether this instance has parent preferences.
        /// </summary>
        [JsonIgnore]
        public bool HasDagdeelVoorkeuren => DagdeelVoorkeuren.Any(dd => dd.Beschikbaarheid == Beschikbaarheid.Beschikbaar || dd.Beschikbaarheid == Beschikbaarheid.Voorkeur);

        /// <summary>
        /// Gets a value indicating whether a part of the day is preferred by the parent.
        /// </summary>
        [JsonIgnore]
        public bool HasVoorkeurDagdeel => DagdeelVoorkeuren.Any(dd => dd.Beschikbaarheid == Beschikbaarheid.Voorkeur);

        /// <summary>
        /// Gets a value indicating whether the parent has an global part of the day preference set.
        /// </summary>
        [JsonIgnore]
        public bool HasGlobaleTijdwens => DagdeelVoorkeuren.Any(dd => dd.GlobaleTijdwens == GlobaleTijdwens.Vroeg || dd.GlobaleTijdwens == GlobaleTijdwens.Laat);

        /// <summary>
        /// Gets the part of the day the parent prefers.
        /// </summary>
        [JsonIgnore]
        internal DagdeelVoorkeur VoorkeurDagdeel => DagdeelVoorkeuren.FirstOrDefault(dd => dd.IsVoorkeursDagdeel);

        /// <summary>
        /// Gets the part of days the parent is available.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<DagdeelVoorkeur> BeschikbareDagdelen => DagdeelVoorkeuren.Where(dd => dd.IsOuderBeschikbaar);
        #endregion

        /// <summary>
        /// Gets a value indicating whether the parent can send the subscription to the school [and will be appointed].
        /// </summary>
        public bool KanVersturen(OuderavondConfiguratie configuratie)
        {
            // Sending needs at least one conversation. A part of the day marked available or
            // preferred is needed only when the configuration allows such preferences. For
            // example, with preferences allowed, one Personeelkeuze and every part
            // NietBeschikbaar, the result is false. A null configuration throws.
            return (!configuratie.DagdeelVoorkeurToestaan || this.HasDagdeelVoorkeuren) && this.HasGesprekken;
        }

        /// <summary>
        /// Gets the dagdeel voorkeur.
        /// </summary>
        /// <param name="dagdeel">The dagdeel.</param>
        /// <returns>DagdeelVoorkeur.</returns>
        public DagdeelVoorkeur GetDagdeelVoorkeur(Dagdeel dagdeel)
        {
            // Matches on IdOuderavondDagdeel, the Dagdeel's id, not on the preference's own Id.
            var voorkeur = DagdeelVoorkeuren.FirstOrDefault(dd => dd.IdOuderavondDagdeel == dagdeel.Id);

            // Create default the dagdeelvoorkeur
            if (voorkeur == null)
            {
                // A missing preference is created as NietBeschikbaar and added to the list, so
                // even the read-only IsOuderBeschikbaar can grow DagdeelVoorkeuren. IsGewijzigd is
                // not touched.
                voorkeur = new DagdeelVoorkeur(dagdeel);
                DagdeelVoorkeuren.Add(voorkeur);
            }

            return voorkeur;
        }

        /// <summary>
        /// Gets a value indicating whether the parent is available on the specified part of the day.
        /// </summary>
        /// <returns><c>true</c> if the parent is available, <c>false</c> otherwise.</returns>
        public bool IsOuderBeschikbaar(Dagdeel dagdeel) => GetDagdeelVoorkeur(dagdeel).IsOuderBeschikbaar;

        /// <summary>
        /// Sets a value indicating whether the parent is available on the specified part of the day.
        /// </summary>
        internal void SetDagdeelBeschikbaar(Dagdeel dagdeel, bool beschikbaar)
        {
            var voorkeur = GetDagdeelVoorkeur(dagdeel);
            // Marking a part available also overwrites Voorkeur, so a preferred part set to
            // available loses its preference.
            voorkeur.Beschikbaarheid = beschikbaar ? Beschikbaarheid.Beschikbaar : Beschikbaarheid.NietBeschikbaar;
            // A time wish is kept only for a part the parent can attend, so it is cleared when the
            // part becomes unavailable.
            if (voorkeur.Beschikbaarheid == Beschikbaarheid.NietBeschikbaar) voorkeur.GlobaleTijdwens = GlobaleTijdwens.Geen;
            IsGewijzigd = true;
        }

        /// <summary>
        /// Sets the specified part of the day as 'preferred', also removes a preference set for another part of the day.
        /// </summary>
        internal void SetVoorkeurDagdeel(Dagdeel dagdeel)
        {
            // The first existing preference is cleared before the new one is set, so this method
            // never adds a second Voorkeur. The old part falls back to Beschikbaar.
            RemoveDagdeelVoorkeur();
            var voorkeur = GetDagdeelVoorkeur(dagdeel);
            voorkeur.Beschikbaarheid = Beschikbaarheid.Voorkeur;
            IsGewijzigd = true;
        }

        /// <summary>
        /// Remove the preference for a part of the day.
        /// </summary>
        internal void RemoveDagdeelVoorkeur()
        {
            var voorkeur = VoorkeurDagdeel;
            // The old preferred part returns to Beschikbaar, not NietBeschikbaar, since a
            // preferred part was available. IsGewijzigd is set even when there was nothing to
            // remove.
            if (voorkeur != null) voorkeur.Beschikbaarheid = Beschikbaarheid.Beschikbaar;
            IsGewijzigd = true;
        }

        /// <summary>
        /// Sets the global preference for the hour of the conversation for the specified part of the day.
        /// </summary>
        internal void SetDagdeelTijdwens(Dagdeel dagdeel, GlobaleTijdwens keuze)
        {
            // The wish is stored whatever the availability of the part. Only SetDagdeelBeschikbaar
            // clears it.
            GetDagdeelVoorkeur(dagdeel).GlobaleTijdwens = keuze;
            IsGewijzigd = true;
        }

        /// <summary>
        /// Gets the personeelkeuze.
        /// </summary>
        internal Personeelkeuze GetPersoneelkeuze(Personeelkeuze keuze)
        {
            // A choice is identified by student plus staff member, so one staff member can appear
            // once for each child. Throws if either Personeelslid is null.
            return Personeelkeuzes.FirstOrDefault(k => k.IdPersoonLeerling == keuze.IdPersoonLeerling && k.Personeelslid.Id == keuze.Personeelslid.Id);
        }

        /// <summary>
        /// Removes the stored choice with the same student and staff member, which need not be the
        /// same object. Marks the subscription changed even when nothing matched.
        /// </summary>
        internal void RemovePersoneelkeuze(Personeelkeuze keuze)
        {
            var selection = GetPersoneelkeuze(keuze);
            if (selection != null) Personeelkeuzes.Remove(selection);
            IsGewijzigd = true;
        }

        internal void UpdatePersoneelkeuze(Personeelkeuze keuze)
        {
            // Remove followed by add acts as an insert-or-replace keyed on student and staff
            // member. The new object takes the old one's place at the end of the list.
            RemovePersoneelkeuze(keuze);
            Personeelkeuzes.Add(keuze);
            IsGewijzigd = true;
        }
    }
}
