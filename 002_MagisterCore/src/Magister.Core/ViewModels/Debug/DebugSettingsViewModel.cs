/*
 * Backs a debug settings page with commands. The commands resolve their services from
 * DependencyContainer when they run, rather than through a constructor. One command sets the
 * parent-evening hint flags in the cached invitations back to true. Another closes the page and
 * opens the consent intro for the first cached consent that still needs filling in, or shows a
 * toast when there is none. GetValueFromDescription maps a string to an enum member by its
 * Description attribute, or by its field name when it has no such attribute.
 */
using Magister.Api;
using Magister.Api.Enum;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Model.Ouderavonden;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Enums;
using Magister.Core.Interfaces;
using Magister.Core.ViewModels.Base;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace Magister.Core.ViewModels
{
    public class DebugSettingsViewModel : BaseViewModel
    {
        Command clearTokensCommand;
        Command clearAccessTokenCommand;
        Command useOldAccessTokenCommand;
        Command resetOuderavondHintMessagesCommand;
        Command showToestemmingenWizardCommand;

        public Command ClearTokensCommand
        {
            get
            {
                return clearTokensCommand ?? (clearTokensCommand = new Command(() =>
                {
                }));
            }
        }

        public Command ClearAccessTokenCommand
        {
            get
            {
                return clearAccessTokenCommand ?? (clearAccessTokenCommand = new Command(() =>
                {
                }));
            }
        }

        public Command UseOldAccessTokenCommand
        {
            get
            {
                return useOldAccessTokenCommand ?? (useOldAccessTokenCommand = new Command(() =>
                {
                }));
            }
        }

        public Command ResetOuderavondHintMessagesCommand
        {
            get
            {
                return resetOuderavondHintMessagesCommand ?? (resetOuderavondHintMessagesCommand = new Command((obj) =>
                {
                    // Works on the cached Uitnodigingen of the current account and sets its three
                    // Show…Hint flags to true.
                    var accountId = DependencyContainer.Instance.Resolve<IUserContextService>().AccountId;
                    var cache = DependencyContainer.Instance.Resolve<ICache>();

                    var cachedUitnodigingen = cache.Load<Uitnodigingen>(accountId);
                    cachedUitnodigingen.ShowDubbeleDuurHint = true;
                    cachedUitnodigingen.ShowMultiOuderavondenHint = true;
                    cachedUitnodigingen.ShowMustInschrijvenHint = true;
                    cache.Save<Uitnodigingen>(accountId);
                }));
            }
        }


        public Command ShowToestemmingenWizardCommand
        {
            get
            {
                return showToestemmingenWizardCommand ?? (showToestemmingenWizardCommand = new Command(async (obj) =>
                {
                    // Looks only at cached consents for the active account; nothing is fetched.
                    var accountProvider = DependencyContainer.Instance.Resolve<IUserAccountsProvider>();
                    var toestemmingenProvider = DependencyContainer.Instance.Resolve<IToestemmingenProvider>();
                    var account = accountProvider.GetActiveUserAccount();
                    var cachedResult = toestemmingenProvider.GetCachedToestemmingen(account);

                    // The first consent that is enabled, must be filled in and may be saved.
                    var firstToestemming = cachedResult.Items.FirstOrDefault(t => t.Enabled && t.MoetInvullen && t.MagOpslaan);
                    if (firstToestemming != null)
                    {
                        // The debug page is closed first, and then the intro is opened modally
                        // with the consent's Controle.Reden.
                        await NavigationService.NavigateBackAsync();
                        await NavigationService.NavigateToPageModalAsync(Pages.ToestemmingenIntro, firstToestemming.Controle.Reden);
                    }
                    else
                    {
                        var dialogService = DependencyContainer.Instance.Resolve<IDialogService>();
                        dialogService.ShowToast("Geen toestemmingen...", null);
                    }
                }));
            }
        }

        public T GetValueFromDescription<T>(string description)
        {
            var type = typeof(T);
            // Only enum types are accepted; any other T throws InvalidOperationException.
            if (!type.IsEnum) throw new InvalidOperationException();

            foreach (var field in type.GetFields())
            {
                // A member with a Description attribute matches only on that text and not on its
                // name. For example, [Description("Rood")] matches "Rood" but not the field's own
                // name. The comparison is case-sensitive.
                if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                {
                    if (attribute.Description == description)
                        return (T)field.GetValue(null);
                }
                else
                {
                    if (field.Name == description)
                        return (T)field.GetValue(null);
                }
            }

            // Thrown when no member matches by description or by name.
            throw new ArgumentException("Not found.", nameof(description));
        }
    }
}
