/*
 * A control type adding nothing to UIControl; templates name it by type.
 */
namespace Priralin
{
	public class UIControl_Sprite : UIControl
	{
	}
}
