namespace Core.Db.Models
{
    /// <summary>
    /// A person as PersonBase.Build makes it.
    /// </summary>
    public class Person : PersonBase
    {
    }
}
