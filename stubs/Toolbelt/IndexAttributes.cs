// Stand-in for the Toolbelt.EntityFrameworkCore.IndexAttribute package, which the NuGet feed here does not serve.
// Only the constructors and properties that the Core.Db models use; the attributes carry index metadata for
// the model and do nothing on their own.
namespace Toolbelt.ComponentModel.DataAnnotations.Schema
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class IndexAttribute : Attribute
    {
        public IndexAttribute(string name = "", int order = 0)
        {
            Name = name;
            Order = order;
        }

        public string Name { get; }
        public int Order { get; }
        public bool IsUnique { get; set; }
    }
}

namespace Toolbelt.ComponentModel.DataAnnotations.Schema.V5
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class IndexColumnAttribute : Attribute
    {
        public IndexColumnAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
