/*
 * Notification record built on BaseEntityModel.
 */
using System;
using Newtonsoft.Json;

namespace PelreRio.Models
{
	public class Notification:BaseEntityModel
	{
		public string Title { get; set; }
		public string Message { get; set; }
		public DateTime NotificationTime { get; set; }
        public string NotificationContent { get; set; }
		public string OperationNumber { get; set; }
		public bool IsPending { get; set; }
        /// <summary>
        /// JsonIgnore keeps this read flag out of JSON, so it never comes from a serialized
        /// payload.
        /// </summary>
        [JsonIgnore]
        public bool Readed { get; set; }
	}
}
