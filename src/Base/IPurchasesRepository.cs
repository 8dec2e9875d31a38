namespace Sellerix.Purchases.DAL.Repository.Base;

/// <summary>
/// Marks the repositories that AddPurchasesDal registers under their interfaces.
/// </summary>
public interface IPurchasesRepository
{
}
