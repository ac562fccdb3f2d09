/*
 * Reflection helpers: one reads a property's name from a lambda, the other lists the names of the
 * properties that carry a given attribute.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Collections.Generic;

namespace Core.Helpers.General;

public class PropUtils : IPropUtils
{
    public string GetPropertyName<TPropertySource>(Expression<Func<TPropertySource, object>> expression)
    {
        var expr = expression as LambdaExpression;
        MemberExpression memberExpr;
        // A value-type property such as x => x.Id with a long Id is boxed to object, so the body
        // is a Convert node that wraps the member access.
        if (expr.Body is UnaryExpression unaryExpr)
        {
            memberExpr = unaryExpr.Operand as MemberExpression;
        }
        else
        {
            memberExpr = expr.Body as MemberExpression;
        }

        // Returns null when the lambda is not a plain member access, and also for fields, as
        // checked below.
        if (memberExpr == null)
        {
            return null;
        }

        var result = memberExpr.Member as PropertyInfo;
        return result != null ? result.Name : null;
    }
    public List<string> GetPropertyNames<TClass, TAttr>() where TClass : class where TAttr : class
    {
        // Only public instance properties are scanned.
        var attrWithValues = typeof(TClass).GetProperties().Where(prop => prop.IsDefined(typeof(TAttr), false));
        return attrWithValues.Select(p => p.Name).ToList();
    }
}
