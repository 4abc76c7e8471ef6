/*
 * Entity Framework context exposing two master-data sets. The parameterless constructor uses the
 * connection string named MasterDataDatabase; the other takes a name or full string, such as one
 * from MasterDataConnectionManager.
 */
namespace Enterprise.ServiceCommon.MasterData.Model
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public class MasterDataDatabase : DbContext
    {
        public MasterDataDatabase()
            : base("name=MasterDataDatabase")
        {
        }

        public MasterDataDatabase(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The model must come from the metadata in the connection string; building it
            // code-first throws here.
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<MasterDataItemsForSpeechExecEnterprise> MasterDataItemsForSpeechExecEnterprise { get; set; }
        public virtual DbSet<MasterDataItemsTableForSpeechExecEnterprise> MasterDataItemsTableForSpeechExecEnterprise { get; set; }
    }
}
