// Stand-in for the in-app billing plugin (App Store / Google Play): three products; every request ends unpaid.
using System.Collections.Generic;
using UnityEngine;

public class InAppPurchaseManager
{
	static InAppPurchaseManager instance;

	List<InAppPurchaseItemData> items = new List<InAppPurchaseItemData>();
	Dictionary<string, int> purchased = new Dictionary<string, int>();

	public static InAppPurchaseManager Get()
	{
		if (instance == null)
			instance = new InAppPurchaseManager();
		return instance;
	}

	InAppPurchaseManager()
	{
		items.Add(new InAppPurchaseItemData("com.priralin.minimonsters.iap0", "Pocket of Piggies", "0.99", "USD"));
		items.Add(new InAppPurchaseItemData("com.priralin.minimonsters.iap1", "Bag of Piggies", "2.99", "USD"));
		items.Add(new InAppPurchaseItemData("com.priralin.minimonsters.iap2", "Chest of Piggies", "4.99", "USD"));
	}

	public int GetAvailableItemCount()
	{
		return items.Count;
	}

	public InAppPurchaseItemData GetAvailableItemData(int idx)
	{
		if (idx < 0 || idx >= items.Count)
			return null;
		return items[idx];
	}

	public int CountPendingTransactions()
	{
		return 0;
	}

	/// <summary>
	/// Only logs: nothing is charged or counted, so purchase counts rise only through
	/// RecordPurchase.
	/// </summary>
	public void RequestPurchase(string itemId)
	{
		Debug.Log("[billing] purchase " + itemId + " requested: not paid");
	}

	public void RestorePurchases()
	{
		Debug.Log("[billing] restore requested: nothing restored");
	}

	public int GetPurchasedQuantity(string itemId)
	{
		int n;
		return purchased.TryGetValue(itemId, out n) ? n : 0;
	}

	public int GetTotalNumberOfPurchasedItems()
	{
		int total = 0;
		foreach (int n in purchased.Values)
			total += n;
		return total;
	}

	public void Shutdown()
	{
		Debug.Log("[billing] shut down");
	}

	// tests only: the store reports a paid purchase
	public void RecordPurchase(string itemId)
	{
		purchased[itemId] = GetPurchasedQuantity(itemId) + 1;
	}

	// tests only: a fresh store
	public static void Reset()
	{
		instance = null;
	}
}
