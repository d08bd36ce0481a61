/*
 * Animates a popup built from a layout template. StartSlideIn builds the popup if needed and
 * resets the timer. Update then moves it through Place each frame until inTime passes, after which
 * it holds still. StartSlideOut runs the reverse and removes the controls once outTime passes.
 * Subclasses hook in through RootCreated, FinishedSlideIn and FinishedSlideOut.
 */
using UnityEngine;
using Priralin;

// A popup made from the template rootName that slides in from onDirection, stays (state 2) and slides out along offDirection.
public class SlideOn : Messenger
{
	public const int STATE_NONE = 0;
	public const int STATE_IN = 1;
	public const int STATE_SHOWN = 2;
	public const int STATE_OUT = 3;

	public UIControl_Container root;
	public string rootName;
	public int state = STATE_NONE;
	public float inTime = 0.5f;
	public float outTime = 0.5f;
	public Vector2 onDirection = new Vector2(0f, -1f);
	public Vector2 offDirection = Vector2.up;
	protected float timer;
	Vector2 shown;

	public virtual void AddControls()
	{
		if (root != null)
			return;
		root = UISystem.CreateControl<UIControl_Container>(rootName);
		game.The.ui.Add(root, true, -1);
		// The template's own position is saved before any move, because Place offsets from it.
		shown = root.GetPos();
		Place();
		RootCreated();
	}

	public virtual void RootCreated()
	{
	}

	public virtual void RemoveControls()
	{
		if (root != null)
		{
			game.The.ui.Remove(root);
			root = null;
		}
	}

	public virtual void Cleanup()
	{
		RemoveControls();
	}

	public void StartSlideIn()
	{
		state = STATE_IN;
		timer = 0f;
		if (root == null)
			AddControls();
		Place();
	}

	public virtual void StartSlideOut()
	{
		// Repeated calls while already sliding out do not restart the timer.
		if (state == STATE_OUT)
			return;
		state = STATE_OUT;
		timer = 0f;
		Place();
	}

	public virtual void FinishedSlideIn()
	{
	}

	public virtual void FinishedSlideOut()
	{
	}

	public virtual void Update(float elapsed)
	{
		if (state == STATE_IN)
		{
			timer += elapsed;
			if (timer >= inTime)
			{
				state = STATE_SHOWN;
				Place();
				FinishedSlideIn();
				// Returns early because Place has already put the root in its final spot.
				return;
			}
		}
		else if (state == STATE_OUT)
		{
			timer += elapsed;
			if (timer >= outTime)
			{
				state = STATE_NONE;
				RemoveControls();
				FinishedSlideOut();
				return;
			}
		}
		Place();
	}

	// The root's place: the template's, a screen away along the direction at the start of a slide.
	void Place()
	{
		if (root == null)
			return;
		float away = 0f;
		Vector2 direction = onDirection;
		// For example, at timer 0.25 of an inTime of 0.5, away is 0.5, so with onDirection (0, -1)
		// the root sits at shown.y plus half of Screen.height.
		if (state == STATE_IN)
			away = inTime > 0f ? 1f - timer / inTime : 0f;
		else if (state == STATE_OUT)
		{
			// A zero outTime puts the root a full screen away at once.
			away = outTime > 0f ? timer / outTime : 1f;
			direction = offDirection;
		}
		away = Mathf.Clamp01(away);
		root.SetPos(shown.x + direction.x * Screen.width * away, shown.y - direction.y * Screen.height * away);
	}
}
