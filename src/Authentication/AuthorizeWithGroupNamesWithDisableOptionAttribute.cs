/*
 * Adds an on/off switch to the group-name authorization attribute. The switch is read from app
 * settings once, in the constructor. When the named setting is "true", "yes" or "1", in any letter
 * case, every authorization check is skipped. Any other value, a missing key or a configuration
 * read failure leaves the base check in force.
 */
using System;
using System.Configuration;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Security.Principal;
using System.Web.Http;
using System.Web.Http.Controllers;


namespace Enterprise.ServiceCommon.Authentication
{
public class AuthorizeWithGroupNamesWithDisableOptionAttribute : AuthorizeWithGroupNamesAttribute
{
    private bool _DisableAuthorizationForTestingRoutes;

    private readonly string[] _DisableAuthorizationTrueValues = { "true", "yes", "1" };

    public AuthorizeWithGroupNamesWithDisableOptionAttribute(string appSettingName, string disableSettingName) : base(appSettingName)
    {
        this._DisableAuthorizationForTestingRoutes = this.getDisableAuthorizationForTestingRoutes(disableSettingName);
    }

    private bool getDisableAuthorizationForTestingRoutes(string disableSettingName)
    {
        String _valueFromConfig = "false";

        // A read failure is swallowed and keeps the "false" default. A missing key gives null,
        // which matches no accepted value.
        try
        {
            _valueFromConfig = ConfigurationManager.AppSettings[disableSettingName];
        }
        catch { }

        return this._DisableAuthorizationTrueValues.Any(e => e.Equals(_valueFromConfig, StringComparison.InvariantCultureIgnoreCase));

    }

    public override void OnAuthorization(HttpActionContext context)
    {
        // The flag is set only in the constructor, so a later change to the setting does not
        // affect an existing attribute instance.
        if (this._DisableAuthorizationForTestingRoutes)
        {
            return;
        }

        base.OnAuthorization(context);
    }

}
}
