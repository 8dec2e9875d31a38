/*
 * Stores and looks up subscription purchase rows keyed by the pair of user id and purchase id,
 * built on a generic base repository over the Npgsql EF context. Create adds a new row outright.
 * The create-or-update methods get or create the row for the key pair through the base class, then
 * apply the expiry and purchase to it. Queries stack optional equality filters on the entity set.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Sellerix.DAL.Repositories.Core.BaseRepositories;
using Sellerix.Purchases.DAL.Models;
using Sellerix.Purchases.DAL.Repository.NpgsqlEF.DBHelpers;

namespace Sellerix.Purchases.DAL.Repository.NpgsqlEF.Repositories
{
	public class SubsriptionPurchaseRepository
		: BaseRepository<SubsriptionPurchase, long, long>, ISubsriptionPurchaseRepository
	{
		public SubsriptionPurchaseRepository(NpgsqlEFContext dbContext)
			: base(dbContext)
		{
		}

		/// <summary>
		/// Adds a new entity without checking whether a row for this user and purchase pair already
		/// exists.
		/// </summary>
		public SubsriptionPurchase Create(long userId, long purchaseId, int expiredAt, Purchase? purchase = null)
			=> base.Add(new SubsriptionPurchase(userId, purchaseId, expiredAt, purchase));

		/// <summary>
		/// Builds an entity from the two key values alone, without an expiry or purchase.
		/// </summary>
		protected override SubsriptionPurchase CreateDefault(long userId, long purchaseId)
			=> base.Add(new SubsriptionPurchase(userId, purchaseId));

		[Obsolete("Please use 'CreateOrUpdateAsync'")]
		public SubsriptionPurchase CreateOrUpdate(long userId, long purchaseId, int? expiredAt = null,
			Purchase? purchase = null)
		{
			var entry = base.FindOrCreate(userId, purchaseId);
			entry.Update(expiredAt, purchase);
			return entry;
		}

		public async Task<SubsriptionPurchase> CreateOrUpdateAsync(long userId, long purchaseId, int? expiredAt = null,
			Purchase? purchase = null, CancellationToken? cancellationToken = null)
		{
			// The entry is returned after Update, so callers see the changed values. Nothing here
			// saves the context.
			var entry = await base.FindOrCreateAsync(userId, purchaseId, cancellationToken);
			entry.Update(expiredAt, purchase);
			return entry;
		}

		/// <summary>
		/// Each non-null argument adds one equality filter, and the filters combine as AND. With
		/// all three null, the whole set is returned. For userId 5 with the rest null, only rows
		/// whose UserId is 5 match.
		/// </summary>
		private IQueryable<SubsriptionPurchase> QueryInternal(long? userId = null, long? purchaseId = null,
			int? expiredAt = null)
		{
			IQueryable<SubsriptionPurchase> query = DbSet;

			if (userId is not null)
			{
				query = query.Where(entry => entry.UserId == userId.Value);
			}

			if (purchaseId is not null)
			{
				query = query.Where(entry => entry.PurchaseId == purchaseId.Value);
			}

			if (expiredAt is not null)
			{
				query = query.Where(entry => entry.ExpiredAt == expiredAt.Value);
			}

			return query;
		}

		[Obsolete("Please move all query logic to partial Repository file")]
		public IQueryable<SubsriptionPurchase> Query(long? userId = null, long? purchaseId = null, int? expiredAt = null)
			=> QueryInternal(userId, purchaseId, expiredAt);

		// ReSharper disable once EntityFramework.UnsupportedServerSideFunctionCall
		protected override Expression<Func<SubsriptionPurchase, bool>> ByPk(
			long userId, long purchaseId)
			=> x => x.UserId == userId && x.PurchaseId == purchaseId;
	}
}
