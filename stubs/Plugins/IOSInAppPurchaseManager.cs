// Stand-in for the iOS plug-in's StoreKit billing (IOSInAppPurchaseManager and its result types).
// It answers unpaid: RestorePurchases reports a Restored transaction only for each product a test
// has marked owned (UM_InAppPurchaseManager.MarkOwnedForTest), then that the restore completed.
using System;
using System.Collections.Generic;
using SA.Common.Models;
using SA.Common.Pattern;
using UnityEngine;

namespace SA.IOSNative.StoreKit
{
	public enum InAppPurchaseState
	{
		Purchased,
		Restored,
		Deferred,
		Failed
	}

	public class Product
	{
		internal Product(string id)
		{
			Id = id;
		}

		public string Id { get; private set; }
	}

	public class IOSStoreKitResult : Result
	{
		internal IOSStoreKitResult(string productIdentifier, InAppPurchaseState state)
		{
			ProductIdentifier = productIdentifier;
			State = state;
		}

		public string ProductIdentifier { get; private set; }

		public InAppPurchaseState State { get; private set; }
	}

	public class IOSStoreKitRestoreResult : Result
	{
		internal IOSStoreKitRestoreResult()
		{
		}
	}

	public class IOSInAppPurchaseManager : ISN_Singleton<IOSInAppPurchaseManager>
	{
		public static event Action<IOSStoreKitResult> OnTransactionComplete;
		public static event Action<IOSStoreKitRestoreResult> OnRestoreComplete;
		// Raised when the store is loaded, which the game does not ask for.
		public static event Action<ISN_Result> OnStoreKitInitComplete;

		private readonly List<Product> products = CatalogProducts();

		public List<Product> Products
		{
			get { return products; }
		}

		private static List<Product> CatalogProducts()
		{
			List<Product> catalogProducts = new List<Product>();
			foreach (UM_InAppProduct product in UM_InAppPurchaseManager.Catalog)
			{
				catalogProducts.Add(new Product(product.IOSId));
			}
			return catalogProducts;
		}

		internal static void ResetStandIn()
		{
			OnTransactionComplete = null;
			OnRestoreComplete = null;
			OnStoreKitInitComplete = null;
		}

		public void RestorePurchases()
		{
			List<UM_InAppProduct> owned = UM_InAppPurchaseManager.OwnedProducts();
			Debug.Log("[App Store] Restoring purchases: " + owned.Count + " found");
			foreach (UM_InAppProduct product in owned)
			{
				if (OnTransactionComplete != null)
				{
					OnTransactionComplete(new IOSStoreKitResult(product.IOSId, InAppPurchaseState.Restored));
				}
			}
			if (OnRestoreComplete != null)
			{
				OnRestoreComplete(new IOSStoreKitRestoreResult());
			}
		}
	}
}
