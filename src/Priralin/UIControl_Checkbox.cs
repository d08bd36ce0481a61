/*
 * A button that flips its checked state on each click, starting unchecked.
 */
namespace Priralin
{
	public class UIControl_Checkbox : UIControl_Button
	{
		bool isChecked;

		public bool IsChecked()
		{
			return isChecked;
		}

		protected override void OnClick()
		{
			isChecked = !isChecked;
		}
	}
}
