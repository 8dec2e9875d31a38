// Replacement for the base data-access library's context contract; no registry serves that library.
namespace Sellerix.DAL.Repositories.Core.DbHelper;

public interface IEFDbContext
{
}
