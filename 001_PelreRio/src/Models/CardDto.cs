/*
 * Card and holder fields for a payment, serialized under the Spanish keys set by JsonProperty.
 * Every value is a string, including the dates, the numbers and the expiry month and year.
 */
using Newtonsoft.Json;

namespace PelreRio.Models
{
    public class CardDto
    {
        /// <summary>
        /// The key contains the character ñ, so the JSON must use that exact spelling for the value
        /// to bind.
        /// </summary>
        [JsonProperty("añoVencimiento")]
        public string AñoVencimiento { get; set; }
        [JsonProperty("mesVencimiento")]
        public string MesVencimiento { get; set; }
        [JsonProperty("codigoTarjeta")]
        public string CodigoTarjeta { get; set; }
        [JsonProperty("documentoTitular")]
        public string DocumentoTitular { get; set; }
        [JsonProperty("email")]
        public string Email { get; set; }
        [JsonProperty("fechaNacimientoTitular")]
        public string FechaNacimientoTitular { get; set; }
        [JsonProperty("numeroPuertaResumen")]
        public string NumeroPuertaResumen { get; set; }
        [JsonProperty("numeroTarjeta")]
        public string NumeroTarjeta { get; set; }
        [JsonProperty("tipoDocumento")]
        public string TipoDocumento { get; set; }
        [JsonProperty("titularTarjeta")]
        public string TitularTarjeta { get; set; }
    }
}
