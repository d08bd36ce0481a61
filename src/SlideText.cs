/*
 * Constructing one starts a sideways slide straight away, and the text is written into the
 * template's labels. Update counts stayTime down only while the message is shown. At zero, the
 * base slide-out runs, and when it ends the callback is told.
 */
using UnityEngine;
using Priralin;

// A message that slides in, stays stayTime, slides out, then tells the callback SlideFinished.
public class SlideText : SlideOn
{
	public Messenger callback;
	public string text;
	public float stayTime = 1.5f;

	public SlideText(Messenger pass, string txt)
	{
		callback = pass;
		text = txt;
		rootName = "slideText";
		inTime = 0.4f;
		outTime = 0.4f;
		onDirection = new Vector2(1f, 0f);
		offDirection = new Vector2(-1f, 0f);
		StartSlideIn();
	}

	public override void AddControls()
	{
		base.AddControls();
		root.SetTextInChildLabels(text);
	}

	public override void Update(float elapsed)
	{
		if (state != STATE_SHOWN)
		{
			base.Update(elapsed);
			return;
		}
		stayTime -= elapsed;
		if (stayTime <= 0f)
			StartSlideOut();
	}

	public override void FinishedSlideOut()
	{
		base.FinishedSlideOut();
		// callback must not be null, or this call throws when the slide-out ends.
		callback.SlideFinished();
	}
}
