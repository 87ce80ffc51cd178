/*
 * Collection of Ouderavond invitations with hint flags, a status and sync timestamps, kept in step
 * with server DTOs. RemoveMissingUitnodigingen drops items whose Id is absent from the incoming
 * list. CreateOrUpdateUitnodiging updates an item with the same Id in place or appends a new one,
 * so existing objects and their locally held data survive a sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Magister.Api.Service.Dto.Ouderavonden;
using Newtonsoft.Json;

namespace Magister.Api.Model.Ouderavonden
{
    public class Uitnodigingen
    {
        [JsonProperty]
        public bool ShowDubbeleDuurHint { get; set; } = true;
        [JsonProperty]
        public bool ShowMultiOuderavondenHint { get; set; } = true;
        [JsonProperty]
        public bool ShowMustInschrijvenHint { get; set; } = true;

        internal Uitnodigingen(
            List<OuderavondUitnodigingDto> dtos,
            DateTime lastSync)
        {
            Items = dtos
                .Select(uitnodiging => new Uitnodiging(uitnodiging))
                .ToList();

            LastSynchronized = lastSync;
        }

        internal Uitnodigingen()
        {
            Items = new List<Uitnodiging>();
        }

        [JsonProperty]
        public List<Uitnodiging> Items { get; internal set; }
        [JsonProperty]
        public OuderavondWeergaveStatus Status { get; internal set; }
        [JsonProperty]
        public DateTime LastSynchronizedStatus { get; internal set; }
        [JsonProperty]
        public DateTime LastSynchronized { get; internal set; }

        internal void RemoveMissingUitnodigingen(
            List<OuderavondUitnodigingDto> uitnodigingen)
        {
            // Removals are collected first because removing from a List while foreach enumerates
            // it throws InvalidOperationException.
            var toRemove = new List<Uitnodiging>();
            foreach (var uitnodiging in this.Items)
                if (!uitnodigingen.Any(u => u.Id == uitnodiging.Id))
                    toRemove.Add(uitnodiging);

            foreach (var item in toRemove)
                this.Items.Remove(item);
        }

        internal Uitnodiging CreateOrUpdateUitnodiging(
            OuderavondUitnodigingDto uitnodigingDto)
        {
            // Matches on Id; the first match is updated and returned, so callers get the stored
            // instance rather than a new one.
            var result = this.Items.FirstOrDefault(u => u.Id == uitnodigingDto.Id);
            if (result != null)
            {
                result.Update(uitnodigingDto);
                return result;
            }

            result = new Uitnodiging(uitnodigingDto);
            this.Items.Add(result);
            return result;
        }
    }
}
