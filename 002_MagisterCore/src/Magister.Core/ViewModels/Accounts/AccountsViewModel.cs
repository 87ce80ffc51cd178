/*
 * Wraps a UserAccount for binding in the account lists, either as the account's own entry or, when
 * built as a kind view model, as the entry for its linked Kind record, in which case PersonId and
 * Naam come from that record. Most properties read through to the wrapped account on every access,
 * so the view only sees changed values after a property-changed event; RaiseKindPropertiesChanged
 * sends those events for the three values that a refresh of Kind data can change.
 */
using DravaRel.ViewModels;
using Magister.Api.Model;
using System;
using Magister.Core.Enums;
using Xamarin.Forms;
using Magister.Api.Interface;
using Magister.Core.Interfaces;

using Magister.Api.Exceptions;
using Magister.Core.Resource;
using Magister.Api.Providers;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Extensions;
using Magister.Api.Model.Base;
using Magister.Core.Mapper;
using Magister.Core.Helper;
using Magister.Core.ViewModels.Base;
using DravaRel.Utils;

namespace Magister.Core.ViewModels.Accounts
{
    public class AccountsViewModel : ExtendedBindableObject
    {
        private readonly UserAccount userAccount;
        /// <summary>
        /// Fixed at construction; it decides for the life of this object whether PersonId and Naam
        /// come from userAccount.Kind or from the account itself.
        /// </summary>
        private readonly bool isKindViewModel;

        public AccountsViewModel(UserAccount userAccount, bool isKindViewModel)
        {
            this.userAccount = userAccount ?? throw new ArgumentNullException(nameof(userAccount));
            this.isKindViewModel = isKindViewModel;
        }

        public Guid Id { get { return userAccount.Id; } }
        public string TenantId { get { return userAccount.TenantId; } }
        public Guid Uuid { get { return userAccount.UuId; } }

        public int PersonId
        {
            get
            {
                // In kind mode userAccount.Kind is dereferenced without a check, here and in Naam,
                // so it must be set for such accounts.
                if (isKindViewModel)
                    return userAccount.Kind.PersoonId;
                return userAccount.PersonId;
            }
        }

        public string Naam
        {
            get
            {
                if (isKindViewModel)
                    return userAccount.Kind.Roepnaam;
                return userAccount.Naam;
            }
        }

        public byte[] PhotoStream { get { return userAccount.PhotoStream; } }
        /// <summary>
        /// The null-conditional makes an account without a Kind record report false instead of
        /// throwing.
        /// </summary>
        public bool ZichtbaarVoorOuder { get { return userAccount.Kind?.ZichtbaarVoorOuder == true; } }
        public bool IsOuderAccount { get { return userAccount.IsOuderAccount; } }
        public bool IsUitgelogd { get { return userAccount.IsUitgelogd; } }
        public DateTime LastSyncDate { get { return userAccount.LastSynchronized; } }

        /// <summary>
        /// Only used by KindenAccounts page
        /// </summary>
        public void RaiseKindPropertiesChanged()
        {
            RaisePropertyChanged(() => ZichtbaarVoorOuder);
            RaisePropertyChanged(() => PhotoStream);
            RaisePropertyChanged(() => LastSyncDate);
        }
    }
}
