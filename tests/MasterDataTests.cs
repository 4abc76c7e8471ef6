/*
 * Checks MasterDataConnectionManager, which builds connection strings from configuration entries
 * chosen by a prefix and opens contexts with them. It also checks the mapping from the entity type
 * to MasterDataRecord. The prefixes used here name entries in the test configuration: one with SQL
 * credentials, one without, and three that must be refused. Query translation is checked by
 * reading the SQL text of a LINQ query rather than its rows.
 */
using System;
using System.Configuration;
using System.Linq;
using Enterprise.ServiceCommon.MasterData;
using Enterprise.ServiceCommon.MasterData.Model;
using Xunit;

namespace Enterprise.ServiceCommon.Tests
{
    public class MasterDataTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own manager.
        /// </summary>
        private readonly MasterDataConnectionManager _manager = new MasterDataConnectionManager();

        [Fact]
        public void BuildConnectionString_DecodesTheSqlCredentials()
        {
            // The expected provider string carries the decoded user and password in plain form,
            // between the catalog and the MultipleActiveResultSets and App settings.
            Assert.Contains("provider connection string=\"data source=db01;initial catalog=MasterData;user id=sa;password=secret;MultipleActiveResultSets=True;App=EntityFramework\"",
                _manager.BuildConnectionString("Sql"));
        }

        [Fact]
        public void BuildConnectionString_FallsBackToIntegratedSecurity()
        {
            // With no credentials for this prefix, the string uses integrated security instead of
            // a user id and password.
            Assert.Contains("initial catalog=MasterData;integrated security=True;", _manager.BuildConnectionString("Integrated"));
        }

        [Theory]
        [InlineData("NoServer")]
        [InlineData("Placeholder")]
        [InlineData("BadBase64")]
        public void BuildConnectionString_RejectsMissingOrInvalidSettings(string prefix)
        {
            // Each of these prefixes must be refused with ConfigurationErrorsException and not
            // with any other exception type.
            Assert.Throws<ConfigurationErrorsException>(() => _manager.BuildConnectionString(prefix));
        }

        [Fact]
        public void CreateContext_TurnsAQueryIntoSql()
        {
            using (MasterDataDatabase context = _manager.CreateContext("Sql"))
            {
                // Calling ToString on the query returns its generated SQL, so the test sees the
                // column list, table and filter.
                string sql = context.MasterDataItemsForSpeechExecEnterprise.Where(i => i.Int01 == 5).ToString();

                Assert.Contains("[Extent1].[Datetime05] AS [Datetime05]", sql);
                Assert.Contains("FROM [dbo].[MasterDataItemsForSpeechExecEnterprise] AS [Extent1]", sql);
                // The generated comparison puts the constant first, so the assertion matches that
                // exact form.
                Assert.Contains("WHERE 5 = [Extent1].[Int01]", sql);
            }
        }

        [Fact]
        public void GetMasterDataRecord_CopiesEveryColumn()
        {
            var item = new MasterDataItemsForSpeechExecEnterprise();
            var columns = typeof(MasterDataItemsForSpeechExecEnterprise).GetProperties();
            // Gives every property a distinct value from its index. Column i gets i+1 converted to
            // its underlying type, or a DateTime whose day is i+1; column 4 gets 5. A swapped
            // mapping between two columns would then fail the comparison.
            for (int i = 0; i < columns.Length; i++)
            {
                Type type = Nullable.GetUnderlyingType(columns[i].PropertyType) ?? columns[i].PropertyType;
                columns[i].SetValue(item, type == typeof(DateTime) ? new DateTime(2026, 1, i + 1) : Convert.ChangeType(i + 1, type));
            }

            MasterDataRecord record = item.GetMasterDataRecord();

            // Pins the entity at 20 properties, so adding one makes this test fail until the
            // mapping is checked again.
            Assert.Equal(20, columns.Length);
            foreach (var column in columns)
            {
                // Every entity property needs a property of the same name on MasterDataRecord; if
                // none exists, GetProperty returns null and the call throws.
                Assert.Equal(column.GetValue(item), typeof(MasterDataRecord).GetProperty(column.Name).GetValue(record));
            }
        }
    }
}
