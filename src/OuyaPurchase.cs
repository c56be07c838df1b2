/*
 * Connects the purchase flow to the OUYA in-app purchase SDK. On OUYA hardware it registers for
 * the SDK callbacks and for PurchaseHandler's purchase and restore requests. A purchase takes two
 * stages: BeginPurchase asks for the product list, then each product returned is requested for
 * purchase, and a successful purchase unlocks the full game. If the game is still locked at start,
 * Update waits for IAP to initialise, then requests receipts once and unlocks if one matches
 * ProductID.
 */
using UnityEngine;
using System.Collections.Generic;

public class OuyaPurchase : MonoBehaviour, OuyaSDK.IMenuAppearingListener, OuyaSDK.IPauseListener, OuyaSDK.IResumeListener,
                                           OuyaSDK.IGetProductsListener, OuyaSDK.IPurchaseListener, OuyaSDK.IGetReceiptsListener
{
    public string ProductID = string.Empty;

    /// <summary>
    /// True while the startup receipt check is still pending.
    /// </summary>
    bool IsPurchaseLoader;


    void Awake()
    {
        if(OuyaSDK.IsOUYA())
        {
            OuyaSDK.registerMenuAppearingListener(this);
            OuyaSDK.registerPauseListener(this);
            OuyaSDK.registerResumeListener(this);
            OuyaSDK.registerGetProductsListener(this);
            OuyaSDK.registerPurchaseListener(this);
            OuyaSDK.registerGetReceiptsListener(this);

            // Hooked up only on OUYA, matching the unhooking in OnDisable.
            PurchaseHandler.MakePurchaseRequest += BeginPurchase;
            PurchaseHandler.MakeRestoreRequest += RestorePurchase;
        }
    }

    void OnDisable()
    {
        if (OuyaSDK.IsOUYA())
        {
            OuyaSDK.unregisterMenuAppearingListener(this);
            OuyaSDK.unregisterPauseListener(this);
            OuyaSDK.unregisterResumeListener(this);
            OuyaSDK.unregisterGetProductsListener(this);
            OuyaSDK.unregisterPurchaseListener(this);
            OuyaSDK.unregisterGetReceiptsListener(this);

            PurchaseHandler.MakePurchaseRequest -= BeginPurchase;
            PurchaseHandler.MakeRestoreRequest -= RestorePurchase;
        }
    }

    public void OuyaMenuAppearing()
    {
    }
    public void OuyaOnPause()
    {
    }
    public void OuyaOnResume()
    {
    }

    public void BeginPurchase()
    {
        // Does nothing until the IAP system reports that it has initialised.
        if (OuyaSDK.isIAPInitComplete())
        {
            var purchasables = new List<OuyaSDK.Purchasable>();
            OuyaSDK.Purchasable purchasable = new OuyaSDK.Purchasable();
            purchasable.productId = ProductID;
            purchasables.Add(purchasable);
            OuyaSDK.requestProductList(purchasables);
        }
    }

    void Start()
    {
        if (!DBGlobal.IsUnlocked)
        {
            IsPurchaseLoader = true;
        }
    }

    void Update()
    {
        if (IsPurchaseLoader && OuyaSDK.isIAPInitComplete())
        {
            //SDK Initialized
            RestorePurchase();
            IsPurchaseLoader = false;
        }
    }

    public void RestorePurchase()
    {
        OuyaSDK.requestReceiptList();
    }

    public void OuyaGetProductsOnSuccess(List<OuyaSDK.Product> products)
    {
        // Every product returned is sent on to purchase.
        foreach (OuyaSDK.Product p in products)
        {
            var purchasable = new OuyaSDK.Purchasable() { productId = p.identifier };
            OuyaSDK.requestPurchase(purchasable);
        }
    }

    public void OuyaGetProductsOnFailure(int errorCode, string errorMessage)
    {

    }
    public void OuyaGetProductsOnCancel()
    {

    }

    public void OuyaPurchaseOnSuccess(OuyaSDK.Product product)
    {
        DBGlobal.UnlockFullGame();
    }
    public void OuyaPurchaseOnFailure(int errorCode, string errorMessage)
    {

    }
    public void OuyaPurchaseOnCancel()
    {

    }

    public void OuyaGetReceiptsOnSuccess(List<OuyaSDK.Receipt> receipts)
    {
        foreach (OuyaSDK.Receipt r in receipts)
        {
            // Any receipt matching ProductID unlocks the game; several matches call UnlockFullGame
            // again.
            if (r.identifier == ProductID)
            {
                DBGlobal.UnlockFullGame();
            }
        }
    }

    public void OuyaGetReceiptsOnFailure(int errorCode, string errorMessage)
    {

    }
    public void OuyaGetReceiptsOnCancel()
    {

    }
}
