// Stand-in for Simple IAP System's billing: no store is reached, so every purchase answers unpaid.
// Only a test's own call can record a purchase.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SIS
{
	public static class IAPManager
	{
#pragma warning disable CS0067 // raised by a store, which this stand-in never reaches
		public static event Action<string> purchaseSucceededEvent;
#pragma warning restore CS0067
		public static event Action<string> purchaseFailedEvent;

		public static void PurchaseProduct(string productId)
		{
			Debug.Log("Purchase of " + productId + ": unpaid");
			purchaseFailedEvent?.Invoke("unpaid");
		}
	}

	public static class DBManager
	{
		static readonly HashSet<string> purchased = new HashSet<string>();

		public static bool isPurchased(string productId) => purchased.Contains(productId);

		public static void SetPurchased(string productId, bool value)
		{
			if (value) purchased.Add(productId);
			else purchased.Remove(productId);
		}
	}
}
