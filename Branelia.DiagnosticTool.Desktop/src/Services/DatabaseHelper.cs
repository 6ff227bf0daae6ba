/*
 * Provides generic persistence for entities that have an Id. Save looks up an existing row by Id
 * and either copies the item's values onto it or adds the item, then commits. Save works on a
 * context the caller owns, while GetById opens and disposes its own context.
 */
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using System;
using System.Linq;

namespace Branelia.DiagnosticTool.Desktop.Services
{
    public class DatabaseHelper
    {
       
        public DatabaseHelper()
        {

        }

        public T Save<T>(T item, SDTContext context) where T : class, IBaseEntity
        {
            try
            {
                var check = DoesExist<T>(context, item);

                if (check != null)
                {
                    // SetValues copies the item's scalar values onto the tracked entity, so that
                    // instance is updated, while item stays untracked.
                    context.Entry(check).CurrentValues.SetValues(item);
                }
                else
                {
                    context.Set<T>().Add(item);

                }
                context.SaveChanges();

                return item;

            }
            catch (Exception ex)
            {
                Serilog.Log.Logger.Error(ex, "datanbase error");
                throw;
            }

        }

        private T? DoesExist<T>(SDTContext context,T item) where T : class, IBaseEntity
        {
            // Find uses item.Id as the key value and checks already-tracked entities before
            // querying the database.
            return context.Set<T>().Find(item.Id);
        }

        public T? GetById<T>(int id) where T : class, IBaseEntity
        {
            using (var context = new SDTContext())
            {
                // The context is disposed on return, so the entity that comes back is no longer
                // tracked.
                return context.Set<T>().FirstOrDefault(t => t.Id == id);
            }
            
        }


    }
}
