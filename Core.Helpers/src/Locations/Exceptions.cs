namespace Core.Helpers.Locations
{
    /// <summary>
    /// Raised for an invalid request; the message is a translation key.
    /// </summary>
    public class BadRequestException : Exception
    {
        public BadRequestException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Raised when a requested record does not exist.
    /// </summary>
    public class NotFoundException : Exception
    {
    }
}
