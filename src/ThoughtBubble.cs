/*
 * Shows a thought label that follows a character and fades in and out on a fixed timeline, then
 * asks the character to remove it. The controls are created when the character starts rendering
 * and removed when it stops. The last colour, depth, offset and size that were applied are cached,
 * so the UI is only updated when one of them changes.
 */
using UnityEngine;
using Priralin;

public class ThoughtBubble
{
	public UIControl_Container root  = null;
	public UIControl_Label thoughtText;
	
	private Character theChar;
	
	private string lastDim = "";
	private string dimensions;
	
	private bool rendering = false;
	
	private float timer;
	private string text;
	
	/// <summary>
	/// Set to a value meant to differ from any real zOffset, so the first frame always applies the
	/// depth; StopRendering sets it again.
	/// </summary>
	private float lastZ = 1000.0f;
	private int lastOn = -1;
	
	public ThoughtBubble( Character ch, string txt )
	{
		theChar = ch;
		text = txt;
	}
	
	public void UpdateSize()
	{
		if (theChar == null) 
		return;
		
		float wid = theChar.widPerc;
		
		// The bubble is square and sized from the character's width. For example, a widPerc of 0.3
		// gives "30%sw,30%sw". It is only worked out when rendering starts.
		dimensions = "" + (100.0f * wid) + "%sw";
		dimensions = dimensions + "," + dimensions;
	}
	
	public void StopRendering()
	{
		if ( root != null )
		{	
			game.The.ui.Remove( root );
			
			root = null;
		}
		// Clearing the caches makes the next StartRendering apply every value again. The timer is
		// not reset, so the timeline carries on from where it stopped.
		rendering = false;
		lastDim = "";
		lastZ = 1000.0f;
		lastOn = -1;
	}
	
	public void StartRendering()
	{
		UpdateSize();
		
		root = UISystem.CreateControl<UIControl_Container>("thoughtBubble");
		
		root.MakeInfoUnique();
		
		game.The.ui.Add( root, true, -1 );
		
		thoughtText = root.FindControl<UIControl_Label>("thoughtText", true);
		
		thoughtText.MakeInfoUnique();
		
		thoughtText.info.color = "62,44,0,0";
		
		thoughtText.text = text;
		
		rendering = true;
	}
	
	public void RenderUpdate( float elapsed )
	{
		if ( !rendering )
		{
			StartRendering();
		}
		
		bool updatePosition = false;
		
		timer += elapsed;
		
		float alpha = 0.0f;
		
		// The timeline is hidden until 1.8 seconds, fades in until 2.2, stays fully shown until
		// 5.7, fades out until 6.1 and stays hidden until 7.0. For example, at 2.0 seconds the
		// alpha is 0.5, which gives onAlpha 127.
		if ( timer < 1.8f )
		{
			alpha = 0.0f;
		}
		else if ( timer < 2.2f )
		{
			alpha = (timer - 1.8f) / (2.2f - 1.8f);
		}
		else if ( timer < 5.7f )
		{
			alpha = 1.0f;
		}
		else if ( timer < 6.1f )
		{
			alpha = (6.1f - timer) / (6.1f - 5.7f);
		}
		else if ( timer < 7.0f )
		{
			alpha = 0.0f;
		}
		else
		{
			theChar.RemoveThought();
			
			return;
		}
		
		int onAlpha = (int)(255.0f * alpha);
		
		if ( onAlpha > 255 ) onAlpha = 255;
		if ( onAlpha < 0 ) onAlpha = 0;
		
		if ( onAlpha != lastOn )
		{
			thoughtText.info.color = "62,44,0," + onAlpha;
			
			thoughtText.DrawCallChanged();
			
			lastOn = onAlpha;
		}
		
		if ( lastZ != theChar.zOffset )
		{
			// The bubble is drawn slightly in front of the character.
			root.info.zOffset = theChar.zOffset - 0.2f;
			lastZ = theChar.zOffset;
			updatePosition = true;
		}
		
		string pos = "" + (100.0f * theChar.position.x) + "%," + (100.0f * theChar.position.y) + "%";
		if ( pos != root.info.offset )
		{
			root.info.offset = pos;
			updatePosition = true;
		}
		
		// A size change needs a full Realign, which also covers any position change, so Reposition
		// is only needed when the size is unchanged.
		if ( lastDim != dimensions )
		{
			root.info.size = dimensions;
			lastDim = dimensions;
			
			root.Realign();
		}
		else if ( updatePosition )
		{
			root.Reposition();
		}
	}
	
	public void Update( float elapsed )
	{	
		if ( theChar == null )
		return;
		
		if ( theChar.rendering )
		{
			RenderUpdate( elapsed );
		}
		else if ( rendering )
		{
			StopRendering();
		}
	}
}
