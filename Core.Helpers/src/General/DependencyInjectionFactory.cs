namespace Core.Helpers.General;

/// <summary>
/// Resolves services from the host's service provider. An unregistered service gives null.
/// </summary>
public class DependencyInjectionFactory : IDependencyInjectionFactory
{
    private readonly IServiceProvider _serviceProvider;

    public DependencyInjectionFactory(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public T GetService<T>()
    {
        return (T)_serviceProvider.GetService(typeof(T));
    }
}
