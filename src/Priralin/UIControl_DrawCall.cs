/*
 * A container adding nothing; UISpriteHelper uses one to carry sprite info.
 */
namespace Priralin
{
	public class UIControl_DrawCall : UIControl_Container
	{
	}
}
