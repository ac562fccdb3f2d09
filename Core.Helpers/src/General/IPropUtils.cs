using System.Linq.Expressions;

namespace Core.Helpers.General;

/// <summary>
/// Property names read from expressions.
/// </summary>
public interface IPropUtils
{
    string GetPropertyName<TPropertySource>(Expression<Func<TPropertySource, object>> expression);
}
