/// <summary>
/// Plain data record for one store item: price, level, id and tint options.
/// </summary>
public class StoreItemInfo
{
	public string name = string.Empty;
	public string type = string.Empty;
	public int cost;
	public int level;
	public int id;
	public int areas = 100;
	public string[] tints;
	public int tintChoice;
}
