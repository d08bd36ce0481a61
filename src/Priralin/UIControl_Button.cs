/*
 * A button driven by the left mouse button or a touch. Press, run by the UI system each frame,
 * stamps the current frame, records whether the press began inside and calls OnClick on a release
 * inside after a start inside. IsPressed and Clicked report true only in a frame where Press ran.
 */
using UnityEngine;

namespace Priralin
{
	// Reads the engine's input when asked; UISystem.Update marks the attached, visible buttons
	// (Press) and remembers which of them a press began inside.
	public class UIControl_Button : UIControl
	{
		int frame = -1;
		bool began;
		bool pressUsed;
		bool clickUsed;

		public bool Collide(Vector2 p)
		{
			return rect.Contains(p);
		}

		public void Press()
		{
			// If Press was skipped last frame, for example while the button was hidden, the
			// earlier press state is dropped so it cannot carry over.
			if (frame != UISystem.frame - 1)
				began = pressUsed = clickUsed = false;
			frame = UISystem.frame;
			bool inside = Collide(game.GetMouseOrTouchPosition());
			if (Input.GetMouseButtonDown(0))
				began = inside;
			if (Input.GetMouseButtonUp(0))
			{
				if (began && inside)
					OnClick();
				began = pressUsed = clickUsed = false;
			}
		}

		protected virtual void OnClick()
		{
		}

		bool Began()
		{
			return began || (Input.GetMouseButtonDown(0) && Collide(game.GetMouseOrTouchPosition()));
		}

		public bool IsPressed()
		{
			return frame == UISystem.frame && Input.GetMouseButton(0) && Collide(game.GetMouseOrTouchPosition());
		}

		public bool IsPressedOnce()
		{
			// Gives true once per press; pressUsed clears on release or when Press misses a frame.
			if (!IsPressed() || !Began() || pressUsed)
				return false;
			pressUsed = true;
			return true;
		}

		public bool Clicked()
		{
			return frame == UISystem.frame && Input.GetMouseButtonUp(0) && began && Collide(game.GetMouseOrTouchPosition());
		}

		public bool ClickedOnce()
		{
			if (!Clicked() || clickUsed)
				return false;
			clickUsed = true;
			return true;
		}
	}
}
