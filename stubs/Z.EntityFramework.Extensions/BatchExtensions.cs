// Stand-in for Z.EntityFramework.Extensions (not served by NuGet): the single, bulk and
// from-query operations the till calls on its DbSets and queries, done through plain EF6
// (load, change, SaveChanges) instead of server-side batches. It lies in the global namespace
// because its callers reach it through different imports (DbCashManager, System.Data.Entity).
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

public static class BatchExtensions
{
    /// <summary>Inserts the entity at once and leaves it untracked, with its generated key.</summary>
    public static void SingleInsert<T>(this DbSet<T> set, T entity) where T : class
    {
        BulkInsert(set, new[] { entity });
    }

    public static void BulkInsert<T>(this DbSet<T> set, IEnumerable<T> entities) where T : class
    {
        var db = ContextOf(set);
        var list = entities.ToList();
        set.AddRange(list);
        db.SaveChanges();
        list.ForEach(e => db.Entry(e).State = EntityState.Detached);
    }

    /// <summary>Updates the row with the entity's key, or inserts it when there is none.</summary>
    public static void SingleMerge<T>(this DbSet<T> set, T entity) where T : class
    {
        BulkMerge(set, new[] { entity });
    }

    public static void BulkMerge<T>(this DbSet<T> set, IEnumerable<T> entities) where T : class
    {
        var db = ContextOf(set);
        var added = new List<T>();
        foreach (var entity in entities)
        {
            var existing = set.Find(KeyOf(db, entity));
            if (existing == null)
            {
                set.Add(entity);
                added.Add(entity);
            }
            else
            {
                db.Entry(existing).CurrentValues.SetValues(entity);
            }
        }
        db.SaveChanges();
        added.ForEach(e => db.Entry(e).State = EntityState.Detached);
    }

    /// <summary>Applies the member assignments of <paramref name="update"/> to every row of the query.</summary>
    public static int UpdateFromQuery<T>(this IQueryable<T> query, Expression<Func<T, T>> update) where T : class
    {
        var db = ContextOf(query);
        var bindings = ((MemberInitExpression)update.Body).Bindings.Cast<MemberAssignment>()
            .Select(b => (Property: (PropertyInfo)b.Member, Value: Expression.Lambda<Func<T, object>>(Expression.Convert(b.Expression, typeof(object)), update.Parameters).Compile()))
            .ToList();
        var rows = Tracked(db, query);
        foreach (var row in rows)
        {
            foreach (var binding in bindings)
            {
                binding.Property.SetValue(row, binding.Value(row));
            }
        }
        db.SaveChanges();
        return rows.Count;
    }

    public static int DeleteFromQuery<T>(this IQueryable<T> query) where T : class
    {
        var db = ContextOf(query);
        var rows = Tracked(db, query);
        db.Set<T>().RemoveRange(rows);
        db.SaveChanges();
        return rows.Count;
    }

    // Rows of the query as entities tracked by the context, also when the query is AsNoTracking.
    private static List<T> Tracked<T>(DbContext db, IQueryable<T> query) where T : class
    {
        return query.ToList().Select(row => db.Set<T>().Find(KeyOf(db, row))).ToList();
    }

    private static object[] KeyOf<T>(DbContext db, T entity) where T : class
    {
        var objectContext = ((IObjectContextAdapter)db).ObjectContext;
        var entitySet = objectContext.CreateObjectSet<T>().EntitySet;
        return entitySet.ElementType.KeyMembers.Select(k => typeof(T).GetProperty(k.Name).GetValue(entity)).ToArray();
    }

    private static DbContext ContextOf(IQueryable query)
    {
        var provider = query.Provider;
        var internalContext = provider.GetType().GetField("_internalContext", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(provider);
        return (DbContext)internalContext.GetType().GetProperty("Owner").GetValue(internalContext);
    }
}
