// Stand-in for the billing service: it answers every purchase unpaid, unless a test's own call lets
// the next one succeed.
using System;
using UnityEngine;

public class DRARIRAInapp
{
    private static DRARIRAInapp sInstance;
    private bool mNextPaid;

    public static DRARIRAInapp Instance
    {
        get
        {
            if (sInstance == null) { sInstance = new DRARIRAInapp(); }
            return sInstance;
        }
    }

    public void Init(string _publicKey, string[] _productIds, Action<string> _onRestored) { }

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
