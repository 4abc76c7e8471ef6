using System;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using System.Collections.Generic;
using System.Linq;
using Zentevik.GALNENIA.SpeechExec;
using System.DirectoryServices.AccountManagement;
using System.Net;
using System.Security.Principal;
using Enterprise.ServiceCommon.Helper;

namespace Enterprise.ServiceCommon.Authentication
{
    /// <summary>
    /// Checks access control list against requested action and/or active directory groups of user.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public abstract class SecureModeAccessFilterAttribute : AuthorizationFilterAttribute
    {
        /// <summary>
        /// The groups that this filter instance allows.
        /// </summary>
        protected IEnumerable<string> _AllowedGroupNameList;

        /// <summary>
        /// Implementations return SID strings in the form produced by SecurityIdentifier.ToString,
        /// since IsAccessAllowed compares them with group SIDs as strings; it calls this once per
        /// check.
        /// </summary>
        protected abstract HashSet<string> GetAllowedSIDs(string domainName, IEnumerable<string> allowedGroups);

        /// <summary>
        /// Ctor.
        /// </summary>
        public SecureModeAccessFilterAttribute()
        {
            Trace.LogEnterC("", "", ".ctor");
            // Starts with an empty list; a derived constructor may set its own.
            if (_AllowedGroupNameList == null)
            {
                _AllowedGroupNameList = new List<string>();
            }
        }

        /// <summary>
        /// The given sequence is stored as is; a null argument stays null and reaches
        /// GetAllowedSIDs that way.
        /// </summary>
        public SecureModeAccessFilterAttribute(IEnumerable<string> allowedGroups)
        {
            Trace.LogEnterC("", "", ".ctor");
            _AllowedGroupNameList = allowedGroups;
        }

        public override void OnAuthorization(HttpActionContext context)
        {
            Trace.LogEnterC("", "", "OnAuthorization");
            try
            {
                // A missing context, principal or identity, or a non-Windows identity, leaves this
                // null and leads to 401.
                var currentUserIdentity = context?.RequestContext?.Principal?.Identity as WindowsIdentity;
                if (currentUserIdentity == null || !currentUserIdentity.IsAuthenticated)
                {
                    string errorMessage = "Not authenticated user!";
                    Trace.LogError(string.Format("REQEST:{0} {1} | AUTH: {2}", context.Request.Method, context.Request.RequestUri, errorMessage), null);
                    // Setting Response in an authorization filter short-circuits the pipeline, so
                    // the action never runs.
                    context.Response = CreateUnauthorizedResponse(context, errorMessage);
                    return;
                }

                // the AD user's name that is about to be authorized
                if (IsAccessAllowed(currentUserIdentity))
                {
                    // Returning without setting Response lets the request continue to the action.
                    return;
                }

                string failMessage = string.Format("Failed to authorize user {0}", currentUserIdentity.Name);
                Trace.LogError(string.Format("REQUEST:{0} {1} | user='{2}' | AUTH:{3}", context.Request.Method, context.Request.RequestUri, currentUserIdentity.Name, failMessage), null);
                context.Response = CreateUnauthorizedResponse(context, failMessage);
            }
            catch (Exception ex)
            {
                Trace.LogError(ex);
                // Errors from IsAccessAllowed, such as directory failures or a name without a
                // domain, become a 401 whose text is the whole chain of exception messages.
                context.Response = CreateUnauthorizedResponse(context, "Error occured during authentication! " + ExceptionHelper.GetExceptionMessage(ex));
            }
        }

        private HttpResponseMessage CreateUnauthorizedResponse(HttpActionContext context, string errorMessage)
        {
            Trace.LogEnterC("", "", "CreateUnauthorizedResponse");
            // The message becomes the JSON body of a 401 response created from the incoming
            // request.
            return context.Request.CreateResponse(HttpStatusCode.Unauthorized, errorMessage, "application/json");
        }

        public bool IsAccessAllowed(WindowsIdentity currentUserIdentity)
        {
            Trace.LogEnterC("", "", "IsAccessAllowed");
            try
            {
                int index = currentUserIdentity.Name.IndexOf("\\");
                string domainName = currentUserIdentity.Name.Substring(0, index);
                string userName = currentUserIdentity.Name.Substring(index + 1);

                // The user is looked up in the domain taken from their own name. If no user is
                // found, the GetGroups call fails and the exception travels up to OnAuthorization.
                using (PrincipalContext principalContext = new PrincipalContext(ContextType.Domain, domainName))
                using (UserPrincipal userPrincipal = UserPrincipal.FindByIdentity(principalContext, userName))
                using (PrincipalSearchResult<Principal> groupsForCurrentUser = userPrincipal.GetGroups())
                {
                    Trace.LogC("Successfully queried AD groups for user " + userName, "IsAccessAllowed");
                    // Sets are requested per domain, so users from different domains are compared
                    // against different sets.
                    HashSet<string> allowedSIDs = GetAllowedSIDs(domainName, _AllowedGroupNameList);
               
                    foreach (var groupOfUser in groupsForCurrentUser)
                    {
                        // The first group whose SID is in the set grants access. Names are not
                        // compared, so a renamed group still matches.
                        if (allowedSIDs.Contains(groupOfUser.Sid.ToString()))
                        {
                            return true;
                        }
                    }

                    // Reached only on denial; it writes both sides of the failed comparison to the
                    // debug log.
                    Trace.LogDebug("Groups of user " + currentUserIdentity.Name);
                    foreach (var groupOfUser in groupsForCurrentUser)
                    {
                        Trace.LogDebug(groupOfUser.Sid + " " + groupOfUser.Name);
                    }
                    Trace.LogDebug("Allowed:");
                    foreach (var groupSID in allowedSIDs)
                    {
                        Trace.LogDebug(groupSID);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.LogError(ex);
                // Rethrown so OnAuthorization answers with an error 401 instead of an ordinary
                // denial.
                throw;
            }
            return false;
        }

        /// <summary>
        /// Adds the SID of rootGroup when addRoot is true, plus the SID of each group that is a
        /// direct member of it; user members are skipped by OfType. A null rootGroup adds nothing.
        /// The HashSet ignores duplicates, so overlapping groups can be added safely.
        /// </summary>
        protected void AddGroupSIDs(HashSet<string> SIDList, GroupPrincipal rootGroup, bool addRoot)
        {
            Trace.LogEnterC("", "", "AddGroupSIDs");

            if (rootGroup == null)
            {
                return;
            }

            if (addRoot)
            {
                Trace.LogDebug(string.Format("adding SID: {0} = '{1}'", rootGroup.Sid, rootGroup.Name));
                SIDList.Add(rootGroup.Sid.ToString());
            }
            else
            {
                Trace.LogDebug("skipping root: '" + rootGroup.Name + "'");
            }

            // Adds the 1st level of groups only!
            foreach (var groupPrincipal in rootGroup.GetMembers().OfType<GroupPrincipal>())
            {
                Trace.LogDebug(string.Format("adding SID: {0} = '{1}'", groupPrincipal.Sid, groupPrincipal.Name));
                SIDList.Add(groupPrincipal.Sid.ToString());
            }
        }
    }
}
