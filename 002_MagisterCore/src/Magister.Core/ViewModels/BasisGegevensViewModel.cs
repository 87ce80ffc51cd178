/*
 * Abstract base for personal-data detail screens. It holds the active user account, read once from
 * the provider in the constructor, and a photo as raw bytes. InitializeAsync simply delegates to
 * RefreshDataAsync, which this class leaves to derived classes.
 */
using System;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Interfaces;
using Magister.Core.ViewModels.Base;
using System.Threading.Tasks;

namespace Magister.Core.ViewModels
{
    public abstract class BasisGegevensViewModel : ViewModelDetail<PersoonlijkeGegevens>, IInitializable
    {
        public const int REFRESH_TIMEOUT = 5;

        private byte[] photoStream;
        private UserAccount userAccount;

        public byte[] PhotoStream
        {
            get { return photoStream; }
            set
            {
                // Equals on byte arrays compares references, so assigning a different array with
                // identical bytes still raises PhotoStream.
                if (Equals(PhotoStream, value)) return;

                photoStream = value;

                RaisePropertyChanged("PhotoStream");
            }
        }

        protected override string OriginId => typeof(BasisGegevensViewModel).Name;

        public UserAccount UserAccount
        {
            get { return userAccount; }
            set
            {
                if (Equals(userAccount, value)) return;

                userAccount = value;

                RaisePropertyChanged("UserAccount");
            }
        }

        public BasisGegevensViewModel(IUserAccountsProvider userAccountsProvider)
        {
            // A null provider throws ArgumentNullException before the account is read.
            this.userAccountsProvider = userAccountsProvider ?? throw new ArgumentNullException();

            UserAccount = this.userAccountsProvider.GetActiveUserAccount();
        }

        public Task InitializeAsync(object parameter)
        {
            return RefreshDataAsync();
        }

        /// <summary>
        /// There is nothing to do synchronously; setup happens in the constructor and
        /// InitializeAsync.
        /// </summary>
        public void Initialize(object parameter)
        {
        }
    }
}
