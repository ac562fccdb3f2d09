namespace Core.Helpers.ChainOfCustody
{
	/// <summary>
	/// The chain of custody of an item.
	/// </summary>
	public interface IItemChainOfCustodyGenerator
	{
	}
}
