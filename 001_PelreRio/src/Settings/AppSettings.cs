/*
 * Keeps the app's user profile, onboarding progress, login flags and cached timestamps as
 * key-value pairs in Xamarin.Essentials Preferences, so the values survive app restarts. Each
 * property reads its own key on every get and writes it on every set. No field holds a copy, so
 * separate instances see the same stored data. A getter returns its hard-coded fallback whenever
 * the key is absent, and a removed key also reads that way. Clear wipes the whole store, while
 * ClearSettings resets a chosen subset and leaves the other keys in place.
 */
using System;
using Xamarin.Essentials;

namespace PelreRio.Settings
{
    /// <summary>
    /// Each property stores its value under a key spelled the same as the property name. Renaming a
    /// property without keeping that string would leave the old stored value unreachable.
    /// </summary>
    public class AppSettings : IAppSettings
    {
        public string UserName
        {
            // String getters with a string.Empty fallback cannot tell a key that was never set
            // from one set to an empty string; both read as empty.
            get => Preferences.Get("UserName", string.Empty);
            set => Preferences.Set("UserName", value);
        }

        public string UserId
        {
            get => Preferences.Get("UserId", string.Empty);
            set => Preferences.Set("UserId", value);
        }

        public string UserEmail
        {
            get => Preferences.Get("UserEmail", string.Empty);
            set => Preferences.Set("UserEmail", value);
        }

        public string ProfilePicture {
            get => Preferences.Get("ProfilePicture", string.Empty);
            set => Preferences.Set("ProfilePicture", value);
        }

        public string UserPhoneNumber {
            get => Preferences.Get("UserPhoneNumber", string.Empty);
            set => Preferences.Set("UserPhoneNumber", value);
        }

        public string UserAddress {
            get => Preferences.Get("UserAddress", string.Empty);
            set => Preferences.Set("UserAddress", value);
        }

        public string RecentContacts
        {
            get => Preferences.Get("RecentContacts", string.Empty);
            set => Preferences.Set("RecentContacts", value);
        }
        public string LocalContacts
        {
            get => Preferences.Get("LocalContacts", string.Empty);
            set => Preferences.Set("LocalContacts", value);
        }
        public string CurrentOperation
        {
            // A missing key yields "///home" rather than an empty string. After ClearSettings
            // removes this key, the next read returns "///home" again.
            get => Preferences.Get("CurrentOperation", "///home");
            set => Preferences.Set("CurrentOperation", value);
        }

        public string PathDniFront
        {
            get => Preferences.Get("PathDniFront", string.Empty);
            set => Preferences.Set("PathDniFront", value);
        }
        public string PathDniRear
        {
            get => Preferences.Get("PathDniRear", string.Empty);
            set => Preferences.Set("PathDniRear", value);
        }
        public string PathLifeProof
        {
            get => Preferences.Get("PathLifeProof", string.Empty);
            set => Preferences.Set("PathLifeProof", value);
        }
        public string CurrentTransactionObject
        {
            get => Preferences.Get("CurrentTransactionObject", string.Empty);
            set => Preferences.Set("CurrentTransactionObject", value);
        }
        public string OnBoardingStatus
        {
            get => Preferences.Get("OnBoardingStatus", string.Empty);
            set => Preferences.Set("OnBoardingStatus", value);
        }

        public string UserIdNumber
        {
            get => Preferences.Get("UserIdNumber", string.Empty);
            set => Preferences.Set("UserIdNumber", value);
        }

        public string Gender
        {
            get => Preferences.Get("Gender", string.Empty);
            set => Preferences.Set("Gender", value);
        }

        public string CardId {
            get => Preferences.Get("CardId", string.Empty);
            set => Preferences.Set("CardId", value);
        }
        public string AppleMail
        {
            get => Preferences.Get("AppleMail", string.Empty);
            set => Preferences.Set("AppleMail", value);
        }


        public string NuveiLink
        {
            get => Preferences.Get("NuveiLink", string.Empty);
            set => Preferences.Set("NuveiLink", value);
        }

        public bool IsFirstUse {
            // Defaults to true, so a fresh install reads as first use. ClearSettings does not
            // touch this key, so a reset keeps whatever value was last written.
            get => Preferences.Get("IsFirstUse", true);
            set => Preferences.Set("IsFirstUse", value);
        }

        public bool IsLifeProofChecked
        {
            get => Preferences.Get("IsLifeProofChecked", false);
            set => Preferences.Set("IsLifeProofChecked", value);
        }


        public bool IsDniFrontChecked
        {
            get => Preferences.Get("IsDniFrontChecked", false);
            set => Preferences.Set("IsDniFrontChecked", value);
        }

        public bool IsDniRearChecked
        {
            get => Preferences.Get("IsDniRearChecked", false);
            set => Preferences.Set("IsDniRearChecked", value);
        }

        public bool IsUsrDataChecked
        {
            get => Preferences.Get("IsUsrDataChecked", false);
            set => Preferences.Set("IsUsrDataChecked", value);
        }

