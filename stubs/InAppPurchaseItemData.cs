// Stand-in for the billing plugin's product record (App Store / Google Play product data).
public class InAppPurchaseItemData
{
	public string itemId;
	public string title;
	public string price;
	public string currency;

	public InAppPurchaseItemData(string itemId, string title, string price, string currency)
	{
		this.itemId = itemId;
		this.title = title;
		this.price = price;
		this.currency = currency;
	}
}
