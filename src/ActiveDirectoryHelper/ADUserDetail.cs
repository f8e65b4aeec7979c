namespace ActiveDirectoryHelper
{
    /// <summary>
    /// A group member; LoginName is its sAMAccountName.
    /// </summary>
    public class ADUserDetail
    {
        public string LoginName { get; set; }
    }
}
