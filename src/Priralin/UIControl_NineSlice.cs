/*
 * A control type with nothing of its own; a template's type can name it.
 */
namespace Priralin
{
	public class UIControl_NineSlice : UIControl
	{
	}
}
