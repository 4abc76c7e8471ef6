/*
 * Entity type for a master-data row: an ID, nine string labels, five nullable integers and five
 * nullable dates, plus a method that copies them into a MasterDataRecord.
 */
namespace Enterprise.ServiceCommon.MasterData.Model
{
    using System;
    
    public class MasterDataItemsForSpeechExecEnterprise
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
        public Nullable<int> Int01 { get; set; }
        public Nullable<int> Int02 { get; set; }
        public Nullable<int> Int03 { get; set; }
        public Nullable<int> Int04 { get; set; }
        public Nullable<int> Int05 { get; set; }
        public Nullable<System.DateTime> Datetime01 { get; set; }
        public Nullable<System.DateTime> Datetime02 { get; set; }
        public Nullable<System.DateTime> Datetime03 { get; set; }
        public Nullable<System.DateTime> Datetime04 { get; set; }
        public Nullable<System.DateTime> Datetime05 { get; set; }

        /// <summary>
        /// Assigns each of the twenty properties to the same-named property of a new
        /// MasterDataRecord, passing null values through unchanged. A property added to both types
        /// is carried over only if it is also added to this initializer.
        /// </summary>
        public MasterDataRecord GetMasterDataRecord()
        {
            return new MasterDataRecord()
            {
                ID = ID,
                Label01 = Label01,
                Label02 = Label02,
                Label03 = Label03,
                Label04 = Label04,
                Label05 = Label05,
                Label06 = Label06,
                Label07 = Label07,
                Label08 = Label08,
                Label09 = Label09,
                Int01 = Int01,
                Int02 = Int02,
                Int03 = Int03,
                Int04 = Int04,
                Int05 = Int05,
                Datetime01 = Datetime01,
                Datetime02 = Datetime02,
                Datetime03 = Datetime03,
                Datetime04 = Datetime04,
                Datetime05 = Datetime05
            };
        }
    }
}
