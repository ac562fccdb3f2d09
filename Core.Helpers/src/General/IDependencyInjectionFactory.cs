namespace Core.Helpers.General;

/// <summary>
/// Resolves services from the host's service provider; the host hands it in.
/// </summary>
public interface IDependencyInjectionFactory
{
    T GetService<T>();
}
