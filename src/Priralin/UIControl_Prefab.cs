/*
 * A control type adding nothing; templates can still create it by type.
 */
namespace Priralin
{
	public class UIControl_Prefab : UIControl
	{
	}
}
