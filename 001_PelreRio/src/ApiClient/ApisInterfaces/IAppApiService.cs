/*
 * Declares Refit interfaces whose methods each map to one HTTP verb and relative route, so Refit
 * generates the client code and resolves every route against the HttpClient base address. Most
 * calls return a NewApiResponse<T> envelope around the payload. Arguments marked Body with
 * BodySerializationMethod.Serialized are serialized into the request body. Other arguments fill
 * the matching {placeholder} in the route. Calls that fail with a non-success status raise Refit's
 * ApiException, which IApiExceptionManager turns into the app's own exceptions.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PelreRio.Models;
using Refit;
using Card = PelreRio.Models.Card;

namespace PelreRio.ApiClient.ApisInterfaces
{
    /// <summary>
    /// Account calls: sign-up, email confirmation, login and password recovery or change, with the
    /// session result returned as a LoginResponse.
    /// </summary>
    public interface IAuthenticationApi
    {
        /// <summary>
        /// The flag is written into the query string and is false when the caller leaves it out.
        /// </summary>
        [Post("/authentication/v1/signup?isFromAppleSignIn={isFromAppleSignIn}")]
        Task<NewApiResponse<LoginResponse>> SignUpAsync([Body(BodySerializationMethod.Serialized)] SignUp signUp, bool isFromAppleSignIn = false);

        [Post("/authentication/v1/confirm-email")]
        Task<NewApiResponse<LoginResponse>> ConfirmEmailAsync([Body(BodySerializationMethod.Serialized)] EmailConfirmation emailConfirmation);

        [Post("/authentication/v1/resend-email-confirmation?email={email}")]
        Task<NewApiResponse<bool>> ResendEmailConfirmation(string email);

        [Post("/authentication/v1/login")]
        Task<NewApiResponse<LoginResponse>> LoginAsync([Body(BodySerializationMethod.Serialized)] SignIn signIn);

        /// <summary>
        /// The email travels in the query string of a GET, not in a body.
        /// </summary>
        [Get("/authentication/v1/password?email={email}")]
        Task<NewApiResponse<RequestNewPasswordResponse>> RequestPasswordResetAsync(string email);

        [Post("/authentication/v1/password")]
        Task<NewApiResponse<LoginResponse>> PasswordResetAsync([Body(BodySerializationMethod.Serialized)] ResetUserPassword resetUserPassword);

        [Post("/authentication/v1/password-change")]
        Task<NewApiResponse<bool>> ChangePasswordAsync(string userId, [Body(BodySerializationMethod.Serialized)] PasswordChange passwordChange);
    }

    public interface IBalanceApi
    {
        [Get("/balance/v1/balance?userId={userId}")]
        Task<NewApiResponse<List<UserBalance>>> GetBalanceAsync(string userId);

        /// <summary>
        /// All three values go in the query string. With a plain Task result, no payload is read
        /// and only a failing status is reported, as an ApiException.
        /// </summary>
        [Post("/balance/v1/balance?userId={userId}&amount={amount}&currencyId={currencyId}")]
        Task CashInAsync(string userId, decimal amount, int currencyId);

        /// <summary>
        /// The user goes in the query string and the cash-out details in the body; like cash-in,
        /// nothing is returned.
        /// </summary>
        [Post("/balance/v1/cashout?userId={userId}")]
        Task CashOutAsync(string userId, [Body(BodySerializationMethod.Serialized)] CashOutRequest cashOutRequest);

        [Get("/balance/v1/get-cash-in?userId={userId}")]
        Task<NewApiResponse<List<UserMovements>>> GetUserCashInsAsync(string userId);

        [Get("/balance/v1/get-cash-out?userId={userId}")]
        Task<NewApiResponse<List<UserMovements>>> GetUserCashOutsAsync(string userId);
    }

    public interface ICardApi
    {
        [Post("/card/v1/card-details")]
        Task<NewApiResponse<DebitCard>> GetCardDetailsAsync(Card.CardHolderDto cardHolderDto);

        [Post("/card/v1/movements-details")]
        Task<NewApiResponse<CardMovementsDetail>> CheckCardMovementsAsync([Body(BodySerializationMethod.Serialized)] PrismaData prismaData);

        [Post("/card/v1/authorizations-details")]
        Task<NewApiResponse<AuthorizationDetails>> CheckCardAuthorizationsAsync([Body(BodySerializationMethod.Serialized)] PrismaData prismaData);

        [Post("/card/v1/balance-details")]
        Task<NewApiResponse<BalanceDetails>> CheckBalanceDetailsAsync([Body(BodySerializationMethod.Serialized)] ClientCardRequest clientCard);

        [Post("/card/v1/link-card")]
        Task<NewApiResponse<bool>> LinkCardAsync([Body(BodySerializationMethod.Serialized)] Card.CardLinkRequest cardLinkRequest);

        /// <summary>
        /// userId has no placeholder in this GET route, so Refit sends it as a query parameter.
        /// </summary>
        [Get("/card/v1/card-data")]
        Task<NewApiResponse<Card.CardLinkResponseDto>> GetCardDataAsync(string userId);


        #region Metodos para pedidos ya
        /// <summary>
        /// Shipping-order calls: create, confirm, confirm delivery, status and cancel.
        /// </summary>
        [Post("/card/v1/pedidos-ya/create-order-new")]
        Task<NewApiResponse<ShippingOrderResponse>> CreateShippingOrderAsync([Body(BodySerializationMethod.Serialized)] ShippingOrderRequest order);

        /// <summary>
        /// A plain string marked as a serialized body is sent as a serialized string value, not as
        /// an object.
        /// </summary>
        [Post("/card/v1/pedidos-ya/confirm-order")]
        Task<NewApiResponse<ShippingOrderResponse>> ConfirmShippingOrderAsync([Body(BodySerializationMethod.Serialized)] string orderId);

        [Post("/card/v1/pedidos-ya/confirm-delivery")]
        Task<NewApiResponse<bool>> ConfirmDeliveryAsync(string shippingIdentifier);

        /// <summary>
        /// A read done with POST; the user id is sent as a serialized string body, as in order
        /// confirmation.
        /// </summary>
        [Post("/card/v1/pedidos-ya/shipping-status")]
        Task<NewApiResponse<ShippingStatusDetail>> GetShippingOrderStatus([Body(BodySerializationMethod.Serialized)] string userId);

        /// <summary>
        /// The cancel details go in the body and the shipping identifier in the query string.
        /// </summary>
        [Post("/card/v1/pedidos-ya/cancel-order?shippingIdentifier={shippingIdentifier}")]
        Task<NewApiResponse<bool>> CancelShippingOrder([Body(BodySerializationMethod.Serialized)] Card.PedidosYa.CancelShippingOrderRequest canelOrder, string shippingIdentifier);
        #endregion

        #region Métodos Prisma Card
        /// <summary>
        /// cardId has no placeholder in the route, so it goes in the query string.
        /// </summary>
        [Get("/card/v1/api/Prisma/card-balance")]
        Task<NewApiResponse<Card.Prisma.CardBalance>> GetCardBalance(string cardId);

        /// <summary>
        /// month fills its placeholder; year has none, so Refit appends it as an extra query
        /// parameter.
        /// </summary>
        [Get("/card/v1/api/Prisma/card-transactions-new?userId={userId}&month={month}")]
        Task<NewApiResponse<List<Card.Prisma.TransactionDto>>> GetCardTransactions(string userId, string month, string year);

        [Get("/card/v1/api/Prisma/encoded-card?cardId={cardId}")]
        Task<NewApiResponse<Card.Prisma.EncodedCardInfo>> GetEncodedCard(string cardId);


        [Get("/card/v1/api/Prisma/decoded-card?cardId={cardId}")]
        Task<NewApiResponse<Card.Prisma.CardDetails>> GetDecodedCard(string cardId);

        /// <summary>
        /// The new status goes in the body, and the wrapped payload is an HttpStatusCode value.
        /// </summary>
        [Post("/card/v1/api/Prisma/change-status?cardId={cardId}")]
        Task<NewApiResponse<System.Net.HttpStatusCode>> ChangeCardStatus(string cardId, [Body(BodySerializationMethod.Serialized)] Card.Prisma.CardStatus cardStatus);

        [Post("/card/v1/api/Prisma/assign-unnamed-card")]
        Task<NewApiResponse<string>> LinkCardWithUser([Body(BodySerializationMethod.Serialized)] Card.Prisma.LinkCard cardObject);

        /// <summary>
        /// The payload is a bool giving the result of the code check.
        /// </summary>
        [Get("/card/v1/api/Prisma/check-promotion-code?promotionCode={promotionCode}")]
        Task<NewApiResponse<bool>> VerifyPromotionalCode(string promotionCode);

        [Post("/card/v1/api/Prisma/card")]
        Task<NewApiResponse<Card.Prisma.VirtualCard>> CreateVirtualCard([Body(BodySerializationMethod.Serialized)] Card.Prisma.CreateVirtualCardDto CreateVirtualCardDto);

        [Get("/card/v1/api/Prisma/card-detail?cardId={cardId}")]
        Task<NewApiResponse<Card.Prisma.CardState>> GetCardState(string CardId);

        /// <summary>
        /// PATCH with the PIN data in the body and the card id in the query string.
        /// </summary>
        [Patch("/card/v1/api/Prisma/request-change-pin?cardId={cardId}")]
        Task<NewApiResponse<bool>> GeneratePin([Body(BodySerializationMethod.Serialized)] Card.Prisma.CreatePinDto pin, string cardId);
        #endregion
    }

    public interface IContactsApi
    {
        /// <summary>
        /// One free-text search value, sent as searchParameter, yields a single Contact.
        /// </summary>
        [Get("/contact/v1/contact?searchParameter={parameter}")]
        Task<NewApiResponse<Contact>> GetContactAsync(string parameter);

        [Get("/contact/v1/get-all-contacts")]
        Task<NewApiResponse<List<PelreRioContact>>> GetAllContactsAsync();

        [Post("/contact/v1/check-contact")]
        Task<NewApiResponse<PelreRioContact>> CheckContactsAsync([Body(BodySerializationMethod.Serialized)] PelreRioContact contact);
    }

    public interface INewsApi
    {
        [Get("/news/v1/get-news")]
        Task<NewApiResponse<List<PelreRioNews>>> GetNewsAsync();
    }

    public interface INotificationsApi
    {
        [Post("/notifications/v1/subscribe-device")]
        Task<NewApiResponse<bool>> SubscribeDeviceAsync([Body(BodySerializationMethod.Serialized)] SubscribeRequest subscribeRequest);

        /// <summary>
        /// Only the user id is sent, in the query string.
        /// </summary>
        [Post("/notifications/v1/unsubscribe-device?userId={userId}")]
        Task<NewApiResponse<bool>> UnsubscribeDeviceAsync(string userId);

        [Get("/notifications/v1/user-notifications?userId={userId}")]
        Task<NewApiResponse<List<Notification>>> GetUserNotificationsAsync(string userId);

        /// <summary>
        /// The payload is an int count rather than a list of notifications.
        /// </summary>
        [Get("/notifications/v1/user-notifications-pendings?userId={userId}")]
        Task<NewApiResponse<int>> GetUserPendingsNotificationsAsync(string userId);

        [Post("/notifications/v1/send-notification")]
        Task<NewApiResponse<bool>> SendNotificationToUserAsync([Body(BodySerializationMethod.Serialized)] NotificationRequest notificationRequest);
    }
}
