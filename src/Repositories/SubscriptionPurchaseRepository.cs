/*
 * Keeps subscription purchase rows keyed by a user id and a purchase id, on top of an Entity
 * Framework set. Query builds filtered database queries, while QueryAdded applies the same filters
 * to the entities returned by Context.Added. FindAll checks those pending entities first and the
 * database second. FindOrCreate and CreateOrUpdate build on that lookup. No method here saves
 * changes, so that is left to whoever owns the context.
 */
using Sellerix.DAL.Repositories;
using Sellerix.Purchases.DAL.Models;
using Sellerix.Purchases.DAL.Repository;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Sellerix.Purchases.DAL.Repository.NpgsqlEF.Repositories
{
    public class SubscriptionPurchaseRepository : BaseRepository<SubscriptionPurchase>, ISubscriptionPurchaseRepository
    {
        #region Check

        /// <summary>
        /// These checks go through Query only, so an entity added but not yet saved is not counted
        /// or seen.
        /// </summary>
        public bool Any(long userId, long purchaseId)
            => Query(userId, purchaseId).Any();
        /// <summary>
        /// A null token is replaced with CancellationToken.None, so the async query always receives
        /// a token.
        /// </summary>
        public Task<bool> AnyAsync(long userId, long purchaseId, CancellationToken? cancellationToken = null) 
            => Query(userId, purchaseId).AnyAsync(cancellationToken ?? CancellationToken.None);
        public int Count(long userId, long purchaseId)
            => Query(userId, purchaseId).Count();
        public Task<int> CountAsync(long userId, long purchaseId, CancellationToken? cancellationToken = null) 
            => Query(userId, purchaseId).CountAsync(cancellationToken ?? CancellationToken.None);

        /// <summary>
        /// With no filters, Query returns the whole set, so this counts every stored row regardless
        /// of user or purchase.
        /// </summary>
        public int Count()
            => Query().Count();
        public Task<int> CountAsync(CancellationToken? cancellationToken = null)
            => Query().CountAsync(cancellationToken ?? CancellationToken.None);

        #endregion

        #region Actions

        /// <summary>
        /// This only registers the entity with the set, and it is written on the next save.
        /// </summary>
        public SubscriptionPurchase Add(SubscriptionPurchase entry)
            => DbSet.Add(entry);
        public void AddRange(IEnumerable<SubscriptionPurchase> entries)
            => DbSet.AddRange(entries);

        public SubscriptionPurchase Create(
            long userId,
            long purchaseId,
            int expiredAt,
            Purchase purchase = null)
            => Add(new SubscriptionPurchase(userId, purchaseId, expiredAt, purchase));

        public SubscriptionPurchase CreateDefault(long userId, long purchaseId)
            => Add(new SubscriptionPurchase(userId, purchaseId));

        /// <summary>
        /// FindOrCreate goes through FindAll, so a second call for the same pair before saving
        /// updates the pending entity instead of adding a duplicate.
        /// </summary>
        public SubscriptionPurchase CreateOrUpdate(
            long userId,
            long purchaseId,
            int? expiredAt = null,
            Purchase purchase = null)
        {
            var entry = FindOrCreate(userId, purchaseId);

            entry.Update(expiredAt, purchase);

            return entry;
        }

        public SubscriptionPurchase Find(long userId, long purchaseId)
            => Query(userId, purchaseId).FirstOrDefault();
        public Task<SubscriptionPurchase> FindAsync(long userId, long purchaseId, CancellationToken? cancellationToken = null)
            => Query(userId, purchaseId).FirstOrDefaultAsync(cancellationToken ?? CancellationToken.None);
        public SubscriptionPurchase FindAdded(long userId, long purchaseId)
            => QueryAdded(userId, purchaseId).FirstOrDefault();
        /// <summary>
        /// Pending entities win over stored ones, and the result is null only when neither source
        /// has the pair.
        /// </summary>
        public SubscriptionPurchase FindAll(long userId, long purchaseId)
            => FindAdded(userId, purchaseId) ?? Find(userId, purchaseId);

        public SubscriptionPurchase FindOrCreate(long userId, long purchaseId)
            => FindAll(userId, purchaseId) ?? CreateDefault(userId, purchaseId);

        /// <summary>
        /// Each non-null argument adds an equality filter, and a null argument adds none. For
        /// example, Query(7) yields rows with UserId 7 for any purchase and expiry.
        /// </summary>
        public IQueryable<SubscriptionPurchase> Query(
            long? userId = null,
            long? purchaseId = null,
            int? expiredAt = null)
        {
            var query = DbSet as IQueryable<SubscriptionPurchase>;

            if (userId.HasValue)
                query = query
                    .Where(entry => entry.UserId == userId.Value);

            if (purchaseId.HasValue)
                query = query
                    .Where(entry => entry.PurchaseId == purchaseId.Value);

            if (expiredAt.HasValue)
                query = query
                    .Where(entry => entry.ExpiredAt == expiredAt.Value);

            return query;
        }

        /// <summary>
        /// The same filters run in memory over the entities returned by Context.Added, which covers
        /// entities that Query's database side does not see.
        /// </summary>
        public IEnumerable<SubscriptionPurchase> QueryAdded(long? userId = null,
            long? purchaseId = null,
            int? expiredAt = null)
        {
            var query = Context.Added<SubscriptionPurchase>().Select(entry => entry.Entity);

            if (userId.HasValue)
                query = query
                    .Where(entry => entry.UserId == userId.Value);

            if (purchaseId.HasValue)
                query = query
                    .Where(entry => entry.PurchaseId == purchaseId.Value);

            if (expiredAt.HasValue)
                query = query
                    .Where(entry => entry.ExpiredAt == expiredAt.Value);

            return query;
        }

        /// <summary>
        /// The lookup uses Find, so a pair held only as a pending addition is not found. In that
        /// case null flows through to the next overload.
        /// </summary>
        public SubscriptionPurchase Remove(long userId, long purchaseId)
        {
            var entry = Find(userId, purchaseId);

            return Remove(entry);
        }
        /// <summary>
        /// A null entry returns null without touching the set, which keeps removal of a missing
        /// pair harmless.
        /// </summary>
        public SubscriptionPurchase Remove(SubscriptionPurchase entry)
            => entry is null ? null : DbSet.Remove(entry);
        public IEnumerable<SubscriptionPurchase> Remove(IEnumerable<SubscriptionPurchase> entries)
            => entries is null ? null : DbSet.RemoveRange(entries);

        #endregion
    }
}
