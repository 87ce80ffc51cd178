// Stand-in for Plugin.Fingerprint (not served): the phone has a fingerprint sensor with an enrolled finger. An
// authentication shows the system's fingerprint prompt as a pending dialog (the Acr.UserDialogs stand-in's, kind
// Fingerprint) that the host or a test answers: the finger on the sensor (recognised), another finger (not
// recognised) or the prompt's cancel button.
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public enum FingerprintAvailability
    {
        Available,
        NoImplementation,
        NoApi,
        NoPermission,
        NoSensor,
        NoFingerprint,
        Unknown,
        Denied
    }

    public enum AuthenticationType
    {
        None,
        Fingerprint,
        Face
    }

    public enum FingerprintAuthenticationResultStatus
    {
        Unknown,
        Succeeded,
        FallbackRequested,
        Failed,
        Canceled,
        TooManyAttempts,
        UnknownError,
        NotAvailable,
        Denied
    }

    public class FingerprintAuthenticationResult
    {
        public FingerprintAuthenticationResultStatus Status { get; set; }
        public string ErrorMessage { get; set; }
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
    }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }
        public string Reason { get; }
        public bool AllowAlternativeAuthentication { get; set; }
        public string FallbackTitle { get; set; }
        public string CancelTitle { get; set; }
    }

    public interface IFingerprint
    {
        Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false);
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);
        Task<AuthenticationType> GetAuthenticationTypeAsync();
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default);
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public const string FingerOnSensor = "Vinger op de sensor";
        public const string OtherFinger = "Andere vinger";

        public static IFingerprint Current { get; } = new SensorFingerprint();

        private sealed class SensorFingerprint : IFingerprint
        {
            /// <summary>
            /// Always Available in this stub, whatever allowAlternativeAuthentication is.
            /// </summary>
            public Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false) =>
                Task.FromResult(FingerprintAvailability.Available);

            public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false) => Task.FromResult(true);

            public Task<AuthenticationType> GetAuthenticationTypeAsync() => Task.FromResult(AuthenticationType.Fingerprint);

            /// <summary>
            /// AllowAlternativeAuthentication and FallbackTitle are ignored, so no fallback button
            /// is offered and FallbackRequested never comes back.
            /// </summary>
            public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
            {
                var done = new TaskCompletionSource<FingerprintAuthenticationResult>(TaskCreationOptions.RunContinuationsAsynchronously);
                var cancel = authRequestConfig.CancelTitle ?? "Annuleren";
                bool Finish(FingerprintAuthenticationResultStatus status, string error = null)
                {
                    done.TrySetResult(new FingerprintAuthenticationResult { Status = status, ErrorMessage = error });
                    return true;
                }
                UserDialogs.Show(new PendingDialog(DialogKind.Fingerprint, authRequestConfig.Title, authRequestConfig.Reason,
                    new[] { FingerOnSensor, OtherFinger, cancel }, null,
                    answer => UserDialogs.Matches(answer, FingerOnSensor) ? Finish(FingerprintAuthenticationResultStatus.Succeeded)
                        : UserDialogs.Matches(answer, OtherFinger) ? Finish(FingerprintAuthenticationResultStatus.Failed, "Vingerafdruk niet herkend.")
                        : UserDialogs.Matches(answer, cancel) && Finish(FingerprintAuthenticationResultStatus.Canceled),
                    () => Finish(FingerprintAuthenticationResultStatus.Canceled)), cancellationToken);
                return done.Task;
            }
        }
    }
}
