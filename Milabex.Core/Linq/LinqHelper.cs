using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Milabex.Linq
{
    public static class LinqHelper
    {
        /// <summary>The property that an expression such as <c>() =&gt; Position</c> reads.</summary>
        public static PropertyInfo GetPropertyFromExpression<T>(Expression<Func<T>> expression)
        {
            Expression body = expression.Body;
            if (body is UnaryExpression unary)
                body = unary.Operand;
            var member = body as MemberExpression;
            var property = member == null ? null : member.Member as PropertyInfo;
            if (property == null)
                throw new ArgumentException("The expression does not read a property.", "expression");
            return property;
        }
    }
}
