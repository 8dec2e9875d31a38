/*
 * Stores and reads settings as byte-keyed CustomSetting entries through the base repository's
 * DbSet. Create always adds a new entry. CreateOrUpdate and CreateOrUpdateAsync first find or
 * create the entry by key, then apply the value to it.
 */
using Sellerix.DAL.Repositories.BaseRepositories;
using Sellerix.DAL.Repositories.DbHelper;
using Sellerix.Purchases.DAL.Models;
using Sellerix.Purchases.DAL.Repository.Base;
using Sellerix.Purchases.Global.Common.Enums;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Sellerix.Purchases.DAL.Repository.NpgsqlEF.Repositories
{
    public class CustomSettingRepository : BaseRepository<CustomSetting, byte>, ICustomSettingRepository
    {
        public CustomSettingRepository(BaseEntityContext dbContext) : base(dbContext)
        {
        }

        public CustomSetting Create(byte key, string value) =>
            Add(new CustomSetting(key, value));

        /// <summary>
        /// Base-class hook that adds a setting holding only its key; unlike Create, it sets no
        /// value.
        /// </summary>
        protected override CustomSetting CreateDefault(byte key) =>
            Add(new CustomSetting(key));

        [System.Obsolete("Please use 'CreateOrUpdateAsync'")]
        public CustomSetting CreateOrUpdate(byte key, string value = null)
        {
            CustomSetting setting = FindOrCreate(key);
            setting.Update(value);
            return setting;
        }
        public async Task<CustomSetting> CreateOrUpdateAsync(byte key, string value = null, CancellationToken? cancellationToken = null)
        {
            // The value reaches Update even when it is left at its default of null.
            CustomSetting setting = await FindOrCreateAsync(key,cancellationToken);
            setting.Update(value);
            return setting;
        }

        private IQueryable<CustomSetting> QueryInternal(byte? key = null, string value = null)
        {
            IQueryable<CustomSetting> query = DbSet;

            // Each filter applies only when its argument is given, so with neither the query
            // covers the whole DbSet. A null value cannot be used to match entries whose Value is
            // null.
            if (key.HasValue)
            {
                query = query.Where(entry => entry.Key == key.Value);
            }

            if (value != null)
            {
                query = query.Where(entry => entry.Value == value);
            }

            return query;
        }

        [System.Obsolete("Please move all query logic to partial Repository file")]
        public IQueryable<CustomSetting> Query(byte? key = null, string value = null) =>
            QueryInternal(key, value);

        /// <summary>
        /// Kept as an Expression so the key match can be translated into the database query.
        /// </summary>
        protected override Expression<System.Func<CustomSetting, bool>> ByPk(byte key) =>
            x => x.Key == key;

        /// <summary>
        /// Keys are cast without checking, so a stored key with no matching CustomSettingsType
        /// member still appears as a numeric enum value. ToDictionary throws if a key repeats.
        /// </summary>
        public Dictionary<CustomSettingsType, string> GetDictionary() =>
            this.ToDictionary(x => (CustomSettingsType)x.Key, x => x.Value);
    }
}
