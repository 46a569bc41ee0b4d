/*
 * Holds the extended data of one listing: text, phones, photos, archive state, counters and
 * contact info, identified by the same Source and SiteId pair as Flat. Phones and Photos start as
 * empty lists.
 */
using ZenreMex.Entities.Base.BravetecFlats;
using System;
using System.Collections.Generic;
using Bravetec.Common.Core.Entities;

namespace ZenreMex.Entities.Base
{
    public class FlatDetails : SqliteEntity
    {
        public string _idField;
        /// <summary>
        /// Reads always derive the value from Source and SiteId; an assigned value goes to
        /// _idField, which the getter does not return.
        /// </summary>
        public string Id
        {
            get { return $"{Source}_{SiteId}"; }
            set { _idField = value; }
        }
        public string Url { get; set; }
        public DateTime PlacedTime { get; set; }
        public int SiteId { get; set; }
        public FlatSource Source { get; set; }
        public string Name { get; set; }
        public List<string> Phones { get; set; } =  new List<string>();
        public List<string> Photos { get; set; } = new List<string>();
        public string Info { get; set; }
        public DateTime DateArchived { get; set; }
        public string Email { get; set; }
        public bool Archived { get; set; }
        public bool Zashkvared { get; set; }
        public int RelatedCount { get; set; }
        public int PriceRecordCount { get; set; }
        public int Clicks { get; set; }
        public string PriceInfo { get; set; }
        public string InfoEnglish { get; set; }
        /// <summary>
        /// Has no initializer, unlike the two lists above, so it stays null until assigned.
        /// </summary>
        public ContactInfo ContactInfo { get; set; }
    }
}
