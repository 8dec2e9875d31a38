namespace Sellerix.Purchases.DAL.Repository.Base;

/// <summary>
/// Saves the changes that the repositories of one scope made.
/// </summary>
public interface IPurchaseUnitOfWork
{
    int SaveChanges();

    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
