// Replacement for the base data-access library's context; no registry serves that library.
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Sellerix.DAL.Repositories.Core.DbHelper;

public abstract class BaseEntityContext(DbContextOptions options, ILogger logger) : DbContext(options), IEFDbContext
{
    /// <summary>
    /// Turns named values into the provider's parameters for <see cref="ExecuteSqlCommand"/>.
    /// </summary>
    protected abstract object[] CreateParameters(Dictionary<string, object> dictionary);

    /// <summary>
    /// Runs a statement whose placeholders are the dictionary's keys and returns the rows affected.
    /// </summary>
    public int ExecuteSqlCommand(string sql, Dictionary<string, object> parameters)
    {
        logger.LogDebug("Executing {Sql}", sql);
        return Database.ExecuteSqlRaw(sql, CreateParameters(parameters));
    }
}
