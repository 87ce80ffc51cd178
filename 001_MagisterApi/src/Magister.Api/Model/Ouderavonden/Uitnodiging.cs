/*
 * Model of one Ouderavond invitation for a person, combining the invitation fields, its
 * Ouderavond, the person's OuderavondInschrijving and the staff that may be chosen. Every
 * constructor chains to the idPersoon one, so OuderavondInschrijving starts as a new object for
 * that person. The DTO constructor returns early on null, which leaves Ouderavond null. Later
 * server data is merged through the Update methods instead of rebuilding the object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Magister.Api.Service.Dto.Ouderavonden;
using Newtonsoft.Json;

namespace Magister.Api.Model.Ouderavonden
{
    public class Uitnodiging
    {
        internal Uitnodiging() : this(0)
        { }

        internal Uitnodiging(
            int idPersoon)
        {
            this.IdPersoon = idPersoon;
            this.OuderavondInschrijving = new OuderavondInschrijving(this.IdPersoon);
        }

        internal Uitnodiging(
            OuderavondUitnodigingDto dto)
                : this(dto?.IdPersoon ?? 0)
        {
            if (dto == null) return;

            Id = dto.Id;
            HasInschrijvingen = dto.HasInschrijvingen;
            IsAfgemeld = dto.IsAfgemeld;
            IdInschrijving = dto.IdInschrijving;
            Ouderavond = new Ouderavond(dto.Ouderavond);
        }

        [JsonProperty]
        public int Id { get; internal set; }
        [JsonProperty]
        internal bool HasInschrijvingen { get; set; }
        [JsonProperty]
        public bool IsAfgemeld { get; internal set; }
        [JsonProperty]
        public int IdInschrijving { get; internal set; }
        [JsonProperty]
        public int IdPersoon { get; internal set; }
        [JsonProperty]
        public Ouderavond Ouderavond { get; internal set; }
        [JsonProperty]
        public OuderavondInschrijving OuderavondInschrijving { get; internal set; }


        internal void UpdateOuderavondInschrijving(
            OuderavondInschrijving ouderavondInschrijving)
        {
            // The registration is replaced only when the incoming one is non-null and its
            // ServerChecksum differs, so an unchanged server copy keeps the current object.
            if (ouderavondInschrijving == null || this.OuderavondInschrijving.ServerChecksum == ouderavondInschrijving.ServerChecksum) return;
            this.OuderavondInschrijving = ouderavondInschrijving;
        }

        [JsonProperty]
        public List<OuderavondPersoneel> MogelijkePersoneelkeuzes { get; internal set; }
        [JsonProperty]
        public DateTime LastPersoneelkeuzesSync { get; internal set; }

        [JsonIgnore]
        public OuderavondStatus Status
        {
            get
            {
                // Checks in priority order, so an invitation that is both afgemeld and geroosterd
                // reports Afgemeld.
                if (IsAfgemeld)
                    return OuderavondStatus.Afgemeld;

                if (OuderavondInschrijving.IsGeroosterd)
                    return OuderavondStatus.Geroosterd;

                if (HasInschrijvingen)
                    return OuderavondStatus.Ingeschreven;

                return OuderavondStatus.Uitgenodigd;
            }
        }

        [JsonIgnore]
        public bool IsVerlopen { get { return this.Ouderavond.EindeInschrijven <= DateTime.UtcNow; } }

        internal void Update(
            OuderavondUitnodigingDto dto)
        {
            // Id is left unchanged, since Uitnodigingen matches on it before calling this;
            // Ouderavond is updated in place rather than replaced.
            this.HasInschrijvingen = dto.HasInschrijvingen;
            this.IsAfgemeld = dto.IsAfgemeld;
            this.IdInschrijving = dto.IdInschrijving;
            this.IdPersoon = dto.IdPersoon;
            this.Ouderavond.Update(dto.Ouderavond);
            if (this.OuderavondInschrijving != null) this.OuderavondInschrijving.Id = dto.IdInschrijving;
        }

        internal void UpdateMogelijkePersoneelkeuzes(List<OuderavondPersoneel> mogelijkePersoneelkeuzes)
        {
            this.MogelijkePersoneelkeuzes = mogelijkePersoneelkeuzes;
            // Stamps the sync moment in UTC together with the new list.
            this.LastPersoneelkeuzesSync = DateTime.UtcNow;
        }

        [JsonIgnore]
        public bool DagdeelKeuzesGemaakt
            => !this.Ouderavond.OuderavondConfiguratie.DagdeelVoorkeurToestaan
            || this.OuderavondInschrijving.HasDagdeelVoorkeuren;

        [JsonIgnore]
        public bool VoorkeurKeuzesGemaakt
            => this.OuderavondInschrijving.HasVoorkeurDagdeel
            || this.OuderavondInschrijving.HasGlobaleTijdwens;

        [JsonIgnore]
        public int MaximaalAantalGesprekkenPerOuder
        {
            get
            {
                var config = this.Ouderavond.OuderavondConfiguratie;
                // A per-parent staff limit of 5, two children and a per-child limit of 2 give
                // Math.Min(5, 2 * 2) = 4.
                return Math.Min(
                    config.MaximaalAantalGesprekPersoneelPerOuder,
                    this.AantalKinderen * config.MaximaalAantalGesprekKindPerOuder
                );
            }
        }

        [JsonIgnore]
        public int MaximaalAantalGesprekkenPerKind
            => this.Ouderavond.OuderavondConfiguratie.MaximaalAantalGesprekKindPerOuder;

        [JsonIgnore]
        public int AantalKinderen
            => this.MogelijkePersoneelkeuzes
                .Select(ps => ps.IdPersoonLeerling)
                .Distinct()
                .Count();

        public IEnumerable<UserAccount> GetOuderavondKinderen(
            IEnumerable<UserAccount> kinderen)
        {
            var kindIds = this.MogelijkePersoneelkeuzes
                .Select(ps => ps.IdPersoonLeerling)
                .Distinct()
                .ToList();

            // Keeps only accounts whose Kind.PersoonId is among those ids. The Where is lazy, so
            // kinderen is filtered only when the result is enumerated.
            return kinderen
                .Where(k => kindIds.Contains(k.Kind.PersoonId));
        }
    }
}
