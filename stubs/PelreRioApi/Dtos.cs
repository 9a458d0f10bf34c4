namespace PelreRioApi
{
    // Request bodies, named after the app's models (001_PelreRio/src/Models). Names are read
    // case-insensitively, so "ContactIdTo", "contactIdTo" and the models' [JsonProperty] names all bind.
    public sealed record SignUpRequest(string Name, string LastName, string Email, string Password, string PhoneNumber,
        string ProfilePicture, string AppleSignInUserId, bool IsFromSocialNetwork, bool IsFromAppleSignIn);

    public sealed record SignInRequest(string Email, string Password);

    public sealed record EmailConfirmationRequest(string Email, string EmailConfirmationToken);

    public sealed record ResetUserPasswordRequest(string Email, string Password, string PasswordResetToken);

    public sealed record PasswordChangeRequest(string OldPassword, string NewPassword);

    public sealed record SendMoneyRequest(string ContactIdTo, decimal Amount, string Concept);

    public sealed record AcceptSendMoneyRequest(string MovementReferenceCode, bool Accept);

    public sealed record ConversionRequest(long UserId, string UserIdNumber, string OriginCurrencyName, string TargetCurrencyName,
        decimal OriginCurrencyAmount, decimal TargetCurrencyAmount, decimal OriginCurrencyQuote, int Bonus, long CardId, string NewCardId);

    public sealed record CashOutRequest(decimal AmountFrom, decimal AmountTo);

    public sealed record NuveiPaymentRequest(string UserId, string UserIdNumber, string Name, string Email, string Currency,
        string Amount, string TransactionID, string Status, string AuthCode, string ResponseTimeStamp);

    public sealed record MacroCard(string NumeroTarjeta, string CodigoTarjeta, string MesVencimiento, string TitularTarjeta);

    public sealed record MacroPayment(MacroCard DatosTarjeta, int CantidadCuotas, int MedioPagoId);

    public sealed record MacroPayer(long UserId, string UserIdNumber, long CardId);

    public sealed record MacroPaymentRequest(MacroPayment Payment, MacroPayer Payer);

    public sealed record ContactRequest(string UserId, string Email, string Name, string LastName, string PhoneNumber, bool HasOnboardingApproved);

    public sealed record SubscribeRequest(string UserId, string RegistrationToken, bool IsAndroid);

    public sealed record PhoneVerificationRequest(string UserId, string PhoneNumber, string VerificationNumber, string Channel);

    public sealed record MetaMapMetadata(string UserId, string Fullname, string ISOCode, string DocumentType);

    public sealed record MetaMapRequest(string FrontId, string RearId, string LifeProof, MetaMapMetadata Metadata);

    public sealed record OnboardingRequest(string Name, string LastName, string NationalIdentifier, string DocumentType, string Country,
        string ISOCode, string City, string Address, string Gender, string PhoneNumber, DateTime BirthDate, string MetamapId);

    public sealed record AssignAdvisorRequest(string UserId, string CommercialAdvisorId, string Code);

    public sealed record CreateVirtualCardRequest(string CardHolderId, string PromotionCode);

    public sealed record LinkCardRequest(string Pan, string CardHolderId, string LastFour, string FourthLineCode, string PromotionCode);

    public sealed record CardStatusRequest(string State, string Reason);

    public sealed record PinRequest(string Pin);

    public sealed record ShippingOrderRequest(string ReferenceId, string DeliveryTime, string UserId, string NotificationMail, string AddressStreet,
        string AddressAdditional, string City, string Name, string Phone, string Instructions);

    public sealed record CancelShippingOrderRequest(string ReasonText);

    public sealed record CouponHolderRequest(string ProductId, int Quantity, string Operator, string PrefixCountry, string CellPhone, string MemberId, string Mail);

    public sealed record AssistaUserRequest(string UserId, string FirstName, string LastName, string Email, string NationalIdentifier);

    /// <summary>Response shapes with the exact JSON names the app's models use.</summary>
    public static class Json
    {
        /// <summary>PelreRioUser inside LoginResponse: EmailConfirmationStatus 0 = Pending, 1 = Verified.</summary>
        public static object Login(User u) => new
        {
            User = new
            {
                Id = u.Id.ToString(),
                u.Name,
                u.LastName,
                u.Email,
                u.PhoneNumber,
                u.ProfilePicture,
                EmailConfirmationStatus = u.EmailVerified ? 1 : 0,
            },
        };

        /// <summary>PelreRioContact (camelCase names).</summary>
        public static object Contact(User u) => new
        {
            userId = u.Id.ToString(),
            email = u.Email,
            name = u.Name,
            lastName = u.LastName,
            phoneNumber = u.PhoneNumber,
            hasOnboardingApproved = u.OnboardingApproved,
        };

        /// <summary>MovementResponse.</summary>
        public static object Movement(Movement m, User from, User to) => new
        {
            UserFromName = from.FullName,
            UserFromEmail = from.Email,
            UserFromMobilePhone = from.PhoneNumber,
            UserToName = to.FullName,
            UserToEmail = to.Email,
            UserToMobilePhone = to.PhoneNumber,
            m.Amount,
            m.AmountAfterCommission,
            m.Concept,
            m.Date,
            m.ReferenceCode,
            m.MovementTypeId,
        };

        /// <summary>UserMovements (cash-ins and cash-outs).</summary>
        public static object Cash(CashEntry c) => new { amount = c.Amount, userFromId = c.UserFromId, date = c.Date };

        /// <summary>UserOnboardingData.</summary>
        public static object Onboarding(User u, Card card) => new
        {
            OnboardingStatus = u.OnboardingStatus,
            CardId = card?.Id.ToString() ?? "0",
            u.NationalIdentifier,
            u.Gender,
            u.Address,
            u.BusinessPartnerId,
            u.BusinessModelId,
            NewCardId = card?.Id.ToString(),
            LinkedPartner = "PelreRio",
            HasVirtualCard = card?.Virtual ?? false,
            u.Country,
        };

        /// <summary>Prices: bonus and fee tiers.</summary>
        public static object Prices(PriceTable table) => new
        {
            bonus = table.Bonus.Select(Tier).ToList(),
            fee = table.Fee.Select(Tier).ToList(),
        };

        private static object Tier(PriceTier t) => new { minimumAmount = t.MinimumAmount, maximumAmount = t.MaximumAmount, percentage = t.Percentage };

        /// <summary>ShippingOrderResponse.</summary>
        public static object Order(ShippingOrder o) => new
        {
            ShippingId = o.Id.ToString(),
            o.Status,
            CancelCode = o.CancelReason == null ? null : "USER",
            o.CancelReason,
            o.ReferenceId,
            o.NotificationMail,
            o.DeliveryTime,
            LastUpdated = o.LastUpdated.ToString("O"),
            CreatedAt = o.CreatedAt.ToString("O"),
            ExpiresAt = o.CreatedAt.AddDays(2).ToString("O"),
            ShareLocationUrl = o.LocationUrl,
            Volume = 0.1,
            Weight = 0.05,
            IsTest = false,
            ProofOfDelivery = false,
            Waypoints = Array.Empty<object>(),
            Price = (object)null,
        };

        /// <summary>Notification (Readed is local to the app and not sent).</summary>
        public static object Notification(Notification n) => new
        {
            n.Id,
            n.Title,
            n.Message,
            n.NotificationTime,
            n.NotificationContent,
            n.OperationNumber,
            n.IsPending,
        };
    }
}
