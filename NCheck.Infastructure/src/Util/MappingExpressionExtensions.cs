/*
 * Provides a chainable AutoMapper extension that sets Ignore on every destination member and
 * returns the same expression.
 */
using AutoMapper;

namespace NCheck.Infastructure.Util
{
    public static class MappingExpressionExtensions
    {
        public static IMappingExpression<TSource, TDest> IgnoreAllUnmapped<TSource, TDest>(this IMappingExpression<TSource, TDest> expression)
        {
            expression.ForAllMembers(opt => opt.Ignore());
            return expression;
        }
    }
}
