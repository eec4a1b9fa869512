/*
 * Runs Google Play in-app billing through the Prime31 GoogleIAB plugin from one scene object that
 * is kept alive across scene loads. Initialize stores the product list and callback and starts the
 * plugin. The billing-supported event then queries the inventory; on success it copies store
 * prices into the models, consumes owned purchases, marks the service ready and reports true.
 * PurchaseProduct records the item id, the verification mode and the callback. After a successful
 * purchase the product is consumed, and a coroutine builds a JSON receipt that is either returned
 * directly or sent to the game server for validation. Failures raise a store alert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MiniJSON;
public class InAppPurchase : MonoBehaviour
{
	/// <summary>
	/// Set by the latest PurchaseProduct call and read by the failure handler and the verification
	/// coroutine, so only one purchase is tracked at a time.
	/// </summary>
	System.Action<bool, string> PurchaseCallback;
	System.Action<bool> InitializeCallback;
	private bool isInitialized;
	private bool isBillingSupported;
	private static InAppPurchase mInstance;
	private List<InAppPurchaseModel> inApps;
	InAppPurchase()
	{

	}
	public static InAppPurchase Instance {
		get {
			if (mInstance == null) {
				// Requires a GameObject named InAppPurchase that carries this component; the found
				// instance is cached after the first access.
				mInstance = GameObject.Find ("InAppPurchase").GetComponent<InAppPurchase> ();
			}
			return mInstance;
		}
	}
	private bool responseWithVerification = true;
	public bool IsReady {
		get {
            // All three must hold: the inventory query succeeded, the network is up, and billing
            // support was reported.
            return isInitialized && (NetworkCheck.CheckConnectivity()) && isBillingSupported;
		}
	}
	void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
	}
	string[] GetProductIds()
	{
		string[] ids = new string[inApps.Count];
		for (int i = 0; i < inApps.Count; i++) {
			ids [i] = inApps [i].productIdentifier;
		}
		return ids;
	}
	public void Initialize(List<InAppPurchaseModel> inApps, Action<bool> callback)
	{
		InitializeCallback = callback;
		this.inApps = inApps;
		// Without connectivity nothing is started and the callback is not invoked yet.
		if (NetworkCheck.CheckConnectivity ()) {
            Prime31.GoogleIAB.init(AppConfig.Instance.ANDROID_PUBLIC_KEY.Trim());
            Prime31.GoogleIAB.enableLogging(false);
        }
	}
	public void InitializeProducts(List<InAppPurchase> items)
	{
    }
	void OnInternetReachabilityChanged(bool reachability)
	{
		// Retries with the list and callback stored by the last Initialize call.
		if(reachability)
		{
            Initialize(inApps, InitializeCallback);
		}
	}
	/// <summary>
	/// Purchases a product.
	/// </summary>
	/// <param name="productId">Product identifier.</param>
	/// <param name="itemId">Item identifier.</param>
	/// <param name="callback">Complition callback.</param>
	/// <param name="withVerification">If set to <c>true</c> response with verification.</param>
	public void PurchaseProduct(string productId, string itemId, Action<bool, string> callback = null, bool withVerification = true)
	{
        // These three values overwrite any earlier purchase's state; results arrive later through
        // the plugin events.
        this.itemId = itemId;
		responseWithVerification = withVerification;
		PurchaseCallback = callback;
        Prime31.GoogleIAB.purchaseProduct(productId);
    }

    private void OnEnable()
    {
        // Handlers are attached here and detached in OnDisable, so events that arrive while the
        // object is disabled are not handled.
        Prime31.GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        Prime31.GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        Prime31.GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        Prime31.GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        Prime31.GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        Prime31.GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        Prime31.GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        Prime31.GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        Prime31.GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }


    private void OnDisable()
    {
        // Remove all event handlers
        Prime31.GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        Prime31.GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        Prime31.GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        Prime31.GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        Prime31.GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        Prime31.GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        Prime31.GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        Prime31.GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        Prime31.GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }
    private void billingSupportedEvent()
    {
        isBillingSupported = true;
        // The billing service is setup so we can now make purchases and check historical purchases.
        // The managed types (aka Non Renewing Subscriptions and Consumable and Non Consumable)
        // need to be passed into queryInventory to get purchase history since those purchases are not returned
        // from the native Android billing service automatically
        string[] productIdentifiers = GetProductIds();
        Prime31.GoogleIAB.queryInventory(productIdentifiers);
    }

    private void billingNotSupportedEvent(string error)
    {
        // isBillingSupported stays false, so IsReady and GetLocalPrice keep returning their
        // not-ready results.
        CreateAlert(LocalizationManager.Instance.GetText("UnableToPurchaseInApp"));
    }

    private void queryInventorySucceededEvent(List<Prime31.GooglePurchase> purchases, List<Prime31.GoogleSkuInfo> skus)
    {
        Prime31.Utils.logObject(purchases);
        Prime31.Utils.logObject(skus);

		// The loop runs over the returned SKUs but indexes inApps, so inApps needs at least
		// skus.Count entries. With 3 models and 2 SKUs, only the first two models are checked, and
		// each is matched to its SKU by product id, not by position.
		for (int index = 0;index < skus.Count;index++) 
		{
			InAppPurchaseModel product = inApps[index];

			Prime31.GoogleSkuInfo skuInfo = skus.Find(obj => obj.productId == product.productIdentifier);

			if (skuInfo != null) 
			{
				product.price = skuInfo.price;
				product.currencyCode = skuInfo.priceCurrencyCode;

				inApps [index] = product;
			}
		}

		for (int index = 0; index < purchases.Count; index++) 
		{
			// Every owned purchase returned by the query is consumed.
			Prime31.GoogleIAB.consumeProduct (purchases [index].productId);
		}

        for(int index = 0; index < purchases.Count; index++)
        {
        }

		// Readiness is set only here, after prices are filled and before the callback reports
		// success.
		isInitialized = true;
        if (InitializeCallback != null) {
            InitializeCallback (true);
        }
    }

    private void queryInventoryFailedEvent(string error)
    {
        // isInitialized stays false, so IsReady stays false.
        if (InitializeCallback != null) {
            InitializeCallback (false);
        }
    }

    private void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
    }

    private void purchaseSucceededEvent(Prime31.GooglePurchase purchase)
    {
        // Verification runs only when online, but the product is consumed either way. When
        // offline, no PurchaseCallback is made for this purchase.
        if (NetworkCheck.CheckConnectivity())
        {
            StartCoroutine(VerifyInAppPurchaseDetails(purchase));
        }
        Prime31.GoogleIAB.consumeProduct(purchase.productId);
    }

    private void purchaseFailedEvent(string error, int response)
    {
        if (PurchaseCallback != null) 
		{
			// Without verification the callback receives the text PurchaseCancelled; with
			// verification it receives null.
			if(!responseWithVerification)
				PurchaseCallback (false, "PurchaseCancelled");
			else
				PurchaseCallback (false, null);

			// An error containing -1005 gets the localized cancellation text; any other error text
			// is shown as it is.
			if(error.Contains("-1005"))
            {
				CreateAlert (LocalizationManager.Instance.GetText("PurchaseCancelled"));
                
            }
			else
			{
				CreateAlert(error);
			}
        }
    }

    private void consumePurchaseSucceededEvent(Prime31.GooglePurchase purchase)
    {
    }

    private void consumePurchaseFailedEvent(string error)
    {

    }
    string itemId;
    IEnumerator VerifyInAppPurchaseDetails(Prime31.GooglePurchase transaction)
    {

        // Waits one frame before building the receipt.
        yield return null;
       
        // The purchased id is expected among the models passed to Initialize, since productType is
        // read from this match below.
        InAppPurchaseModel product = inApps.Find(obj => obj.productIdentifier.Equals(transaction.productId));

        // The receipt has data, signature and attributes sections, and purchaseState is stored as
        // an int.
        Dictionary<string, System.Object> dataObject = new Dictionary<string, System.Object>();
        dataObject.Add("orderId", transaction.orderId);
        dataObject.Add("packageName", transaction.packageName);
        dataObject.Add("productId", transaction.productId);
        dataObject.Add("purchaseTime", transaction.purchaseTime);
        dataObject.Add("purchaseState", (int)transaction.purchaseState);
        dataObject.Add("purchaseToken", transaction.purchaseToken);
       
        Dictionary<string, System.Object> jsonObject = new Dictionary<string, System.Object>();
        jsonObject.Add("data", dataObject);
        jsonObject.Add("signature", transaction.signature);

        Dictionary<string, System.Object> attributeData = new Dictionary<string, System.Object>();
        attributeData.Add("purchase_mode", "cash");
        attributeData.Add("item_id", itemId);
        attributeData.Add("purchased", product.productType);

        jsonObject.Add(UserRequestKeys.attributes, attributeData);

        string bodyString = Json.Serialize(jsonObject);

        // Without verification, the serialized receipt itself goes to the callback and no server
        // call is made.
        if (!responseWithVerification)
        {
            if (PurchaseCallback != null)
            {
                PurchaseCallback(true, bodyString);
                yield break;
            }
        }
        else
        {
            // casebreak products go through apiHandler.Payment and report success with null. All
            // other products go through PurchaseWithIAP and pass the server response on success.
            if (product.productType == "casebreak")
            {
                GameManager.getInstance().apiHandler.Payment(bodyString, true, true, (bool isIapValidated, PaymentResponse paymentResponse) =>
                {
                    if (isIapValidated)
                    {
                        if (PurchaseCallback != null)
                        {
                            PurchaseCallback(true, null);
                        }
                    }
                    else
                    {
                        if (PurchaseCallback != null)
                        {
                            PurchaseCallback(false, null);
                        }
                    }
                });
            }
            else
            {
                GameManager.getInstance().apiHandler.PurchaseWithIAP(true, bodyString, new Action<bool, string>((isSuccess, response) =>
                {
                    // The result is enqueued on the main-thread dispatcher so the callback runs on
                    // Unity's main thread.
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        if (isSuccess)
                        {
                            if (PurchaseCallback != null)
                            {
                                PurchaseCallback(true, response);
                            }
                        }
                        else
                        {
                            if (PurchaseCallback != null)
                            {
                                // This failure passes an empty string, not the null used by the
                                // other failure paths.
                                PurchaseCallback(false, string.Empty);
                            }
                        }
                    });
                }));

            }
        }
    }
	/// <summary>
	/// Returns null before Initialize or when no model has the id.
	/// </summary>
	public InAppPurchaseModel GetProduct(string productIdentifier)
	{
		if (inApps == null)
			return null;
		return inApps.Find(obj=>obj.productIdentifier == productIdentifier);
	}
	public string GetLocalPrice(string productId)
	{
		// Returns null until billing is reported supported. The price stays null until the
		// inventory query copies it.
		if (!isBillingSupported)
			return null;
		if (inApps != null) 
		{
			InAppPurchaseModel item = inApps.Find (obj => obj.productIdentifier.Equals(productId));
			if (item != null)
				return item.price;
		}
		return null;
	}
	/// <summary>
	/// Shows an information alert from the StoreAlertView prefab with one upper-cased OK button
	/// whose tap does nothing.
	/// </summary>
	void CreateAlert(string message)
	{
		AlertModel model = new AlertModel ();
		model.description = message;
		model.alertType = AlertType.Information;
		model.buttonTitles.Add (LocalizationManager.Instance.GetText("Ok").ToUpper ());
		model.title = LocalizationManager.Instance.GetText("Purchase").ToUpper();
		model.path = "Prefabs/Alerts/StoreAlertView";
		model.buttonTapped = delegate(bool obj) {

		};
		UIManager.Instance.alertViewController.CreateAlert (model);
	}
}
/// <summary>
/// Describes one store product. The inventory query fills price and currencyCode from the store,
/// and productType chooses the validation route in the purchase coroutine.
/// </summary>
public class InAppPurchaseModel
{
	public string productIdentifier;
	public string productName;
	public string id;
	public float count;
	public string purchaseType;
	public string productType;
	public string price;
	public string currencyCode;
	public string title;
}
