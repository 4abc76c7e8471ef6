namespace Enterprise.ServiceCommon.MasterData.Model
{
    /// <summary>
    /// Entity of the second master-data set; nothing reads its columns, so only its key is mapped.
    /// </summary>
    public class MasterDataItemsTableForSpeechExecEnterprise
    {
        public string ID { get; set; }
    }
}
