/*
 * Card operations: details, movements, authorizations and balances; linking a card to a user;
 * shipping orders from creation through confirmation, status, delivery and cancellation; status
 * changes, encoded and decoded card data, monthly transactions, virtual cards, promotional codes
 * and PIN generation. Every call is asynchronous.
 */
using PelreRio.Models;
using PelreRio.Models.Card;
using PelreRio.Models.Card.Prisma;
using PelreRio.Models.Card.PedidosYa;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace PelreRio.Services
{
    public interface ICardService
    {
        Task<DebitCard> GetCardDetailsAsync(CardHolderDto cardHolderDto);

        Task<CardMovementsDetail> CheckCardMovementsAsync(PrismaData prismaData);

        Task<AuthorizationDetails> CheckCardAuthorizationsAsync(PrismaData prismaData);

        Task<BalanceDetails> CheckBalanceDetailsAsync(ClientCardRequest clientCard);

        Task<bool> LinkCardAsync(CardLinkRequest cardLinkRequest);

        Task<CardLinkResponseDto> GetCardDataAsync(string userId);

        Task<ShippingOrderResponse> CreateShippingOrderAsync(ShippingOrderRequest order);

        Task<ShippingOrderResponse> ConfirmShippingOrderAsync(string orderId);

        Task<ShippingStatusDetail> GetShippingOrderStatus(string userId);

        Task<bool> ConfirmDeliveryAsync(string shippingIdentifier);

        /// <summary>
        /// Returns only the HTTP status code, so callers judge success from the code rather than
        /// from a payload.
        /// </summary>
        Task<HttpStatusCode> ChangeCardStatus(string cardId, CardStatus cardStatus);

        Task<EncodedCardInfo> GetEncodedCard(string cardId);

        /// <summary>
        /// Qualified with the Prisma namespace to pick that CardDetails type, because both card
        /// namespaces are imported.
        /// </summary>
        Task<Models.Card.Prisma.CardDetails> GetDecodedCard(string cardId);

        /// <summary>
        /// The month and the year are passed as separate strings rather than as a date.
        /// </summary>
        Task<List<TransactionDto>> GetCardTransactions(string cardId, string month, string year);

        Task<CardBalance> GetCardBalance(string cardId);

        Task<string> LinkCardWithUser(LinkCard cardObject);

        Task<bool> VerifyPromotionalCode(string promotionCode);

        Task<VirtualCard> CreateVirtualCard(CreateVirtualCardDto CreateVirtualCardDto);

        Task<CardState> GetCardState(string CardId);

        Task<bool> CancelShippingOrder(CancelShippingOrderRequest canelOrder, string shippingIdentifier);

        Task<bool> GeneratePin(CreatePinDto pin, string cardId);
    }
}
