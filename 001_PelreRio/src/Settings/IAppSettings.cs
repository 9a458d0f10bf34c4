/*
 * Declares the settings the app reads and writes as properties: user profile values, onboarding
 * and identity-document verification state, login and notification flags, refresh timestamps and
 * partner identifiers, plus three clearing methods. OnBordingStatus lists onboarding stages with
 * explicit numeric values.
 */
using System;
using Xamarin.Essentials;

namespace PelreRio.Settings
{
    public interface IAppSettings
    {
        string UserName { get; set; }

        string UserId { get; set; }

        string UserEmail { get; set; }

        string ProfilePicture { get; set; }

        string UserPhoneNumber { get; set; }

        string UserAddress { get; set; }

        /// <summary>
        /// Contacts are held in single strings, so any list has to be stored in serialized form.
        /// </summary>
        string RecentContacts { get; set; }

        string LocalContacts { get; set; }

        /// <summary>
        /// The current operation, transaction object and onboarding object are all typed as
        /// strings, not as model objects.
        /// </summary>
        string CurrentOperation { get; set; }

        /// <summary>
        /// Each of these three paths has a matching checked flag, rejected flag and
        /// rejected-message string further down, one group per image.
        /// </summary>
        string PathDniFront { get; set; }

        string PathDniRear { get; set; }

        string PathLifeProof { get; set; }

        string CurrentTransactionObject { get; set; }

        string OnBoardingStatus { get; set; }

        string UserIdNumber { get; set; }

        string Gender { get; set; }

        string CardId { get; set; }

        string NewCardId { get; set; }

        string AppleMail { get; set; }

        string NuveiLink { get; set; }

        bool IsFirstUse { get; set; }

        bool IsLifeProofChecked { get; set; }

        bool IsLifeProofRejected { get; set; }

        string LifeProofRejectedMessage { get; set; }

        bool IsDniFrontChecked { get; set; }

        bool IsDniFrontRejected { get; set; }

        string DniFrontRejectedMessage { get; set; }

        bool IsDniRearChecked { get; set; }

        bool IsDniRearRejected { get; set; }

        string DniRearRejectedMessage { get; set; }

        bool IsUsrDataChecked { get; set; }

        bool IsLoggedIn { get; set; }

        bool IsFromSocialNetwork { get; set; }

        bool IsPinSet { get; set; }

        bool IsFromOverlay { get; set; }

        bool FingerprintSaved { get; set; }

        bool SubscribedToNotifications { get; set; }

        bool IsLoggedInWithApple { get; set; }

        bool IsGeneralNotificationsActive { get; set; }

        bool IsNewsAndPromotionsNotificationsActive { get; set; }

        int OnBoardingCompletedCounter { get; set; }

        /// <summary>
        /// Both timestamps are DateTime values, so a caller can compare them with the current time.
        /// </summary>
        DateTime LastNewsUpdate { get; set; }

        DateTime LastDollarQuoteUpdate { get; set; }

        string OnboardingObject { get; set; }

        /// <summary>
        /// Partner and model identifiers are long, while the user and card identifiers above are
        /// strings.
        /// </summary>
        long BusinessPartnerId { get; set; }

        long BusinessModelId { get; set; }

        string LinkedPartner { get; set; }

        /// <summary>
        /// Uses the same Xamarin.Essentials PermissionStatus type that ILoggerFactory.Create
        /// receives.
        /// </summary>
        PermissionStatus TrackingTransparencyStatus { get; set; }
           
        bool HasVirtualCard { get; set; }

        /// <summary>
        /// Clear and ClearSettings take no argument and ClearValue takes one string, so which
        /// stored values each removes is left to the implementation.
        /// </summary>
        void Clear();

        void ClearValue(string value);

        void ClearSettings();

        string CurrentVersion { get; set; }

        string DynamicLinksPromCode { get; set; }

        string Country { get; set; }

        int CashInCount { get; set; }

        bool PurchaseDisclamerAcepted { get; set; }
    }

    /// <summary>
    /// Values start at 1, so default(OnBordingStatus), which is 0, matches no named member; because
    /// every number is explicit, reordering the members would not change their values.
    /// </summary>
    public enum OnBordingStatus
    {
        Incomplete = 1,
        Verifying = 2,
        Passed = 3,
        Rejected = 4,
        MetamapVerifying = 5,
        RedoProcess = 6,
        MetamapApproved = 7
    }
}
