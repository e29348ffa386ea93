// Stand-in for the billing service: it keeps what the shop set up and answers every purchase unpaid,
// unless a test's own call lets the next one succeed.
using System;
using UnityEngine;

public class DRARIRAInapp
{
    private static DRARIRAInapp sInstance;
    private bool mNextPaid;

    public string PublicKey { get; private set; }
    public string[] ProductIds { get; private set; }
    public Action<string> OnRestored { get; private set; }

    public static DRARIRAInapp Instance
    {
        get
        {
            if (sInstance == null) { sInstance = new DRARIRAInapp(); }
            return sInstance;
        }
    }

    public void Init(string _publicKey, string[] _productIds, Action<string> _onRestored)
    {
        PublicKey = _publicKey;
        ProductIds = _productIds;
        OnRestored = _onRestored;
    }

    // For tests only: the next purchase is paid.
    public void LetNextPurchaseSucceed() { mNextPaid = true; }

    public void PurchaseProduct(bool _consumable, string _productId, Action<bool> _onResult)
    {
        bool paid = mNextPaid;
        mNextPaid = false;
        Debug.Log("Purchase " + _productId + (paid ? ": paid" : ": unpaid"));
        _onResult(paid);
    }
}
