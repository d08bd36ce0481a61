/*
 * A control whose text is a public field, filled from the template when cloned.
 */
namespace Priralin
{
	public class UIControl_Label : UIControl
	{
		public string text;

		public override string GetText()
		{
			return text;
		}
	}
}