        public bool IsLoggedIn
        {
            get => Preferences.Get("IsLoggedIn", false);
            set => Preferences.Set("IsLoggedIn", value);
        }

        public bool IsFromSocialNetwork 
        {
            get => Preferences.Get("IsFromSocialNetwork", false);
            set => Preferences.Set("IsFromSocialNetwork", value);
        }

        public bool IsPinSet
        {
            get => Preferences.Get("IsPinSet", false);
            set => Preferences.Set("IsPinSet", value);
        }

        public bool IsFromOverlay
        {
            get => Preferences.Get("IsFromOverlay", false);
            set => Preferences.Set("IsFromOverlay", value);
        }

        public bool FingerprintSaved
        {
            get => Preferences.Get("FingerprintSaved", false);
            set => Preferences.Set("FingerprintSaved", value);
        }

        public bool SubscribedToNotifications
        {
            get => Preferences.Get("SubscribedToNotifications", false);
            set => Preferences.Set("SubscribedToNotifications", value);
        }

        public bool IsLoggedInWithApple
        {
            get => Preferences.Get("IsLoggedInWithApple", false);
            set => Preferences.Set("IsLoggedInWithApple", value);
        }
        public bool IsGeneralNotificationsActive
        {
            // Both notification toggles default to true. ClearSettings never writes or removes
            // them, so a stored choice outlives a reset, and an unset toggle stays on.
            get => Preferences.Get("IsGeneralNotificationsActive", true);
            set => Preferences.Set("IsGeneralNotificationsActive", value);
        }
        public bool IsNewsAndPromotionsNotificationsActive
        {
            get => Preferences.Get("IsNewsAndPromotionsNotificationsActive", true);
            set => Preferences.Set("IsNewsAndPromotionsNotificationsActive", value);
        }
        public int OnBoardingCompletedCounter
        {
            get => Preferences.Get("OnBoardingCompletedCounter", 0);
            // Defaults to 0 and ClearSettings leaves it alone. Only Clear or a direct ClearValue
            // call with this key brings it back to 0.
            set => Preferences.Set("OnBoardingCompletedCounter", value);
        }

        public DateTime LastNewsUpdate
        {
            // A missing value falls back to midnight at the start of yesterday in local time. For
            // example, a read at any hour on a given day returns midnight of the previous day, so
            // an unset or removed timestamp always compares earlier than DateTime.Today.
            get => Preferences.Get("LastNewsUpdate", DateTime.Today.AddDays(-1));
            set => Preferences.Set("LastNewsUpdate", value);
        }

        public DateTime LastDollarQuoteUpdate
        {
            get => Preferences.Get("LastDollarQuoteUpdate", DateTime.Today.AddDays(-1));
            set => Preferences.Set("LastDollarQuoteUpdate", value);
        }

        public PermissionStatus TrackingTransparencyStatus {
            // Only a bool is stored, so any status other than Granted is saved as false and reads
            // back as Denied. A missing key also reads as Denied, because its fallback is false.
            get => Preferences.Get("TrackingTransparencyStatus", false) ? 
                PermissionStatus.Granted : PermissionStatus.Denied;
            set => Preferences.Set("TrackingTransparencyStatus", value == PermissionStatus.Granted);
        }

        public string OnboardingObject
        {
            get => Preferences.Get("OnboardingObject", string.Empty);
            set => Preferences.Set("OnboardingObject", value);
        }

        public bool IsLifeProofRejected
        {
            get => Preferences.Get("IsLifeProofRejected", false);
            set => Preferences.Set("IsLifeProofRejected", value);
        }

        public bool IsDniFrontRejected
        {
            get => Preferences.Get("IsDniFrontRejected", false);
            set => Preferences.Set("IsDniFrontRejected", value);
        }

        public bool IsDniRearRejected
        {
            get => Preferences.Get("IsDniRearRejected", false);
            set => Preferences.Set("IsDniRearRejected", value);
        }
        public string DniFrontRejectedMessage
        {
            get => Preferences.Get("DniFrontRejectedMessage", string.Empty);
            set => Preferences.Set("DniFrontRejectedMessage", value);
        }

        public string DniRearRejectedMessage
        {
            get => Preferences.Get("DniRearRejectedMessage", string.Empty);
            set => Preferences.Set("DniRearRejectedMessage", value);
        }

        public string LifeProofRejectedMessage
        {
            get => Preferences.Get("LifeProofRejectedMessage", string.Empty);
            set => Preferences.Set("LifeProofRejectedMessage", value);
        }

