/*
 * A control type adding nothing; the factory uses it for images sized to their art.
 */
namespace Priralin
{
	public class UIControl_TextureRegion : UIControl
	{
	}
}
