/*
 * Shows a sliding popup with a message and two buttons, then reports which button was pressed.
 * Clicks are ignored until the popup has finished sliding in and pressTimer has run out. A click
 * records the choice and starts the slide out. When the slide out finishes, the choice and the
 * constructor's pass value go back to the Messenger through ChoiceMade.
 */
using UnityEngine;
using Priralin;

public class ChoicePop : SlideOn
{
	public Messenger callback;
	public bool displaying = false;
	
	private UIControl_Label textLabel;
	private UIControl_Button button1;
	private UIControl_Button button2;
	
	public string text = "";
	public string buttonText1 = "";
	public string buttonText2 = "";
	
	/// <summary>
	/// Stays -1 if the popup slides out without a button being pressed; otherwise it is 1 or 2.
	/// </summary>
	private int choice = -1;
	
	private int passParam;
	
	public float pressTimer = 0.7f; //this causes the popup not to accept presses right way (user may not have seen it)
	
	public ChoicePop( Messenger pass, string txt, string but1, string but2, int passPar = 0 )
	{
		rootName = "choicePop";
	
		inTime = 0.4f;
		outTime = 0.4f; 
		
		passParam = passPar;
		
		// The popup leaves in the same direction it came in from.
		offDirection = onDirection;
	
		callback = pass;
		
		text = txt;
		buttonText1 = but1;
		buttonText2 = but2;
		
		StartSlideIn();
	}
	
	public override void AddControls()
	{
		base.AddControls();
		
		// The controls are looked up by name across the whole UI. The text fields must already be
		// set, as the constructor does before it calls StartSlideIn.
		textLabel = game.The.ui.FindControl<UIControl_Label>("message_text", true);
		textLabel.text = text;
		
		button1 = game.The.ui.FindControl<UIControl_Button>("button1", true);
		button1.SetTextInChildLabels( buttonText1 );
		
		button2 = game.The.ui.FindControl<UIControl_Button>("button2", true);
		button2.SetTextInChildLabels( buttonText2 );
	}
	
	public override void FinishedSlideIn()
	{
		base.FinishedSlideIn();
		
		displaying = true;
	}
	
	public override void FinishedSlideOut()
	{
		base.FinishedSlideOut();
		
		callback.ChoiceMade( choice, passParam );
	}
	
	public override void Update( float elapsed )
	{
		if ( displaying )
		{
			// The delay only counts down after the slide in has finished, so clicks made during
			// the animation or the first 0.7 seconds afterwards are dropped.
			if ( pressTimer > 0.0f )
			{
				pressTimer -= elapsed;
			}
			else if ( button1 != null && button1.ClickedOnce() )
			{
				choice = 1;
				StartSlideOut();
			}
			else if ( button2 != null && button2.ClickedOnce() )
			{
				choice = 2;
				StartSlideOut();
			}
		}
		
		base.Update( elapsed );
	}
}
