// Stand-in for the cross-platform billing plug-in (UM_InAppPurchaseManager with its product and
// result types). It answers unpaid: Init connects half a second later, but no product is owned and
// a purchase fails, unless a test's own call to MarkOwnedForTest has marked that product owned.
using System;
using System.Collections.Generic;
using SA.Common.Models;
using SA.Common.Pattern;
using UnityEngine;

public class UM_InAppProduct
{
	internal UM_InAppProduct(string id, string iosId, string title)
	{
		this.id = id;
		IOSId = iosId;
		Title = title;
	}

	public string id { get; private set; }

	// The product's id in the App Store, which the iOS billing reports.
	internal string IOSId { get; private set; }

	internal string Title { get; private set; }
}

public class UM_BaseResult : Result
{
	internal UM_BaseResult()
	{
	}

	internal UM_BaseResult(Error error) : base(error)
	{
	}
}

public class UM_BillingConnectionResult
{
	internal UM_BillingConnectionResult(bool isSuccess)
	{
		this.isSuccess = isSuccess;
	}

	public bool isSuccess { get; private set; }
}

public class UM_PurchaseResult
{
	internal UM_PurchaseResult(bool isSuccess, UM_InAppProduct product)
	{
		this.isSuccess = isSuccess;
		this.product = product;
	}

	public bool isSuccess { get; private set; }

	public UM_InAppProduct product { get; private set; }
}

public class UM_InAppPurchaseManager : SA_Singleton<UM_InAppPurchaseManager>
{
	public static event Action<UM_BillingConnectionResult> OnBillingConnectFinishedAction;
	public static event Action<UM_PurchaseResult> OnPurchaseFlowFinishedAction;
	// Raised by a cross-platform restore, which the game does not start (it restores on iOS).
	public static event Action<UM_BaseResult> OnPurchasesRestoreFinishedAction;

	// The game's products: the ids it asks for and their App Store ids.
	internal static readonly UM_InAppProduct[] Catalog = {
		new UM_InAppProduct("NoAds", "com.soldalio.starcharge.noads", "Remove Ads"),
		new UM_InAppProduct("Shield", "com.soldalio.starcharge.shield", "Shield"),
		new UM_InAppProduct("Blink", "com.soldalio.starcharge.teleport", "Teleport")
	};

	private static readonly HashSet<string> ownedProductIds = new HashSet<string>();

	private bool connected;
	// When a connection asked for by Init answers: like the store's, a moment later, not at once.
	private float connectAt = -1;

	/// <summary>
	/// Test-only: marks a product (NoAds, Shield or Blink) owned, as if bought earlier. Nothing else
	/// marks a product owned.
	/// </summary>
	public static void MarkOwnedForTest(string productId)
	{
		if (FindProduct(productId) == null)
		{
			throw new ArgumentException("No such product: " + productId, "productId");
		}
		ownedProductIds.Add(productId);
	}

	// The owned products, in catalog order.
	internal static List<UM_InAppProduct> OwnedProducts()
	{
		List<UM_InAppProduct> owned = new List<UM_InAppProduct>();
		foreach (UM_InAppProduct product in Catalog)
		{
			if (ownedProductIds.Contains(product.id))
			{
				owned.Add(product);
			}
		}
		return owned;
	}

	internal static void ResetStandIn()
	{
		ownedProductIds.Clear();
		OnBillingConnectFinishedAction = null;
		OnPurchaseFlowFinishedAction = null;
		OnPurchasesRestoreFinishedAction = null;
	}

	private static UM_InAppProduct FindProduct(string productId)
	{
		foreach (UM_InAppProduct product in Catalog)
		{
			if (product.id == productId)
			{
				return product;
			}
		}
		return null;
	}

	public void Init()
	{
		connectAt = Time.realtimeSinceStartup + 0.5f;
	}

	private void Update()
	{
		if (connectAt < 0 || Time.realtimeSinceStartup < connectAt)
		{
			return;
		}
		connectAt = -1;
		connected = true;
		if (OnBillingConnectFinishedAction != null)
		{
			OnBillingConnectFinishedAction(new UM_BillingConnectionResult(true));
		}
	}

	public UM_InAppProduct GetProductById(string productId)
	{
		return FindProduct(productId);
	}

	public bool IsProductPurchased(string productId)
	{
		return ownedProductIds.Contains(productId);
	}

	public void Purchase(string productId)
	{
		UM_InAppProduct product = FindProduct(productId);
		bool success = false;
		if (product == null)
		{
			// The flow still finishes, reporting the id that was asked for.
			product = new UM_InAppProduct(productId, null, productId);
			Debug.Log("[Store] Purchase failed: unknown product " + productId);
		}
		else if (!connected)
		{
			Debug.Log("[Store] Purchase failed: the store is not connected");
		}
		else if (ownedProductIds.Contains(productId))
		{
			success = true;
			Debug.Log("[Store] " + product.Title + ": you already own this item");
		}
		else
		{
			Debug.Log("[Store] Buy " + product.Title + ": payment not completed (unpaid billing)");
		}

		if (OnPurchaseFlowFinishedAction != null)
		{
			OnPurchaseFlowFinishedAction(new UM_PurchaseResult(success, product));
		}
	}
}
