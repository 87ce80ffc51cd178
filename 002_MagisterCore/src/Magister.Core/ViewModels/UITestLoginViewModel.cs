/*
 * Backs a login page whose result goes back to the caller through a TaskCompletionSource.
 * Initialize unpacks that source together with a tenant and a username to prefill the fields.
 * LoginCommand completes the source with the current tenant and username, and CancelCommand
 * completes it with null. Both commands navigate back first, so the waiting caller resumes after
 * the page is closed.
 */
using Magister.Core.Helper;
using Magister.Core.ViewModels.Base;
using Magister.Api.Helper;
using Xamarin.Forms;
using System;
using System.Threading.Tasks;

namespace Magister.Core.ViewModels
{
    public class UITestLoginViewModel : BaseViewModel
    {
        /// <summary>
        /// Set only by Initialize, so the commands need Initialize to have run. The source can be
        /// completed once; a second SetResult throws InvalidOperationException.
        /// </summary>
        private TaskCompletionSource<(string tenant, string username)?> loggedInCompleted;

        private string tenantName;

        public string TenantName
        {
            get
            {
                return tenantName;
            }
            set
            {
                if (string.Equals(tenantName, value, StringComparison.Ordinal))
                {
                    return;
                }

                tenantName = value;
                OnPropertyChanged(nameof(TenantName));
            }
        }

        private string username;

        public string Username
        {
            get
            {
                return username;
            }
            set
            {
                if (string.Equals(username, value, StringComparison.Ordinal))
                {
                    return;
                }

                username = value;
                OnPropertyChanged(nameof(Username));
            }
        }

        private string password;

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                if (string.Equals(password, value, StringComparison.Ordinal))
                {
                    return;
                }

                password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        /// <summary>
        /// The parameter must be a boxed tuple of the TaskCompletionSource, the tenant string and
        /// the username string, in that order; any other shape makes the cast throw.
        /// </summary>
        public override void Initialize(object parameter)
        {
            (var completed, var tenant, var username) = ((TaskCompletionSource<(string tenant, string username)?> completed, string tenant, string username))parameter;
            loggedInCompleted = completed;
            TenantName = tenant;
            Username = username;
            LogTitle = "Authenticate";
        }

        /// <summary>
        /// The result holds only TenantName and Username; Password is not part of it.
        /// </summary>
        public Command LoginCommand => new Command(async () =>
        {
            await NavigationService.NavigateBackAsync();
            loggedInCompleted.SetResult((TenantName, Username));
        });
        public Command CancelCommand => new Command(async () =>
        {
            await NavigationService.NavigateBackAsync();
            loggedInCompleted.SetResult(null);
        });
    }
}
