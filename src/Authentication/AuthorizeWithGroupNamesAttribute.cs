using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using Zentevik.GALNENIA.SpeechExec;

namespace Enterprise.ServiceCommon.Authentication
{
    /// <summary>
    /// Alow access to users with certain group memberships, can list ids (SIDs) to allow.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class AuthorizeWithGroupNamesAttribute : SecureModeAccessFilterAttribute
    {
        /// <summary>
        /// This filter's allowed SIDs per domain, kept for the filter's lifetime; group changes in
        /// the directory take effect only after a restart.
        /// </summary>
        ConcurrentDictionary<string, HashSet<string>> _SIDCache = new ConcurrentDictionary<string, HashSet<string>>();
      

        public AuthorizeWithGroupNamesAttribute(string appSettingName)
        {
            Trace.LogEnterC("", "", ".ctor");
            _AllowedGroupNameList = GetGroupsFromWebConfig(appSettingName);
        }

        protected override HashSet<string> GetAllowedSIDs(string domainName, IEnumerable<string> allowedGroups)
        {
            Trace.LogEnterC("", "", "GetAllowedSIDs");
            // The factory runs once per domain and caches its result, even an empty one, so a
            // domain with no found groups stays denied until restart.
            return _SIDCache.GetOrAdd(domainName, d =>
            {
                var sidList = new HashSet<string>();
                using (PrincipalContext pc = new PrincipalContext(ContextType.Domain, d))
                {
                    if (pc == null)
                    {
                        return sidList;
                    }

                    if (allowedGroups != null && allowedGroups.Count() > 0)
                    {
                        foreach (string group in allowedGroups)
                        {
                            // Groups not found in the domain are skipped silently.
                            using (GroupPrincipal gp = GroupPrincipal.FindByIdentity(pc, group))
                            {
                                if (gp != null)
                                {
                                    AddGroupSIDs(sidList, gp, true);
                                }
                            }
                        }
                    }
                    else
                    {
                        Trace.LogError("No groups are allowed to use for authorization!", null);
                    }
                }
                return sidList;
            });
        }

      

        /// <summary>
        /// Returns a list from a comma (,) separated list in the config.
        /// </summary>
        /// <param name="appSettingName">AppSettings value to read
        /// Function trims whitespace from both ends.
        /// </param>
        /// <returns>List of data found.</returns>
        private IEnumerable<string> GetGroupsFromWebConfig(string appSettingName)
        {
            Trace.LogEnterC("", "", "GetGroupsFromWebConfig");
            try
            {
                // A missing setting throws NullReferenceException here, which returns an empty
                // list and leaves everyone denied.
                return ConfigurationManager.AppSettings[appSettingName].Split(',').Select(p => p.Trim()).ToList();
            }
            catch (System.Exception ex)
            {
                Trace.LogError(ex);
                return new List<string>();
            }
        }

    }
}
