/*
 * Maps one row of dbo.Purchases, with one property per column. The full constructor fills every
 * column except Id, which the database assigns on save, and Update changes a loaded row in place.
 */
using Sellerix.Purchases.Global.Common.Enums;

namespace Sellerix.Purchases.DAL.Models;

public class Purchase
{
    /// <summary>
    /// Leaves every field at its default: 0, null strings and Pending. The tests expect a purchase
    /// that CreateOrUpdate adds for an unknown id to look like this, apart from the fields it was
    /// given.
    /// </summary>
    public Purchase() { }

    public Purchase(long userId, short purchaseSystem, PurchaseStatusType status, string receipt, string transactionId, string response, string packageId, string packageInfo, float hardPrice, string price, int created)
    {
        UserId = userId;
        PurchaseSystem = purchaseSystem;
        Status = status;
        Receipt = receipt;
        TransactionId = transactionId;
        Response = response;
        PackageId = packageId;
        PackageInfo = packageInfo;
        HardPrice = hardPrice;
        Price = price;
        Created = created;
    }

    public long Id { get; set; }
    public long UserId { get; set; }
    public short PurchaseSystem { get; set; }
    public PurchaseStatusType Status { get; set; }
    public string Receipt { get; set; }
    public string TransactionId { get; set; }
    public string Response { get; set; }
    public string PackageId { get; set; }
    public string PackageInfo { get; set; }
    public float HardPrice { get; set; }
    public string Price { get; set; }
    public int Created { get; set; }

    /// <summary>
    /// A null argument leaves its field unchanged.
    /// </summary>
    public void Update(long? userId, short? purchaseSystem, PurchaseStatusType? status, string receipt, string transactionId, string response, string packageId, string packageInfo, float? hardPrice, string price, int? created)
    {
        // Because null means keep, Update cannot clear a string column: a null receipt keeps the
        // old receipt, while an empty string replaces it with "".
        UserId = userId ?? UserId;
        PurchaseSystem = purchaseSystem ?? PurchaseSystem;
        Status = status ?? Status;
        Receipt = receipt ?? Receipt;
        TransactionId = transactionId ?? TransactionId;
        Response = response ?? Response;
        PackageId = packageId ?? PackageId;
        PackageInfo = packageInfo ?? PackageInfo;
        HardPrice = hardPrice ?? HardPrice;
        Price = price ?? Price;
        Created = created ?? Created;
    }
}
