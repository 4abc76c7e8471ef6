// Small working replacement for the settings root reader's WindowsIdentityWrapper: only the members
// that Enterprise.ServiceCommon calls. A null identity is allowed until a member is read.
using System.Security.Principal;

namespace Zentevik.GALNENIA.SpeechExec.Common.Utility
{
    public class WindowsIdentityWrapper
    {
        private readonly WindowsIdentity _identity;

        public WindowsIdentityWrapper(WindowsIdentity identity)
        {
            _identity = identity;
        }

        public string AuthenticationType
        {
            get { return _identity.AuthenticationType; }
        }

        public bool IsAuthenticated
        {
            get { return _identity.IsAuthenticated; }
        }
    }
}
