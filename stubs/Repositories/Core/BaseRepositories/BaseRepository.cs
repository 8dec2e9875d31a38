// Replacement for the base data-access library's repositories; no registry serves that library.
using System.Collections;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Sellerix.DAL.Repositories.Core.DbHelper;

namespace Sellerix.DAL.Repositories.Core.BaseRepositories;

/// <summary>
/// A repository is a query over its entity set.
/// </summary>
public abstract class BaseRepository<TEntity> : IQueryable<TEntity> where TEntity : class
{
    protected BaseRepository(BaseEntityContext context) => DbSet = context.Set<TEntity>();

    protected DbSet<TEntity> DbSet { get; }

    /// <summary>
    /// Only adds the entity to the context; nothing is saved.
    /// </summary>
    protected TEntity Add(TEntity entity)
    {
        DbSet.Add(entity);
        return entity;
    }

    /// <summary>
    /// Looks among the tracked and added entities first, so an entity added but not yet saved is found.
    /// </summary>
    protected TEntity FindOrCreate(Expression<Func<TEntity, bool>> byPk, Func<TEntity> createDefault) =>
        DbSet.Local.FirstOrDefault(byPk.Compile()) ?? DbSet.FirstOrDefault(byPk) ?? createDefault();

    protected async Task<TEntity> FindOrCreateAsync(Expression<Func<TEntity, bool>> byPk, Func<TEntity> createDefault,
        CancellationToken? cancellationToken) =>
        DbSet.Local.FirstOrDefault(byPk.Compile())
        ?? await DbSet.FirstOrDefaultAsync(byPk, cancellationToken ?? CancellationToken.None)
        ?? createDefault();

    public Type ElementType => ((IQueryable<TEntity>)DbSet).ElementType;
    public Expression Expression => ((IQueryable<TEntity>)DbSet).Expression;
    public IQueryProvider Provider => ((IQueryable<TEntity>)DbSet).Provider;
    public IEnumerator<TEntity> GetEnumerator() => ((IEnumerable<TEntity>)DbSet).GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public abstract class BaseRepository<TEntity, TKey>(BaseEntityContext context) : BaseRepository<TEntity>(context)
    where TEntity : class
{
    protected abstract TEntity CreateDefault(TKey key);

    protected abstract Expression<Func<TEntity, bool>> ByPk(TKey key);

    protected TEntity FindOrCreate(TKey key) => FindOrCreate(ByPk(key), () => CreateDefault(key));

    protected Task<TEntity> FindOrCreateAsync(TKey key, CancellationToken? cancellationToken) =>
        FindOrCreateAsync(ByPk(key), () => CreateDefault(key), cancellationToken);
}

public abstract class BaseRepository<TEntity, TKey1, TKey2>(BaseEntityContext context) : BaseRepository<TEntity>(context)
    where TEntity : class
{
    protected abstract TEntity CreateDefault(TKey1 key1, TKey2 key2);

    protected abstract Expression<Func<TEntity, bool>> ByPk(TKey1 key1, TKey2 key2);

    protected TEntity FindOrCreate(TKey1 key1, TKey2 key2) =>
        FindOrCreate(ByPk(key1, key2), () => CreateDefault(key1, key2));

    protected Task<TEntity> FindOrCreateAsync(TKey1 key1, TKey2 key2, CancellationToken? cancellationToken) =>
        FindOrCreateAsync(ByPk(key1, key2), () => CreateDefault(key1, key2), cancellationToken);
}
