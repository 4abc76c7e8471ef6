/*
 * Reads the Windows user behind the current HTTP request from HttpContext.Current.
 * AuthenticateUser checks that the user is a non-anonymous, authenticated Windows identity.
 * GetWindowsUserName returns the account name without its domain prefix.
 * GetFriendlyNameFromUserPrincipal looks the user up in the domain directory for a display name
 * and falls back to GetWindowsUserName. Each method catches its own exceptions, logs them through
 * Trace and returns false, an empty string or the fallback name instead of throwing.
 */
using Zentevik.GALNENIA.SpeechExec;
using System;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Web;
using System.Security.Principal;
using Zentevik.GALNENIA.SpeechExec.Common.Utility;

namespace Enterprise.ServiceCommon.Authentication
{
    public class ADAuthenticationHelper
    {
        /// <summary>
        /// Verifies against the HttpContext that the call is made on behalf of an authenticated user.
        /// </summary>
        /// <returns>
        /// True if the call is made on behalf of an authenticated user, false otherwise.
        /// </returns>
        public bool AuthenticateUser()
        {
            Trace.LogEnter("ADAuthenticationHelper", "AuthenticateUser");
            try
            {
                var windowsPrincipal = HttpContext.Current.User as WindowsPrincipal;
                var windowsIdentity = windowsPrincipal?.Identity as WindowsIdentity;
                var windowsIdentityWrapper = new WindowsIdentityWrapper(windowsIdentity);

                // Every check must pass. A principal that is not a WindowsPrincipal (for example
                // from forms authentication) fails the first test. An identity whose wrapper
                // reports the literal type "Anonymous" is refused even when other checks pass.
                return windowsPrincipal != null &&
                       windowsIdentity != null &&
                       !string.IsNullOrEmpty(windowsIdentity.AuthenticationType) &&
                       (windowsIdentityWrapper.AuthenticationType != "Anonymous") &&
                       windowsIdentityWrapper.IsAuthenticated;
            }
            catch (Exception ex)
            {
                Trace.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// Get the account name of the current user
        /// </summary>
        public string GetWindowsUserName()
        {
            Trace.LogEnter("ADAuthenticationHelper", "GetWindowsUserName");
            try
            {
                var windowsPrincipal = HttpContext.Current.User as WindowsPrincipal;
                var windowsIdentity = windowsPrincipal?.Identity as WindowsIdentity;

                // Remove Domain prefix
                if (windowsIdentity.Name.Contains('\\'))
                {
                    return windowsIdentity.Name.Substring(windowsIdentity.Name.IndexOf('\\') + 1);
                }

                return windowsIdentity.Name;
            }
            catch (Exception ex)
            {
                Trace.LogError("Failed to acquire window user name from HttpContext!", null);
                Trace.LogDebug(ex);
                return "";
            }
        }

        /// <summary>
        /// Queries the user's display name from the Active Directory
        /// </summary>
        /// <returns>User display name</returns>
        public string GetFriendlyNameFromUserPrincipal()
        {
            try
            {
                // The full name, domain prefix included, is used as the identity to search for in
                // the default domain context.
                string userName = HttpContext.Current.User.Identity.Name;

                using (PrincipalContext principalContext = new PrincipalContext(ContextType.Domain))
                using (UserPrincipal user = UserPrincipal.FindByIdentity(principalContext, userName))
                {
                    if (user != null)
                    {
                        string displayName = user.DisplayName;
                        // A null or whitespace-only display name counts as missing and gives the
                        // account name instead.
                        if (string.IsNullOrWhiteSpace(displayName))
                        {
                            return GetWindowsUserName();
                        }
                        else
                        {
                            return displayName;
                        }
                    }
                    else
                    {
                        return GetWindowsUserName();
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.LogError("Failed to acquire user friendly name from Active Directorty!", null);
                Trace.LogDebug(ex);
                // Any failure, such as no current HttpContext or an unreachable directory, still
                // ends in GetWindowsUserName, which never throws.
                return GetWindowsUserName();
            }
        }
    }
}
