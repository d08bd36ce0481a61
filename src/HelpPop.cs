/*
 * Shows a sliding popup with a title, a message and one button, and tells its Messenger through
 * HelpSlidOut once it has slid away. Clicks are only accepted after the slide in has finished and
 * pressTimer has run down.
 */
using UnityEngine;
using Priralin;

public class HelpPop : SlideOn
{
	public Messenger callback;
	public bool displaying = false;
	
	private UIControl_Label titleLabel;
	private UIControl_Label textLabel;
	private UIControl_Button button;
	
	public string title = "";
	public string text = "";
	
	public float pressTimer = 0.7f; //this causes the popup not to accept presses right way (user may not have seen it)
	
	public HelpPop( Messenger pass, string tit, string txt )
	{
		rootName = "helpPop";
	
		inTime = 0.4f;
		outTime = 0.4f; 
		
		// The popup leaves in the same direction it came in from.
		offDirection = onDirection;
	
		callback = pass;
		
		title = tit;
		text = txt;
		
		StartSlideIn();
	}
	
	public override void AddControls()
	{
		base.AddControls();
		
		// The labels and the button are looked up by name across the whole UI, using the title and
		// text set in the constructor.
		textLabel = game.The.ui.FindControl<UIControl_Label>("message_text", true);
		textLabel.text = text;
		
		titleLabel = game.The.ui.FindControl<UIControl_Label>("title_text", true);
		titleLabel.text = title;
		
		button = game.The.ui.FindControl<UIControl_Button>("helpButton", true);
	}
	
	public override void FinishedSlideIn()
	{
		base.FinishedSlideIn();
		
		displaying = true;
	}
	
	public override void FinishedSlideOut()
	{
		base.FinishedSlideOut();
		
		callback.HelpSlidOut();
	}
	
	public override void Update( float elapsed )
	{
		if ( displaying )
		{
			// The 0.7-second delay only starts after the slide in, so clicks during the animation
			// and shortly after it are ignored.
			if ( pressTimer > 0.0f )
			{
				pressTimer -= elapsed;
			}
			else if ( button != null && button.ClickedOnce() )
			{
				StartSlideOut();
			}
		}
		
		base.Update( elapsed );
	}
}
