/*
 * Returns the member name from a lambda such as () => count, which gives "count", or an empty
 * string when the expression is null.
 */
using System;
using System.Linq.Expressions;

namespace SafeGuard.OutlookPlugin
{
    internal class Parameter
    {
        private Parameter()
        {
        }


        public static string GetName<T>(Expression<Func<T>> expression)
        {
            // A body that is not a member access, such as () => 1, throws InvalidCastException.
            return expression != null ? ((MemberExpression)expression.Body).Member.Name : string.Empty;
        }
    }
}
