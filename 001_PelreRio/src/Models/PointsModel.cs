/*
 * Points total with its earning history, stored through SQLite.
 */
using Newtonsoft.Json;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace PelreRio.Models
{
    public class Points : BaseEntityModel
    {
        public decimal TotalPoints { get; set; }

        /// <summary>
        /// The SQLiteNetExtensions TextBlob attribute stores this list as text in PointsFromBlobed,
        /// and JsonIgnore keeps that text out of JSON.
        /// </summary>
        [TextBlob("PointsFromBlobed")]
        public List<PointsDetail> PointsDetail { get; set; }

        [JsonIgnore]
        public string PointsFromBlobed { get; set; }
    }

    public class PointsDetail
    {
        public int Points { get; set; }
        public string Reason { get; set; }
        public DateTime EarnedTime { get; set; }
    }
}
