/*
 * Turns failures of provider and service calls into reactions the user sees. A session error
 * triggers a new login, after first clearing the active account's tokens when the refresh token is
 * invalid. A no-access error logs the active user off and returns to the accounts overview. Other
 * errors show an alert. The same mapping is applied in three forms: to a Task<T> that reacts,
 * rethrows and then falls back to a value; to a plain Task that absorbs the error; and to an
 * IObservable, through an error callback run on the main thread.
 */
using Magister.Api.Exceptions;
using Magister.Api.Model;
using Magister.Api.Providers.Base;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Service.Base;
using Magister.Core.Interfaces;
using Magister.Core.Resource;
using ReactiveUI;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Magister.Api;
using Magister.Core.Enums;
using Magister.Api.Interface;

namespace Magister.Core.Helper
{
    public static class ServiceCallHelper
    {
        /// <summary>
        /// There are two try levels. The inner catches react to the error and rethrow. The outer
        /// catch turns whatever reaches it into the return value: exceptionHandler(ex), or
        /// default(T) when no handler is given. If a reaction itself fails, for example when Login
        /// throws, that newer exception is the one passed to exceptionHandler.
        /// </summary>
        public static async Task<T> HandleProviderCallExceptions<T>(this Task<T> call, IDialogService dialogService, IUserAccountsProvider userAccountsProvider, IAuthenticateService authenticateService, IUserContextService userContextService, Func<Exception, T> exceptionHandler = null)
        {
            try
            {
                try
                {
                    return await call;
                }
                catch (OngeldigeSessieException ex)
                {
                    // Only the invalid-refresh-token subtype clears the active account's tokens.
                    // Both variants then await a new Login with the current school host and user
                    // info.
                    if (ex is OngeldigeSessieInvalidRefreshTokenException)
                    {
                        RemoveTokensFromActiveAccount(userAccountsProvider);
                    }
                    await authenticateService.Login(userContextService.SchoolHost, userContextService.UserInfo);
                    // throw; keeps the original stack trace and passes the exception on to the
                    // outer catch.
                    throw;
                }
                catch (GeenToegangMagisterException)
                {
                    await LogOffActiveUser(dialogService, userAccountsProvider);
                    throw;
                }
                catch (OnvoldoendePrivilegeException)
                {
                    await dialogService.ShowAlertAsync(ViewModelResourceStrings.DIALOG_TITLE_ACCESS, ViewModelResourceStrings.ERROR_PRIVILEGES);
                    throw;
                }
                catch (NoInternetConnectionException)
                {
                    await dialogService.ShowAlertAsync(ViewModelResourceStrings.DIALOG_TITLE_INTERNET, ViewModelResourceStrings.ERROR_NO_INTERNET);
                    throw;
                }
                catch (ProviderException e)
                {
                    // Unlike the other branches, this one shows the exception's own Message. C#
                    // rejects a catch for a derived type placed after a catch for its base, so any
                    // listed type that derives from ProviderException must stay above this catch.
                    await dialogService.ShowAlertAsync(ViewModelResourceStrings.DIALOG_TITLE_DEAFULT, e.Message);
                    throw;
                }
                catch (ServiceNotConnectedException)
                {
                    await dialogService.ShowAlertAsync(ViewModelResourceStrings.DIALOG_TITLE_INTERNET, ViewModelResourceStrings.ERROR_NO_INTERNET);
                    throw;
                }
                catch (Exception)
                {
                    await dialogService.ShowAlertAsync(ViewModelResourceStrings.DIALOG_TITLE_DEAFULT, ViewModelResourceStrings.ALERT_DIALOG_DEFAULT_MESSAGE);
                    throw;
                }
            }
            catch (Exception ex)
            {
                return exceptionHandler == null ? default(T) : exceptionHandler(ex);
            }
        }

        /// <summary>
        /// Absorbs every handled exception instead of rethrowing it, so the returned task completes
        /// normally and the caller cannot tell success from a handled failure. Exceptions raised by
        /// the reactions themselves still propagate, except in the session branch, where the empty
        /// catch drops any failure of token removal or Login.
        /// </summary>
        public static async Task HandleProviderCallExceptions(this Task call, IDialogService dialogService, IUserAccountsProvider userAccountsProvider, IAuthenticateService authenticateService, IUserContextService userContextService)
        {
            try
            {
                await call;
            }
            catch (OngeldigeSessieException ex)
            {
                try
                {
                    if (ex is OngeldigeSessieInvalidRefreshTokenException)
                    {
                        RemoveTokensFromActiveAccount(userAccountsProvider);
                    }
                    await authenticateService.Login(userContextService.SchoolHost, userContextService.UserInfo);
                }
                catch (Exception)
                {
                }
                
            }
            catch (GeenToegangMagisterException)
            {
                await LogOffActiveUser(dialogService, userAccountsProvider);
            }
            catch (OnvoldoendePrivilegeException)
            {
                await dialogService.ShowAlertAsync(ViewModelResourceStrings.DIALOG_TITLE_ACCESS, ViewModelResourceStrings.ERROR_PRIVILEGES);
            }
            catch (NoInternetConnectionException)
            {
                await dialogService.ShowAlertAsync(ViewModelResourceStrings.DIALOG_TITLE_INTERNET, ViewModelResourceStrings.ERROR_NO_INTERNET);
            }
            catch (ProviderException e)
            {
                await dialogService.ShowAlertAsync(ViewModelResourceStrings.DIALOG_TITLE_DEAFULT, e.Message);
            }
            catch (ServiceNotConnectedException)
            {
                await dialogService.ShowAlertAsync(ViewModelResourceStrings.DIALOG_TITLE_INTERNET, ViewModelResourceStrings.ERROR_NO_INTERNET);
            }
            catch (Exception)
            {
                await dialogService.ShowAlertAsync(ViewModelResourceStrings.DIALOG_TITLE_DEAFULT, ViewModelResourceStrings.ALERT_DIALOG_DEFAULT_MESSAGE);
            }
        }

