/*
 * Exposes card operations as async methods: card details, movements, authorizations, balances,
 * linking, shipping orders, status changes, encoded and decoded card data, transactions, virtual
 * cards and PINs. Each method forwards its arguments unchanged to the matching ICardApi call. It
 * wraps that call in a lambda, hands it to the inherited ExecuteRequest and awaits it without
 * resuming on the captured context. Every method but ChangeCardStatus returns the result's Data,
 * and ChangeCardStatus returns its HttpCode. The class has no fields of its own, and it puts no
 * order on its calls.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using PelreRio.ApiClient;
using PelreRio.ApiClient.ApisInterfaces;
using PelreRio.Models;
using PelreRio.Models.Card;
using PelreRio.Models.Card.PedidosYa;
using PelreRio.Models.Card.Prisma;
using CardLinkRequest = PelreRio.Models.Card.CardLinkRequest;

namespace PelreRio.Services
{
    /// <summary>
    /// ExecuteRequest and GetRestServiceFor are called unqualified and are not declared here, so
    /// they come from PelreRioBaseService. The HTTP client and exception manager they rely on are
    /// handed to that base class.
    /// </summary>
    public class CardService : PelreRioBaseService, ICardService
    {
        /// <summary>
        /// Passes both dependencies straight to the base constructor; nothing is checked or stored
        /// in this class.
        /// </summary>
        public CardService(IAppHttpClient httpClientSingleton, IApiExceptionManager apiExceptionManager) : base(httpClientSingleton, apiExceptionManager)
        {
        }

        public async Task<DebitCard> GetCardDetailsAsync(CardHolderDto cardHolderDto)
        {
            // The API call sits inside a lambda, so it starts only when ExecuteRequest invokes the
            // delegate, not before. ConfigureAwait(false) lets the rest of the method run without
            // returning to the caller's synchronization context.
            var result = await ExecuteRequest(
                () => GetRestServiceFor<ICardApi>().GetCardDetailsAsync(cardHolderDto))
                .ConfigureAwait(false);
            // Only the Data part of the wrapped result reaches the caller; anything else the
            // result carries is dropped here.
            return result.Data;
        }

        /// <summary>
        /// Movements and authorizations are both queried with a PrismaData argument; the two
        /// methods differ only in which ICardApi method receives it.
        /// </summary>
        public async Task<CardMovementsDetail> CheckCardMovementsAsync(PrismaData prismaData)
        {
            var result = await ExecuteRequest(
                () => GetRestServiceFor<ICardApi>().CheckCardMovementsAsync(prismaData))
                .ConfigureAwait(false);
            return result.Data;
        }
        
        public async Task<AuthorizationDetails> CheckCardAuthorizationsAsync(PrismaData prismaData)
        {
            var result = await ExecuteRequest(
                () => GetRestServiceFor<ICardApi>().CheckCardAuthorizationsAsync(prismaData))
                .ConfigureAwait(false);
            return result.Data;
        }

        /// <summary>
        /// Takes a ClientCardRequest rather than a card id, unlike GetCardBalance further down,
        /// which queries by cardId.
        /// </summary>
        public async Task<BalanceDetails> CheckBalanceDetailsAsync(ClientCardRequest clientCard)
        {
            var result = await ExecuteRequest(
                () => GetRestServiceFor<ICardApi>().CheckBalanceDetailsAsync(clientCard))
                .ConfigureAwait(false);
            return result.Data;
        }

        /// <summary>
        /// CardLinkRequest is the alias at the top of the file. The alias pins the name to
        /// PelreRio.Models.Card, so the PedidosYa and Prisma namespaces imported alongside it
        /// cannot make the name ambiguous.
        /// </summary>
        public async Task<bool> LinkCardAsync(CardLinkRequest cardLinkRequest)
        {
            var result = await ExecuteRequest(
                () => GetRestServiceFor<ICardApi>().LinkCardAsync(cardLinkRequest))
                .ConfigureAwait(false);
            return result.Data;
        }

        /// <summary>
        /// The return type is written in full, so it is the PelreRio.Models.Card type whatever the
        /// imported namespaces also declare.
        /// </summary>
        public async Task<PelreRio.Models.Card.CardLinkResponseDto> GetCardDataAsync(string userId)
        {
            var result = await ExecuteRequest(
                () => GetRestServiceFor<ICardApi>().GetCardDataAsync(userId))
                .ConfigureAwait(false);
            return result.Data;
        }

        public async Task<ShippingOrderResponse> CreateShippingOrderAsync(ShippingOrderRequest order)
        {
            var result = await ExecuteRequest(
                    () => GetRestServiceFor<ICardApi>().CreateShippingOrderAsync(order))
                .ConfigureAwait(false);
            return result.Data;
        }

        /// <summary>
        /// Confirmation is keyed only by an order id string. No request body is sent, unlike
        /// CreateShippingOrderAsync.
        /// </summary>
        public async Task<ShippingOrderResponse> ConfirmShippingOrderAsync(string orderId)
        {
            var result = await ExecuteRequest(
                    () => GetRestServiceFor<ICardApi>().ConfirmShippingOrderAsync(orderId))
                .ConfigureAwait(false);
            return result.Data;
        }

        public async Task<ShippingStatusDetail> GetShippingOrderStatus(string userId)
        {
            var result = await ExecuteRequest(
                    () => GetRestServiceFor<ICardApi>().GetShippingOrderStatus(userId))
                .ConfigureAwait(false);
            return result.Data;
        }

        /// <summary>
        /// The cancel body and the shipping identifier are forwarded as two separate arguments; the
        /// bool comes back from Data unchanged.
        /// </summary>
        public async Task<bool> CancelShippingOrder(CancelShippingOrderRequest canelOrder,
            string shippingIdentifier)
        {
            var result = await ExecuteRequest(
                    () => GetRestServiceFor<ICardApi>().CancelShippingOrder(canelOrder, shippingIdentifier))
                .ConfigureAwait(false);
            return result.Data;
        }
        
        public async Task<bool> ConfirmDeliveryAsync(string shippingIdentifier)
        {
            var result = await ExecuteRequest(
                    () => GetRestServiceFor<ICardApi>().ConfirmDeliveryAsync(shippingIdentifier))
                .ConfigureAwait(false);
            return result.Data;
        }

        /// <summary>
        /// Unlike every other method here, this returns result.HttpCode instead of Data. Callers
        /// judge the outcome by the status code, and any response payload is discarded.
        /// </summary>
        public async Task<HttpStatusCode> ChangeCardStatus(string cardId, CardStatus cardStatus)
        {
            var result = await ExecuteRequest(
                    () => GetRestServiceFor<ICardApi>().ChangeCardStatus(cardId, cardStatus))
                .ConfigureAwait(false);
            return result.HttpCode;
        }

        public async Task<EncodedCardInfo> GetEncodedCard(string cardId)
        {
            var result = await ExecuteRequest(
                    () => GetRestServiceFor<ICardApi>().GetEncodedCard(cardId))
                .ConfigureAwait(false);
            return result.Data;
        }

        /// <summary>
        /// Models.Card.Prisma.CardDetails resolves through the enclosing PelreRio namespace and
        /// names the Prisma variant explicitly.
        /// </summary>
        public async Task<Models.Card.Prisma.CardDetails> GetDecodedCard(string cardId)
        {
            var result = await ExecuteRequest(
                    () => GetRestServiceFor<ICardApi>().GetDecodedCard(cardId))
                .ConfigureAwait(false);
            return result.Data;
        }

        /// <summary>
        /// month and year stay strings, with no parsing or range check here. Their accepted format
        /// is whatever ICardApi.GetCardTransactions takes.
        /// </summary>
        public async Task<List<TransactionDto>> GetCardTransactions(string cardId, string month, string year)
        {
            var result = await ExecuteRequest(
                    () => GetRestServiceFor<ICardApi>().GetCardTransactions(cardId, month, year))
                .ConfigureAwait(false);
            return result.Data;
        }

        public async Task<CardBalance> GetCardBalance(string cardId)
        {
            var result = await ExecuteRequest(
                    () => GetRestServiceFor<ICardApi>().GetCardBalance(cardId))
                .ConfigureAwait(false);
            return result.Data;
        }

        /// <summary>
        /// Returns the linking call's Data string untouched. Nothing here inspects it.
        /// </summary>
        public async Task<string> LinkCardWithUser(LinkCard cardObject)
        {
            var result = await ExecuteRequest(
                    () => GetRestServiceFor<ICardApi>().LinkCardWithUser(cardObject))
                .ConfigureAwait(false);
            return result.Data;
        }

        public async Task<bool> VerifyPromotionalCode(string promotionCode)
        {
            var result = await ExecuteRequest(
                () => GetRestServiceFor<ICardApi>().VerifyPromotionalCode(promotionCode))
                .ConfigureAwait(false);

            return result.Data;
        }

        public async Task<VirtualCard> CreateVirtualCard(CreateVirtualCardDto CreateVirtualCardDto)
        {
            var result = await ExecuteRequest(
                () => GetRestServiceFor<ICardApi>().CreateVirtualCard(CreateVirtualCardDto))
                .ConfigureAwait(false);
            return result.Data;
        }

        public async Task<CardState> GetCardState(string CardId)
        {
            var result = await ExecuteRequest(
                () => GetRestServiceFor<ICardApi>().GetCardState(CardId))
                .ConfigureAwait(false);
            return result.Data;
        }

        /// <summary>
        /// The PIN body and the card id are sent as separate arguments, mirroring the ICardApi
        /// signature.
        /// </summary>
        public async Task<bool> GeneratePin(CreatePinDto pin, string cardId)
        {
            var result = await ExecuteRequest(
                () => GetRestServiceFor<ICardApi>().GeneratePin(pin, cardId))
                .ConfigureAwait(false);
            return result.Data;
        }
    }
}
