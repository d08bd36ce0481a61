namespace Priralin
{
	public class UIControl_TextWithBackground : UIControl_Text
	{
		public int fontSize;

		public void SetFontSize(int size)
		{
			fontSize = size;
		}
	}
}
