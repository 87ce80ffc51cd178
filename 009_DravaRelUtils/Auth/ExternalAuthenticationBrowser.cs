/*
 * Implements the IdentityModel OidcClient IBrowser by opening the login start page in the device's
 * external browser and then waiting until the app hands back a redirect URL. One static pending
 * login is shared by every instance under one lock. InvokeAsync registers it, and the static
 * OnRedirect, called by the app when a callback URL arrives, completes it if the URL begins with
 * the expected end address. Starting a new login cancels any earlier one still waiting, and Cancel
 * drops the current one. The wait ends on redirect, timeout or caller cancellation, and afterwards
 * the slot is cleared only if it still holds the same login.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.OidcClient.Browser;
using Xamarin.Essentials;

namespace DravaRel.Utils.Auth
{
    public class ExternalAuthenticationBrowser : IBrowser
    {
        /// <summary>
        /// Guards the static pending field; completing or cancelling a login's task is always done
        /// after the lock is released.
        /// </summary>
        private static readonly object PadLock = new object();
        private static PendingLogin pending;

        private readonly Uri redirectUri;

        public ExternalAuthenticationBrowser(Uri redirectUri)
        {
            this.redirectUri = redirectUri ?? throw new ArgumentNullException(nameof(redirectUri));
        }

        public static bool IsWaitingForRedirect
        {
            get
            {
                lock (PadLock)
                {
                    return pending != null;
                }
            }
        }

        /// <summary>
        /// Returns true only when a login is waiting and the URL matches its end address. The slot
        /// is cleared under the lock before completion, so two redirects for the same login cannot
        /// both complete it. Empty, whitespace or non-matching URLs return false and leave any
        /// waiting login in place.
        /// </summary>
        public static bool OnRedirect(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return false;
            }

            PendingLogin login;
            lock (PadLock)
            {
                login = pending;
                if (login == null || !login.Matches(url))
                {
                    return false;
                }
                pending = null;
            }

            login.Completion.TrySetResult(url);
            return true;
        }

        /// <summary>
        /// A null Uri returns false; otherwise its OriginalString is matched as given.
        /// </summary>
        public static bool OnRedirect(Uri uri) => uri != null && OnRedirect(uri.OriginalString);

        /// <summary>
        /// With no login waiting this does nothing. Otherwise the waiting InvokeAsync throws
        /// TaskCanceledException rather than returning a timeout result, because its timeout source
        /// was never cancelled.
        /// </summary>
        public static void Cancel()
        {
            PendingLogin login;
            lock (PadLock)
            {
                login = pending;
                pending = null;
            }
            login?.Completion.TrySetCanceled();
        }

        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            // When the options carry no end URL, a callback must start with the redirect URI given
            // to the constructor.
            var endUrl = string.IsNullOrWhiteSpace(options.EndUrl) ? redirectUri.AbsoluteUri : options.EndUrl;
            var login = new PendingLogin(endUrl);

            PendingLogin previous;
            lock (PadLock)
            {
                previous = pending;
                pending = login;
            }
            // The replaced login's InvokeAsync ends in cancellation instead of waiting forever,
            // and its finally block leaves the new login in the slot.
            previous?.Completion.TrySetCanceled();

            try
            {
                await Browser.OpenAsync(options.StartUrl, BrowserLaunchMode.External).ConfigureAwait(false);

                // A zero or negative timeout means waiting without limit. For example, a
                // five-minute Timeout cancels the linked source after five minutes.
                var timeout = options.Timeout > TimeSpan.Zero ? options.Timeout : Timeout.InfiniteTimeSpan;
                using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                {
                    if (timeout != Timeout.InfiniteTimeSpan)
                    {
                        timeoutSource.CancelAfter(timeout);
                    }

                    // Both the timeout and the caller's token cancel the completion source.
                    // Disposing the registration after the wait keeps a later cancellation from
                    // touching it.
                    using (timeoutSource.Token.Register(() => login.Completion.TrySetCanceled()))
                    {
                        try
                        {
                            var response = await login.Completion.Task.ConfigureAwait(false);
                            return new BrowserResult
                            {
                                ResultType = BrowserResultType.Success,
                                Response = response
                            };
                        }
                        catch (TaskCanceledException) when (timeoutSource.IsCancellationRequested && !cancellationToken.IsCancellationRequested)
                        {
                            // Reached only when the linked source was cancelled but the caller's
                            // token was not, which means the timeout fired. Caller cancellation
                            // and Cancel still throw TaskCanceledException.
                            return new BrowserResult
                            {
                                ResultType = BrowserResultType.Timeout,
                                Error = "Het inloggen duurde te lang"
                            };
                        }
                    }
                }
            }
            finally
            {
                // The identity check keeps a newer login, registered by a later InvokeAsync, from
                // being cleared when this one finishes.
                lock (PadLock)
                {
                    if (pending == login)
                    {
                        pending = null;
                    }
                }
            }
        }

        private sealed class PendingLogin
        {
            private readonly string endUrl;

            public PendingLogin(string endUrl)
            {
                this.endUrl = endUrl;
            }

            /// <summary>
            /// Continuations run asynchronously, so OnRedirect and the cancel callbacks return
            /// without running the awaiting login code inline.
            /// </summary>
            public TaskCompletionSource<string> Completion { get; } =
                new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

            public bool Matches(string url) => url.StartsWith(endUrl, StringComparison.OrdinalIgnoreCase)
                                               || url.StartsWith(endUrl.TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
        }
    }
}
