/*
 * Provides a DbContext extension that tells whether an entity is currently tracked by that
 * context.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Validation;

namespace ZENRITIX.Data
{
    public static class Extensions
    {
        //see http://stackoverflow.com/questions/26337564/entity-framework-ef-check-if-current-context-tracked-entity - for more
        public static bool IsAttachedTo(this DbContext context, object entity)
        {
            try
            {
                return context.Entry(entity).State != EntityState.Detached;
            }
            catch (Exception)
            {
                // Any exception thrown by Entry or by reading State is reported as not attached
                // instead of being passed on.
                return false;
            }
        }
    }
}
