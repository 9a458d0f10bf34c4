// Stand-in for the Plugin.Fingerprint package, which NuGet does not serve here. Only the members the
// app calls. The device has no sensor by default; a test or host sets one by replacing
// CrossFingerprint.Current, e.g. new FingerprintStandIn { Sensor = AuthenticationType.Fingerprint }.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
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

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }
        public string Reason { get; }
    }

    public class FingerprintAuthenticationResult
    {
        public FingerprintAuthenticationResultStatus Status { get; set; }
        public string ErrorMessage { get; set; }
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
    }

    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);
        Task<AuthenticationType> GetAuthenticationTypeAsync();
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default);
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static IFingerprint Current { get; set; } = new FingerprintStandIn();
    }

    /// <summary>
    /// Sensor None means no sensor: not available, and every scan answers NotAvailable. With a
    /// sensor, every scan answers NextResult (Succeeded unless set). Each request is recorded.
    /// </summary>
    public class FingerprintStandIn : IFingerprint
    {
        public AuthenticationType Sensor { get; set; } = AuthenticationType.None;
        public FingerprintAuthenticationResultStatus NextResult { get; set; } = FingerprintAuthenticationResultStatus.Succeeded;
        public List<AuthenticationRequestConfiguration> Requests { get; } = new List<AuthenticationRequestConfiguration>();

        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false)
        {
            return Task.FromResult(Sensor != AuthenticationType.None);
        }

        public Task<AuthenticationType> GetAuthenticationTypeAsync()
        {
            return Task.FromResult(Sensor);
        }

        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
        {
            Requests.Add(authRequestConfig);
            var status = Sensor == AuthenticationType.None ? FingerprintAuthenticationResultStatus.NotAvailable : NextResult;
            return Task.FromResult(new FingerprintAuthenticationResult { Status = status });
        }
    }
}
