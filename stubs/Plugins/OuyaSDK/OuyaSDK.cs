// Stand-in for the OUYA SDK's OuyaSDK: a plain stand-in. This machine is no OUYA: IAP never initializes, the store lists
// no products, grants no purchase and holds no receipts; each request answers its listeners at once.
using System.Collections.Generic;
using UnityEngine;

public static class OuyaSDK
{
    public enum KeyEnum
    {
        BUTTON_O, BUTTON_U, BUTTON_Y, BUTTON_A, BUTTON_L1, BUTTON_R1, BUTTON_SYS, BUTTON_MENU,
        BUTTON_DPAD_UP, BUTTON_DPAD_DOWN, BUTTON_DPAD_LEFT, BUTTON_DPAD_RIGHT, AXIS_LS_X, AXIS_LS_Y
    }

    public enum OuyaPlayer { player01 }

    public interface IMenuAppearingListener { void OuyaMenuAppearing(); }
    public interface IPauseListener { void OuyaOnPause(); }
    public interface IResumeListener { void OuyaOnResume(); }

    public interface IGetProductsListener
    {
        void OuyaGetProductsOnSuccess(List<Product> products);
        void OuyaGetProductsOnFailure(int errorCode, string errorMessage);
        void OuyaGetProductsOnCancel();
    }

    public interface IPurchaseListener
    {
        void OuyaPurchaseOnSuccess(Product product);
        void OuyaPurchaseOnFailure(int errorCode, string errorMessage);
        void OuyaPurchaseOnCancel();
    }

    public interface IGetReceiptsListener
    {
        void OuyaGetReceiptsOnSuccess(List<Receipt> receipts);
        void OuyaGetReceiptsOnFailure(int errorCode, string errorMessage);
        void OuyaGetReceiptsOnCancel();
    }

    public class Purchasable
    {
        public string productId;
    }

    public class Product
    {
        public string identifier;
    }

    public class Receipt
    {
        public string identifier;
    }

    public const int ErrorNoStore = -1;
    const string NoStore = "No OUYA store on this machine.";

    static readonly List<IMenuAppearingListener> menuListeners = new List<IMenuAppearingListener>();
    static readonly List<IPauseListener> pauseListeners = new List<IPauseListener>();
    static readonly List<IResumeListener> resumeListeners = new List<IResumeListener>();
    static readonly List<IGetProductsListener> productListeners = new List<IGetProductsListener>();
    static readonly List<IPurchaseListener> purchaseListeners = new List<IPurchaseListener>();
    static readonly List<IGetReceiptsListener> receiptListeners = new List<IGetReceiptsListener>();

    /// <summary>
    /// This stub always returns false, whatever the hardware; the OUYA SDK reports true when the
    /// game runs on an OUYA console.
    /// </summary>
    public static bool IsOUYA()
    {
        return false;
    }

    /// <summary>
    /// This stub always returns false, so in-app purchasing never becomes ready; in the OUYA SDK
    /// this turns true once the purchase plugin has initialized.
    /// </summary>
    public static bool isIAPInitComplete()
    {
        return false;
    }

    public static void registerMenuAppearingListener(IMenuAppearingListener l) { Add(menuListeners, l); }
    public static void unregisterMenuAppearingListener(IMenuAppearingListener l) { menuListeners.Remove(l); }
    public static void registerPauseListener(IPauseListener l) { Add(pauseListeners, l); }
    public static void unregisterPauseListener(IPauseListener l) { pauseListeners.Remove(l); }
    public static void registerResumeListener(IResumeListener l) { Add(resumeListeners, l); }
    public static void unregisterResumeListener(IResumeListener l) { resumeListeners.Remove(l); }
    public static void registerGetProductsListener(IGetProductsListener l) { Add(productListeners, l); }
    public static void unregisterGetProductsListener(IGetProductsListener l) { productListeners.Remove(l); }
    public static void registerPurchaseListener(IPurchaseListener l) { Add(purchaseListeners, l); }
    public static void unregisterPurchaseListener(IPurchaseListener l) { purchaseListeners.Remove(l); }
    public static void registerGetReceiptsListener(IGetReceiptsListener l) { Add(receiptListeners, l); }
    public static void unregisterGetReceiptsListener(IGetReceiptsListener l) { receiptListeners.Remove(l); }

    static void Add<T>(List<T> list, T listener)
    {
        if(!list.Contains(listener))
            list.Add(listener);
    }

    // No store: the product listeners hear a failure.
    public static void requestProductList(List<Purchasable> purchasables)
    {
        Debug.Log("OuyaSDK: product list requested; " + NoStore);
        foreach(IGetProductsListener l in productListeners.ToArray())
            l.OuyaGetProductsOnFailure(ErrorNoStore, NoStore);
    }

    // Nothing is granted: the purchase listeners hear a failure.
    public static void requestPurchase(Purchasable purchasable)
    {
        Debug.Log("OuyaSDK: purchase of " + purchasable.productId + " requested; " + NoStore);
        // Each listener is answered synchronously with ErrorNoStore before this call returns; the
        // OUYA SDK passes the request to the OUYA store and answers later through its callbacks.
        foreach(IPurchaseListener l in purchaseListeners.ToArray())
            l.OuyaPurchaseOnFailure(ErrorNoStore, NoStore);
    }

    // The receipt list is empty.
    public static void requestReceiptList()
    {
        foreach(IGetReceiptsListener l in receiptListeners.ToArray())
            l.OuyaGetReceiptsOnSuccess(new List<Receipt>());
    }
}
