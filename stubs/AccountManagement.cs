// Stand-in for System.DirectoryServices.AccountManagement and the Active Directory behind it, which
// these machines lack. The directory is Directory.xml in the application's base folder:
// <Directory Domain="CORP"><User Name="..." DisplayName="..." Sid="..."/><Group Name="..." Sid="..." Members="name,name"/></Directory>
// Only the members that Enterprise.ServiceCommon calls are here.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Xml.Linq;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Domain = 1
    }

    public class PrincipalContext : IDisposable
    {
        internal XElement Directory { get; private set; }

        public PrincipalContext(ContextType contextType) : this(contextType, null)
        {
        }

        /// <summary>
        /// A name other than the directory's domain fails as an unreachable domain controller does.
        /// </summary>
        public PrincipalContext(ContextType contextType, string name)
        {
            Directory = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Directory.xml"));
            if (name != null && !IsOwnDomain(name))
            {
                throw new InvalidOperationException("The server could not be contacted: no domain controller for " + name);
            }
        }

        /// <summary>
        /// Lets go of the directory, as the real context closes its connection.
        /// </summary>
        public void Dispose()
        {
            Directory = null;
        }

        private bool IsOwnDomain(string domainName)
        {
            return string.Equals(domainName, (string)Directory.Attribute("Domain"), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Takes name or DOMAIN\name; null where the directory has none.
        /// </summary>
        internal Principal Find(string identityValue)
        {
            int index = identityValue.IndexOf('\\');
            if (index >= 0 && !IsOwnDomain(identityValue.Substring(0, index)))
            {
                return null;
            }

            string name = identityValue.Substring(index + 1);
            XElement entry = Directory.Elements().FirstOrDefault(e => string.Equals((string)e.Attribute("Name"), name, StringComparison.OrdinalIgnoreCase));
            if (entry == null)
            {
                return null;
            }
            return entry.Name == "Group" ? (Principal)new GroupPrincipal(this, entry) : new UserPrincipal(this, entry);
        }
    }

    public abstract class Principal : IDisposable
    {
        protected PrincipalContext Context { get; private set; }
        protected XElement Entry { get; private set; }

        internal Principal(PrincipalContext context, XElement entry)
        {
            Context = context;
            Entry = entry;
        }

        public string Name
        {
            get { return (string)Entry.Attribute("Name"); }
        }

        public SecurityIdentifier Sid
        {
            get { return new SecurityIdentifier((string)Entry.Attribute("Sid")); }
        }

        /// <summary>
        /// The groups that list this principal, one level only.
        /// </summary>
        public PrincipalSearchResult<Principal> GetGroups()
        {
            return new PrincipalSearchResult<Principal>(Context.Directory.Elements("Group")
                .Where(g => Members(g).Contains(Name, StringComparer.OrdinalIgnoreCase))
                .Select(g => new GroupPrincipal(Context, g)));
        }

        public void Dispose()
        {
        }

        protected static IEnumerable<string> Members(XElement group)
        {
            return ((string)group.Attribute("Members") ?? "").Split(',').Select(m => m.Trim());
        }
    }

    public class UserPrincipal : Principal
    {
        internal UserPrincipal(PrincipalContext context, XElement entry) : base(context, entry)
        {
        }

        public string DisplayName
        {
            get { return (string)Entry.Attribute("DisplayName"); }
        }

        public static UserPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            return context.Find(identityValue) as UserPrincipal;
        }
    }

    public class GroupPrincipal : Principal
    {
        internal GroupPrincipal(PrincipalContext context, XElement entry) : base(context, entry)
        {
        }

        public static GroupPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            return context.Find(identityValue) as GroupPrincipal;
        }

        /// <summary>
        /// The principals that this group lists, one level only.
        /// </summary>
        public PrincipalSearchResult<Principal> GetMembers()
        {
            return new PrincipalSearchResult<Principal>(Members(Entry).Select(Context.Find).Where(p => p != null));
        }
    }

    public class PrincipalSearchResult<T> : IEnumerable<T>, IDisposable
    {
        private readonly List<T> _results;

        internal PrincipalSearchResult(IEnumerable<T> results)
        {
            _results = results.ToList();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _results.GetEnumerator();
        }

        public void Dispose()
        {
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
