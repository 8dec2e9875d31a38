/*
 * Store platforms, cast to short for the PurchaseSystem column.
 */
namespace Sellerix.Purchases.Global.Common.Enums;

public enum PurchaseSystemType : short
{
    GooglePlay = 1,
    AppStore = 2,
}
