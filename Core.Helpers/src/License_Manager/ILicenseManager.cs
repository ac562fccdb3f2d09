namespace Core.Helpers.License_Manager
{
    /// <summary>
    /// Upkeep of the licence seats that users hold.
    /// </summary>
    public interface ILicenseManager
    {
    }
}