        /// <summary>
        /// The steps run in order, each awaited before the next: log the account out through the
        /// resolved composition provider, show the access alert, then switch user with AllAccounts
        /// as the main page.
        /// </summary>
        public static async Task LogOffUser(IDialogService dialogService, UserAccount userAccount)
        {
            var accountsCompositionProvider = DependencyContainer.Instance.Resolve<IAccountsCompositionProvider>();

            await accountsCompositionProvider.LogOutAsync(userAccount);

            await dialogService.ShowAlertAsync(ViewModelResourceStrings.DIALOG_TITLE_ACCESS, ViewModelResourceStrings.ALERT_ACCOUNT_GEEN_TOEGANG);

            await DependencyContainer.Instance.Resolve<IApplication>().SwitchUser<INavigationService>(DependencyContainer.Instance.Resolve<INavigationService>(), null, async that => await that.SetMainPageAsync(Pages.AllAccounts, null, true));
        }

        /// <summary>
        /// Passing an error callback keeps Rx from rethrowing an OnError signal, and values are
        /// ignored. The subscription is not returned, so it ends only when the source completes or
        /// errors.
        /// </summary>
        public static void SubscribeLogOnError<T>(this IObservable<T> source)
        {
            source.Subscribe(_ => { }, LogOnError());
        }

        public static IDisposable SubscribeDefaultOnError<T>(this IObservable<T> source, IDialogService dialogService, IUserAccountsProvider userAccountProvider, IAuthenticateService authenticateService, IUserContextService userContextService)
        {
            // The handler is built once and shared by the whole subscription.
            var onError = DefaultOnErrorAsync(dialogService, userAccountProvider, authenticateService, userContextService);
            // ObserveOn moves notifications, including the error, to the main thread where the
            // dialogs are shown. Rx does not await the async error callback, so the code that
            // subscribed is not told when the handling finishes.
            return source.ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ => { }, async ex => await onError(ex));
        }

        /// <summary>
        /// When there is no active account, nothing is cleared.
        /// </summary>
        static void RemoveTokensFromActiveAccount(IUserAccountsProvider userAccountsProvider)
        {
            var activeUserAccount = userAccountsProvider.GetActiveUserAccount();
            if (activeUserAccount != null)
            {
                userAccountsProvider.RemoveTokensFromAccounts(activeUserAccount);
            }
        }

        static async Task LogOffActiveUser(IDialogService dialogService, IUserAccountsProvider userAccountsProvider)
        {
            await LogOffUser(dialogService,userAccountsProvider.GetActiveUserAccount());
        }

        static Action<Exception> LogOnError()
        {
            return ex =>
            {
            };
        }

        /// <summary>
        /// Mirrors the catch chain of HandleProviderCallExceptions using is tests. The first test
        /// that matches wins, so an exception matching several types gets only the earliest
        /// reaction. A failure inside a reaction, such as a failed Login, faults the returned task.
        /// </summary>
        static Func<Exception, Task> DefaultOnErrorAsync(IDialogService dialogService, IUserAccountsProvider userAccountsProvider, IAuthenticateService authenticateService, IUserContextService userContextService)
        {
            return async ex =>
            {
                if (ex is OngeldigeSessieException)
                {
                    if (ex is OngeldigeSessieInvalidRefreshTokenException)
                    {
                        RemoveTokensFromActiveAccount(userAccountsProvider);
                    }
                    await authenticateService.Login(userContextService.SchoolHost, userContextService.UserInfo);
                }
                else if (ex is GeenToegangMagisterException)
                {
                    await LogOffActiveUser(dialogService, userAccountsProvider);
                }
                else if (ex is OnvoldoendePrivilegeException)
                {
                    await dialogService.ShowAlertAsync(ViewModelResourceStrings.DIALOG_TITLE_ACCESS, ViewModelResourceStrings.ERROR_PRIVILEGES);
                }
                else if (ex is NoInternetConnectionException)
                {
                    await dialogService.ShowAlertAsync(ViewModelResourceStrings.DIALOG_TITLE_INTERNET, ViewModelResourceStrings.ERROR_NO_INTERNET);
                }
                else if (ex is ProviderException e)
                {
                    await dialogService.ShowAlertAsync(ViewModelResourceStrings.DIALOG_TITLE_DEAFULT, e.Message);
                }
                else if (ex is ServiceNotConnectedException)
                {
                    await dialogService.ShowAlertAsync(ViewModelResourceStrings.DIALOG_TITLE_INTERNET, ViewModelResourceStrings.ERROR_NO_INTERNET);
                }
                else
                {
                    await dialogService.ShowAlertAsync(ViewModelResourceStrings.DIALOG_TITLE_DEAFULT, ViewModelResourceStrings.ALERT_DIALOG_DEFAULT_MESSAGE);
                }
            };
        }
    }
}
