// Stand-in for a Windows sign-in through IIS, which these machines lack: an authenticated
// DOMAIN\user identity for the example and the tests to put into HttpContext.Current.User and the
// Web API request context. Mono's own identities carry Unix names without a domain.
using System;
using System.Security.Principal;

namespace Stubs
{
    public class DomainIdentity : WindowsIdentity
    {
        private readonly string _name;

        public DomainIdentity(string domainUserName) : base(IntPtr.Zero, "Negotiate", WindowsAccountType.Normal, true)
        {
            _name = domainUserName;
        }

        public override string Name
        {
            get { return _name; }
        }
    }
}
