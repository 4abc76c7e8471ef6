/*
 * Holds one master-data record as plain settable properties with no behaviour. It has a string ID,
 * nine string labels, five nullable integers and five nullable dates.
 */
using System;

namespace Enterprise.ServiceCommon.MasterData
{
    /// <summary>
    /// Detached copy of one master-data row, as GetMasterDataRecord returns it.
    /// </summary>
    public class MasterDataRecord
    {
        public string ID { get; set; }
        public string Label01 { get; set; }
        public string Label02 { get; set; }
        public string Label03 { get; set; }
        public string Label04 { get; set; }
        public string Label05 { get; set; }
        public string Label06 { get; set; }
        public string Label07 { get; set; }
        public string Label08 { get; set; }
        public string Label09 { get; set; }
        /// <summary>
        /// These are nullable, so a record can tell a missing number apart from 0. Read HasValue
        /// before Value, because Value throws on null.
        /// </summary>
        public Nullable<int> Int01 { get; set; }
        public Nullable<int> Int02 { get; set; }
        public Nullable<int> Int03 { get; set; }
        public Nullable<int> Int04 { get; set; }
        public Nullable<int> Int05 { get; set; }
        /// <summary>
        /// Null here means no date, which is different from DateTime.MinValue.
        /// </summary>
        public Nullable<System.DateTime> Datetime01 { get; set; }
        public Nullable<System.DateTime> Datetime02 { get; set; }
        public Nullable<System.DateTime> Datetime03 { get; set; }
        public Nullable<System.DateTime> Datetime04 { get; set; }
        public Nullable<System.DateTime> Datetime05 { get; set; }
    }
}
