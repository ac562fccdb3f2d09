namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// A transaction request: the transaction, its signature data and container options.
/// </summary>
public class TransactionViewModel<T>
{
    public T Transaction { get; set; }
    public string Sigdata { get; set; }
    public bool UseLastLocation { get; set; }
    public List<long> ContainerIds { get; set; }
}
