/*
 * Fetches the Toestemmingen list and each item's questions for the active account through the
 * request provider, keeps them in a shared cache persisted under the account's UuId, and posts
 * edited answers back. GetToestemmingen refreshes the list only when forced, when nothing is
 * cached, or when the cached list is older than its offset. GetToestemmingVragen calls it first
 * and then fetches questions concurrently for each enabled item that is due. Every path that
 * completes ends by saving the cache and sending one of the two update messages.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Model.Toestemmingen;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Service.Dto;
using Magister.Api.Service.Dto.Toestemmingen;
using Magister.Api.Service.Interface;

namespace Magister.Api.Providers {
  public class ToestemmingenProvider : IToestemmingenProvider {
    public static readonly string MESSAGE_TOESTEMMINGEN_UPDATED = "ToestemmingenProvider.ToestemmingenUpdated";
    public static readonly string MESSAGE_VRAGEN_UPDATED = "ToestemmingenProvider.VragenUpdated";

    #region ConstructorAndFields

    readonly IRequestProviderActiveUserAccount requestProvider;
    readonly ICache cache;
    readonly IMessengerService messengerService;
    /// <summary>
    /// Both offsets are freshness windows in minutes: data synced at 10:00 UTC is refetched only
    /// after 11:00 UTC unless forced.
    /// </summary>
    readonly int offsetInMinutesVragen = 60;
    readonly int offsetInMinutesToestemmingen = 60;

    public ToestemmingenProvider(IRequestProviderActiveUserAccount requestProvider, ICache cache, IMessengerService messengerService) {
      this.requestProvider = requestProvider ?? throw new ArgumentNullException(nameof(requestProvider));
      this.cache = cache ?? throw new ArgumentNullException(nameof(cache));
      this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
    }

    #endregion

    public Toestemmingen GetCachedToestemmingen(UserAccount userAccount) {
      // The in-memory value wins, and the copy stored under the account's UuId is loaded only when
      // that value is null.
      return (cache.Toestemmingen) ?? cache.Load<Toestemmingen>(userAccount.UuId);
    }

    public async Task GetToestemmingen(UserAccount userAccount, bool force = false) {
      if (!ShouldSynchronizeToestemmingen(userAccount, force)) return;

      ListDto<ToestemmingDto> toestemmingenDto = await requestProvider.GetAsync<ListDto<ToestemmingDto>>(EndPoints.GetToestemmingen());


      // A fresh list carries no questions, so each student's cached Vragen and LastSynchronized
      // are copied over by IdPersoonLeerling. This keeps the per-item question timer from being
      // reset by a list refresh.
      List<Toestemming> existingToestemmingen = GetCachedToestemmingen(userAccount)?.Items;
      Toestemmingen toestemmingen = new Toestemmingen(toestemmingenDto.Items, DateTime.UtcNow);

      if (existingToestemmingen != null) {
        foreach (Toestemming item in toestemmingen.Items) {
          Toestemming existingItem = existingToestemmingen.FirstOrDefault(t => t.IdPersoonLeerling == item.IdPersoonLeerling);
          if (existingItem == null) continue;

          item.Vragen = existingItem.Vragen;
          item.LastSynchronized = existingItem.LastSynchronized;
        }
      }

      cache.Toestemmingen = toestemmingen;
      cache.Save<Toestemmingen>(userAccount.UuId);
      messengerService.Send<IToestemmingenProvider>(this, MESSAGE_TOESTEMMINGEN_UPDATED);
    }

    bool ShouldSynchronizeToestemmingen(UserAccount userAccount, bool force) {
      if (force) return true;

      Toestemmingen toestemmingen = GetCachedToestemmingen(userAccount);
      if (toestemmingen == null) return true;

      // LastSynchronized is stored as UTC and converted to local time before comparing with
      // DateTime.Now. For example, a 09:00 UTC sync is due once 10:00 UTC has passed.
      return toestemmingen.LastSynchronized.AddMinutes(offsetInMinutesToestemmingen).ToLocalTime() < DateTime.Now;
    }

    public async Task GetToestemmingVragen(UserAccount userAccount, bool force = false) {
      // Guarantees cache.Toestemmingen is populated before the loop, and a forced call also forces
      // the list refresh.
      await GetToestemmingen(userAccount, force);

      // Each request writes only to its own item. If any request fails, WhenAll throws, so nothing
      // is saved or announced.
      await Task.WhenAll(cache.Toestemmingen.Items.Where(toestemming => ShouldSynchronizeVragen(toestemming, force)).Select(async toestemming => {
        ListDto<ToestemmingVraagDto> vragenDto = await requestProvider.GetAsync<ListDto<ToestemmingVraagDto>>(EndPoints.GetToestemmingVragen(toestemming.IdPersoonLeerling));

        // Questions are sorted by Volgnummer so they keep their display order.
        toestemming.Vragen = vragenDto.Items.Select(dto => new ToestemmingVraag(dto)).OrderBy(v => v.Volgnummer).ToList();
        toestemming.LastSynchronized = DateTime.UtcNow;
      }));
      cache.Save<Toestemmingen>(userAccount.UuId);
      messengerService.Send<IToestemmingenProvider>(this, MESSAGE_VRAGEN_UPDATED);
    }

    bool ShouldSynchronizeVragen(Toestemming item, bool force) {
      // Disabled items are skipped even when force is set.
      if (!item.Enabled) return false;
      if (force) return true;

      return item.LastSynchronized.AddMinutes(offsetInMinutesVragen).ToLocalTime() < DateTime.Now;
    }

    public async Task PostToestemmingVragen(UserAccount userAccount, Toestemming toestemming, List<ToestemmingVraag> vragen) {
      // Nothing is posted if any question lacks a Toestemming answer.
      if (!vragen.All(v => v.Toestemming != null)) return;

      // The join on Id pairs each cached question with its edited counterpart, and edited
      // questions with no cached match are dropped.
      List<(ToestemmingVraag original, ToestemmingVraag modified)> vragenToesturen = toestemming.Vragen.Join(vragen, v => v.Id, v => v.Id, (v1, v2) => (v1, v2)).ToList();
      // Only changed answers are sent, unless MoetInvullen is set, in which case every matched
      // question is resent.
      List<(ToestemmingVraag original, ToestemmingVraag modified)> filteredVragen = vragenToesturen.Where(t => t.original.Toestemming != t.modified.Toestemming || toestemming.MoetInvullen).ToList();

      if (filteredVragen.Count == 0) return;

      await requestProvider.PostAsync<IgnoreResponseContent>(EndPoints.PostToestemmingVragen(toestemming.IdPersoonLeerling), filteredVragen.Select(v => v.modified.ToDto()).ToArray());

      // Local copies are updated only after the POST succeeds, and both copies get the same
      // timestamp and IsSynced flag.
      foreach ((ToestemmingVraag original, ToestemmingVraag modified) vragen2 in filteredVragen) {
        var (original, modified) = vragen2;
        original.Toestemming     = modified.Toestemming;
        original.DatumAangepast  = modified.DatumAangepast = DateTime.UtcNow;
        original.IsSynced        = modified.IsSynced       = true;
      }

      cache.Save<Toestemmingen>(userAccount.UuId);
      messengerService.Send<IToestemmingenProvider>(this, MESSAGE_VRAGEN_UPDATED);
    }
  }
}
