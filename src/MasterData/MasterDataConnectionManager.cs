/*
 * Builds an Entity Framework connection string for the master-data model from appSettings keys
 * named after a caller-given prefix, and opens a MasterDataDatabase context with it.
 * BuildConnectionString requires the server and database settings, reads an optional flag that
 * picks SQL or Windows authentication, and for SQL authentication decodes a Base64-stored username
 * and password. Every read goes through ReadAndValidateSQLConnectionSetting, which rejects blank
 * values and the placeholder strings with ConfigurationErrorsException.
 */
using Zentevik.GALNENIA.SpeechExec;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using Enterprise.ServiceCommon.MasterData.Model;

namespace Enterprise.ServiceCommon.MasterData
{
    public class MasterDataConnectionManager
    {
        /// <summary>
        /// A setting that exactly matches one of these, case included, is treated as unset.
        /// </summary>
        public static List<string> placeholderValues = new List<string>()
            {
                "%ADD_MSSQL_HOST\\SERVERNAME_HERE%",
                "%ADD_MSSQL_DATABASE_NAME_HERE%",
                "%ADD_MSSQL_SQLAUTHENTICATION_USERNAME_IN_BASE64_HERE%",
                "%ADD_MSSQL_SQLAUTHENTICATION_PASSWORD_IN_BASE64_HERE%"
            };

        public MasterDataDatabase CreateContext(string dbConfigSettingPrefix)
        {
            Trace.LogEnter("MasterDataConnectionManager", "CreateContext");
            return new MasterDataDatabase(BuildConnectionString(dbConfigSettingPrefix));
        }

        public string BuildConnectionString(string dbConfigSettingPrefix)
        {
            Trace.LogEnter("MasterDataConnectionManager", "BuildConnectionString");

            // Example: prefix "MD" reads "MD.MSSQL.Server" and "MD.MSSQL.Database"; if either is
            // missing, the method throws and no string is built.
            string dataSource = ReadAndValidateSQLConnectionSetting(dbConfigSettingPrefix+ ".MSSQL.Server");
            string initialCatalog = ReadAndValidateSQLConnectionSetting(dbConfigSettingPrefix + ".MSSQL.Database");

            bool useSQLAuthentication = false;
            string useSQLAuthenticationSettingValue = string.Empty;
            try
            {
                // Any failure here, including a missing setting, is only logged; the value stays
                // empty and the fallback below applies.
                useSQLAuthenticationSettingValue = ReadAndValidateSQLConnectionSetting(dbConfigSettingPrefix+ ".MSSQL.UseSQLAuthentication").ToLower();
            }
            catch (Exception ex)
            {
                Trace.LogError(ex);
            }

            // TryParse accepts only true or false, in any case; for any other value it leaves
            // useSQLAuthentication false, so Windows authentication is used.
            if (useSQLAuthenticationSettingValue == null || !bool.TryParse(useSQLAuthenticationSettingValue, out useSQLAuthentication))
            {
                Trace.LogError(new ConfigurationErrorsException("Not supported value provided for '" + dbConfigSettingPrefix+ ".MSSQL.UseSQLAuthentication' in Web.config! Supported values: true, false"));
                Trace.Log("Using Windows Authentication as fallback!");
            } 

            string userID = "";
            string password = "";
            // Credentials are read only for SQL authentication; a missing or invalid one throws
            // and stops the build.
            if (useSQLAuthentication)
            {
                userID = GetBase64StoredSettingValue(dbConfigSettingPrefix+ ".MSSQL.SQLAuthentication.Username");
                password = GetBase64StoredSettingValue(dbConfigSettingPrefix+ ".MSSQL.SQLAuthentication.Password");
            }

            string sqlAuthString = "user id=" + userID + ";password=" + password;
            string windowsAuthString = "integrated security=True";
            // Example: server "db01", database "MD" and Windows authentication give the provider
            // string "data source=db01;initial catalog=MD;integrated
            // security=True;MultipleActiveResultSets=True;App=EntityFramework", wrapped in
            // metadata naming the model's csdl, ssdl and msl resources.
            return @"metadata=res://*/MasterData.Model.MasterDataDB.csdl|res://*/MasterData.Model.MasterDataDB.ssdl|res://*/MasterData.Model.MasterDataDB.msl;provider=System.Data.SqlClient;provider connection string=""data source=" + dataSource + ";initial catalog=" + initialCatalog + ";" + (useSQLAuthentication ? sqlAuthString : windowsAuthString) + ";MultipleActiveResultSets=True;App=EntityFramework\"";
        }

        private string GetBase64StoredSettingValue(string settingName)
        {
            Trace.LogEnter("MasterDataConnectionManager", "GetBase64StoredSettingValue");
            try
            {
                // The decoded bytes are read as UTF-8. Invalid Base64 raises FormatException,
                // which is rethrown as ConfigurationErrorsException. A missing value already
                // throws ConfigurationErrorsException, which the second catch logs and rethrows.
                Byte[] base64BytesArray = Convert.FromBase64String(ReadAndValidateSQLConnectionSetting(settingName));
                return Encoding.UTF8.GetString(base64BytesArray);
            }
            catch (FormatException)
            {
                string errorMessage = "Invalid or missing value provided for '" + settingName + "' in Web.config!";
                Trace.LogError(errorMessage, null);
                throw new ConfigurationErrorsException(errorMessage);
            }
            catch (Exception ex)
            {
                Trace.LogError(ex);
                throw;
            }
        }

        private string ReadAndValidateSQLConnectionSetting(string settingName)
        {
            Trace.LogEnter("MasterDataConnectionManager", "ReadAndValidateSQLConnectionSetting", "settingName: {0}", settingName);
            // A blank key is a caller error, so it gets ArgumentException rather than a
            // configuration error.
            if (string.IsNullOrWhiteSpace(settingName))
            {
                throw new ArgumentException("settingName cannot be empty or null!");
            }

            string settingValue = ConfigurationManager.AppSettings[settingName];

            if (!string.IsNullOrWhiteSpace(settingValue) && !placeholderValues.Contains(settingValue))
            {
                return settingValue;
            }
            else
            {
                string message = "Invalid or missing value provided for '" + settingName+ "' in Web.config!";
                Trace.LogError(message, null);
                throw new ConfigurationErrorsException(message);
            }
        }
    }
}
