// Stand-in for the Google in-app billing plug-in: no store is reached and nothing is paid, so every
// purchase fails. Only a test's own call to GoogleIABManager.RaisePurchaseSucceededForTestsOnly
// makes one succeed.
using UnityEngine;

public class GoogleIAB
{
	public static void purchaseProduct(string sku)
	{
		Debug.Log("GoogleIAB: purchase of " + sku + " requested");
		GoogleIABManager.RaisePurchaseFailed("unpaid: no billing service");
	}
}

public class GoogleIABManager
{
	public static event System.Action<GooglePurchase> purchaseSucceededEvent;

	internal static void RaisePurchaseFailed(string error)
	{
		Debug.Log("GoogleIAB: purchase failed: " + error);
	}

	/// <summary>
	/// FOR TESTS ONLY: raises purchaseSucceededEvent for productId as a paid purchase would. Nothing
	/// in the game or the player calls it.
	/// </summary>
	public static void RaisePurchaseSucceededForTestsOnly(string productId)
	{
		if (purchaseSucceededEvent != null)
			purchaseSucceededEvent(new GooglePurchase(productId));
	}
}

public class GooglePurchase
{
	public string productId { get; private set; }

	internal GooglePurchase(string strProductId)
	{
		productId = strProductId;
	}
}

// A product's details as the store lists them; the game reads none.
public class GoogleSkuInfo
{
}
