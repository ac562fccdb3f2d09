namespace Core.Helpers.Permissions
{
    /// <summary>
    /// Case-level permissions helper; holds the CLP status an entity check returns.
    /// </summary>
    public class CaseLevelPermissionsHelper
    {
        /// <summary>
        /// Whether a user may reach an entity under case-level permissions.
        /// </summary>
        public enum EntityCLPStatus
        {
            Available,
            NotAvailable
        }
    }
}
