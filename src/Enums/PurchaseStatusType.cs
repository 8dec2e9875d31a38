/*
 * Purchase states, stored as smallint in the Status column.
 */
namespace Sellerix.Purchases.Global.Common.Enums;

public enum PurchaseStatusType : byte
{
    Pending = 0,
    Completed = 1,
    Refunded = 2,
}
