/*
 * Payment body under Spanish JSON keys: a nested CardDto, two acceptance flags, CantidadCuotas,
 * the client IP string and a payment method id.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace PelreRio.Models
{
    public class PaymentDto
    {
        [JsonProperty("datosTarjeta")]
        public CardDto DatosTarjeta { get; set; }

        [JsonProperty("aceptaHabeasData")]
        public bool AceptaHabeasData { get; set; }

        /// <summary>
        /// The JSON key has an uppercase "Y" while the property uses a lowercase "y", and only the
        /// key appears in the JSON.
        /// </summary>
        [JsonProperty("aceptTerminosYCondiciones")]
        public bool AceptTerminosyCondiciones { get; set; }

        [JsonProperty("cantidadCuotas")]
        public int CantidadCuotas { get; set; }

        [JsonProperty("ipCliente")]
        public string IPCliente { get; set; }

        [JsonProperty("medioPagoId")]
        public int MedioPagoId { get; set; }
    }
}
