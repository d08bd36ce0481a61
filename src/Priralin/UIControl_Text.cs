/*
 * A control holding its own text, returned by GetText; its text colour is the control's colour.
 */
using UnityEngine;

namespace Priralin
{
	public class UIControl_Text : UIControl
	{
		string text;

		public override string GetText()
		{
			return text;
		}

		public void SetText(string t)
		{
			text = t;
		}

		public void SetTextColor(Color c)
		{
			SetColour(c);
		}
	}
}
