namespace Core.Helpers.Automapper
{
    /// <summary>
    /// Where DataCache keeps its entries: a slower shared tier (Get/Set) and a fast local tier
    /// (GetFast/SetFast).
    /// </summary>
    public interface ICacheStrategy
    {
        T Get<T>(string key);
        Task<T> GetAsync<T>(string key);
        void Set<T>(string key, T value);
        Task SetAsync<T>(string key, T value);
        Task SetAsync<T>(string key, T value, long ttlMinutes);
        Task<string> GetAsStringAsync(string key);
        void Remove(string key);
        Task RemoveAsync(string key);
        void SetFast<T>(string key, T value);
        T GetFast<T>(string key);
    }
}
