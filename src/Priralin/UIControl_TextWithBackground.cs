namespace Priralin
{
	public class UIControl_TextWithBackground : UIControl_Text
	{
		// nothing is drawn: the size is not kept
		public void SetFontSize(int size)
		{
		}
	}
}
