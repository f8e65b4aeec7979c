using System;
using System.Collections.Generic;
using System.Configuration;
using System.DirectoryServices;

namespace ActiveDirectoryHelper
{
    /// <summary>
    /// Reads and changes group membership under the configured LDAPPath. Users and groups are found
    /// by sAMAccountName; a group's member attribute holds distinguished names. Each call binds anew,
    /// as the process's identity or with the credentials given.
    /// </summary>
    /// <remarks>
    /// Searchers and entries are left to the collector: under Mono, closing an LDAP connection races
    /// with its reader thread and can end the process. App.config's legacyUnhandledExceptionPolicy
    /// keeps a close that fails on the finalizer thread from doing so.
    /// </remarks>
    public class ActiveDirectoryHlp
    {
        private readonly string _user;

        private readonly string _password;

        public ActiveDirectoryHlp()
        {
        }

        public ActiveDirectoryHlp(string user, string password)
        {
            this._user = user;
            this._password = password;
        }

        public List<ADUserDetail> GetUserFromGroup(string groupName)
        {
            List<ADUserDetail> users = new List<ADUserDetail>();
            try
            {
                foreach (object member in this.Find("group", "sAMAccountName", groupName).GetDirectoryEntry().Properties["member"])
                {
                    users.Add(new ADUserDetail() { LoginName = this.Find("user", "distinguishedName", member.ToString()).Properties["sAMAccountName"][0].ToString() });
                }
            }
            catch (Exception exception)
            {
                throw ActiveDirectoryHlp.Failed("GetUserFromGroup", groupName, exception);
            }
            return users;
        }

        public void AddUserToGroup(string userLogin, string groupName)
        {
            this.ChangeMembers("AddUserToGroup", userLogin, groupName, (members, dn) => members.Add(dn));
        }

        public void RemoveUserToGroup(string userLogin, string groupName)
        {
            this.ChangeMembers("RemoveUserToGroup", userLogin, groupName, (members, dn) => members.Remove(dn));
        }

        private void ChangeMembers(string action, string userLogin, string groupName, Action<PropertyValueCollection, string> change)
        {
            try
            {
                DirectoryEntry group = this.Find("group", "sAMAccountName", groupName).GetDirectoryEntry();
                change(group.Properties["member"], this.Find("user", "sAMAccountName", userLogin).Properties["distinguishedName"][0].ToString());
                group.CommitChanges();
            }
            catch (Exception exception)
            {
                throw ActiveDirectoryHlp.Failed(action, string.Concat(userLogin, " ", groupName), exception);
            }
        }

        /// <summary>
        /// Errors leave with the directory's own exception as InnerException, which the callers log.
        /// </summary>
        private static Exception Failed(string action, string target, Exception exception)
        {
            return new Exception(string.Format("{0} {1}: {2}", action, target, exception.Message), exception);
        }

        private SearchResult Find(string objectClass, string attribute, string value)
        {
            string path = ConfigurationManager.AppSettings["LDAPPath"];
            DirectoryEntry root = this._user == null ? new DirectoryEntry(path) : new DirectoryEntry(path, this._user, this._password);
            SearchResult result = new DirectorySearcher(root, string.Format("(&(objectClass={0})({1}={2}))", objectClass, attribute, value)).FindOne();
            if (result == null)
            {
                throw new ArgumentException(string.Format("{0} not found: {1}", objectClass, value));
            }
            return result;
        }
    }
}
