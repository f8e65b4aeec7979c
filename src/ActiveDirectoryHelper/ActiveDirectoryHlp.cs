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
                using (DirectoryEntry group = this.Find("group", "sAMAccountName", groupName))
                {
                    foreach (object member in group.Properties["member"])
                    {
                        using (DirectoryEntry user = this.Find("user", "distinguishedName", member.ToString()))
                        {
                            users.Add(new ADUserDetail() { LoginName = user.Properties["sAMAccountName"].Value.ToString() });
                        }
                    }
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
                using (DirectoryEntry group = this.Find("group", "sAMAccountName", groupName))
                {
                    change(group.Properties["member"], this.GetDistinguishedName(userLogin));
                    group.CommitChanges();
                }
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

        private string GetDistinguishedName(string userLogin)
        {
            using (DirectoryEntry user = this.Find("user", "sAMAccountName", userLogin))
            {
                return user.Properties["distinguishedName"].Value.ToString();
            }
        }

        private DirectoryEntry Find(string objectClass, string attribute, string value)
        {
            using (DirectoryEntry root = this.Bind(ConfigurationManager.AppSettings["LDAPPath"]))
            using (DirectorySearcher searcher = new DirectorySearcher(root, string.Format("(&(objectClass={0})({1}={2}))", objectClass, attribute, value)))
            {
                SearchResult result = searcher.FindOne();
                if (result == null)
                {
                    throw new ArgumentException(string.Format("{0} not found: {1}", objectClass, value));
                }
                return this.Bind(result.Path);
            }
        }

        private DirectoryEntry Bind(string path)
        {
            return this._user == null ? new DirectoryEntry(path) : new DirectoryEntry(path, this._user, this._password);
        }
    }
}
