namespace Core.Helpers.ErrorHelpers
{
    /// <summary>
    /// An error whose message may be shown to the user, with a translation key.
    /// </summary>
    public class FriendlyException : Exception
    {
        public string TranslationKey { get; }

        public FriendlyException(string message, string translationKey) : base(message)
        {
            TranslationKey = translationKey;
        }
    }
}