        public long BusinessPartnerId
        {
            // The 0L literal makes the call use the long overload of Preferences.Get, which
            // matches the long that the setter stores.
            get => Preferences.Get("BusinessPartnerId", 0L);
            set => Preferences.Set("BusinessPartnerId", value);
        }
        public long BusinessModelId
        {
            get => Preferences.Get("BusinessModelId", 0L);
            set => Preferences.Set("BusinessModelId", value);
        }
        public string NewCardId
        {
            get => Preferences.Get("NewCardId", string.Empty);
            set => Preferences.Set("NewCardId", value);
        }
        public string LinkedPartner
        {
            get => Preferences.Get("LinkedPartner", string.Empty);
            set => Preferences.Set("LinkedPartner", value);
        }
        public bool HasVirtualCard
        {
            get => Preferences.Get("HasVirtualCard", false);
            set => Preferences.Set("HasVirtualCard", value);
        }

        /// <summary>
        /// Removes every key in the default preferences store, including those ClearSettings keeps,
        /// such as IsFirstUse, CurrentVersion and the notification toggles. Afterwards every
        /// property reads its getter fallback.
        /// </summary>
        public void Clear() => Preferences.Clear();

        /// <summary>
        /// The argument is a storage key, not a value. It names the entry to delete, and the
        /// property backed by that key then reads its fallback.
        /// </summary>
        public void ClearValue(string value) => Preferences.Remove(value);

        public string CurrentVersion 
        {
            // Falls back to "1.0.0" when the key is absent. ClearSettings keeps this key.
            get => Preferences.Get("CurrentVersion", "1.0.0");
            set => Preferences.Set("CurrentVersion", value);
        }

        public string DynamicLinksPromCode
        {
            get => Preferences.Get("DynamicLinksPromCode", string.Empty);
            set => Preferences.Set("DynamicLinksPromCode", value);
        }

        public string Country
        {
            get => Preferences.Get("Country", string.Empty);
            set => Preferences.Set("Country", value);
        }

        public int CashInCount
        {
            // ClearSettings writes 0 here, which matches the fallback, so after a reset the value
            // reads the same as on a fresh install.
            get => Preferences.Get("CashInCount", 0);
            set => Preferences.Set("CashInCount", value);
        }

        public bool PurchaseDisclamerAcepted {
            get => Preferences.Get("PurchaseDisclamerAcepted", false); 
            set => Preferences.Set("PurchaseDisclamerAcepted", value);
        }

        /// <summary>
        /// Resets user-specific state in two ways. Keys removed with ClearValue return their getter
        /// fallback on the next read, while keys assigned here are written with explicit values. It
        /// never touches IsFirstUse, CurrentVersion, Gender, AppleMail, NuveiLink, IsFromOverlay,
        /// TrackingTransparencyStatus, OnBoardingCompletedCounter, PurchaseDisclamerAcepted or
        /// either notification toggle, so those keep their stored values.
        /// </summary>
        public void ClearSettings()
        {
            ClearValue("UserName");
            ClearValue("UserId");
            ClearValue("UserIdNumber");
            ClearValue("UserEmail");
            ClearValue("RecentContacts");
            ClearValue("LocalContacts");
            // Once this key is removed, CurrentOperation reads "///home" again, not an empty
            // string.
            ClearValue("CurrentOperation");
            ClearValue("CurrentTransactionObject");
            ClearValue("PathDniFront");
            ClearValue("PathDniRear");
            ClearValue("PathLifeProof");
            // Removing both timestamps makes their getters fall back to the start of yesterday, so
            // the next read treats them as older than today.
            ClearValue("LastNewsUpdate");
            ClearValue("LastDollarQuoteUpdate");
            ClearValue("UserPhoneNumber");
            ClearValue("ProfilePicture");
            ClearValue("UserAddress");
            ClearValue("OnboardingObject");
            ClearValue("DniFrontRejectedMessage");
            ClearValue("DniRearRejectedMessage");
            ClearValue("LifeProofRejectedMessage");
            ClearValue("NewCardId");
           
            // These two are written rather than removed. OnBoardingStatus then reads "Incomplete"
            // instead of its empty fallback, and CardId reads "0" instead of empty.
            OnBoardingStatus = "Incomplete";
            CardId = "0";

            // The false values written here equal the getter fallbacks, so readers see the same
            // result as after removal, but the keys stay in the store.
            IsLifeProofChecked = false;
            IsDniFrontChecked = false;
            IsDniRearChecked = false;
            IsLifeProofRejected = false;
            IsDniFrontRejected = false;
            IsDniRearRejected = false;
            IsUsrDataChecked = false;
            IsLoggedIn = false;
            IsFromSocialNetwork = false;
            IsPinSet = false;
            FingerprintSaved = false;
            SubscribedToNotifications = false;
            IsLoggedInWithApple = false;
            BusinessPartnerId = 0;
            // BusinessModelId is stored as 1 rather than removed. After a reset it reads 1, while
            // an install that never set it reads the 0L fallback.
            BusinessModelId = 1;
            // LinkedPartner and DynamicLinksPromCode are removed in among the assignments; their
            // getters then return empty strings.
            ClearValue("LinkedPartner");
            HasVirtualCard = false;
            ClearValue("DynamicLinksPromCode");
            // Storing an empty string reads the same as removing the key, because this getter's
            // fallback is also empty.
            Country = string.Empty;
            CashInCount = 0;
        }
    }
}
