/*
 * Maps one dbo.SubsriptionPurchases row, keyed by user and purchase, with an expiry and an
 * optional link to its Purchase.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Sellerix.Purchases.DAL.Models;

public class SubsriptionPurchase
{
    public SubsriptionPurchase(long userId, long purchaseId, int expiredAt, Purchase purchase = null)
        : this(userId, purchaseId)
    {
        ExpiredAt = expiredAt;
        Purchase = purchase;
    }

    public SubsriptionPurchase(long userId, long purchaseId)
    {
        UserId = userId;
        PurchaseId = purchaseId;
    }

    [Column(Order = 0)]
    public long UserId { get; set; }

    [Column(Order = 1)]
    public long PurchaseId { get; set; }

    public int ExpiredAt { get; set; }

    /// <summary>
    /// When this link is set, saving writes the linked purchase's id into PurchaseId, as SetupTests
    /// shows by passing purchase id 0.
    /// </summary>
    public Purchase Purchase { get; set; }

    /// <summary>
    /// A null argument leaves its field unchanged.
    /// </summary>
    public void Update(int? expiredAt, Purchase purchase)
    {
        ExpiredAt = expiredAt ?? ExpiredAt;
        Purchase = purchase ?? Purchase;
    }
}
