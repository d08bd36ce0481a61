using UnityEngine;

namespace Priralin
{
	// Input state as of the last UISystem.Update, which calls Press for attached, visible buttons.
	public class UIControl_Button : UIControl
	{
		int frame = -1;
		bool began;
		bool pressed;
		bool clicked;
		bool pressUsed;
		bool clickUsed;

		public bool Collide(Vector2 p)
		{
			return rect.Contains(p);
		}

		public void Press(bool down, bool held, bool up, Vector2 p)
		{
			bool inside = Collide(p);
			if (frame != UISystem.frame - 1)
				began = false;
			frame = UISystem.frame;
			clicked = false;
			if (down)
			{
				began = inside;
				pressUsed = false;
			}
			if (up)
			{
				clicked = began && inside;
				clickUsed = false;
				began = false;
				if (clicked)
					OnClick();
			}
			pressed = held && inside;
		}

		protected virtual void OnClick()
		{
		}

		bool Current()
		{
			return frame == UISystem.frame;
		}

		public bool IsPressed()
		{
			return Current() && pressed;
		}

		public bool IsPressedOnce()
		{
			if (!Current() || !pressed || !began || pressUsed)
				return false;
			pressUsed = true;
			return true;
		}

		public bool Clicked()
		{
			return Current() && clicked;
		}

		public bool ClickedOnce()
		{
			if (!Current() || !clicked || clickUsed)
				return false;
			clickUsed = true;
			return true;
		}
	}
}
