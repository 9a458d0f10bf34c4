/*
 * Request body for cancelling a shipping order, serialized as one reasonText field.
 */
namespace PelreRio.Models.Card.PedidosYa
{
    public class CancelShippingOrderRequest
    {
        [Newtonsoft.Json.JsonProperty("reasonText")]
        public string ReasonText { get; set; }
    }
}
