/*
 * Shows a character's energy, fed and fun values as three progress bars, each coloured by
 * game.GetGradientColour, inside one container. The container goes under parent if one is set,
 * otherwise under the global UI. ThoughtData only holds arrays of thought strings by mood.
 */
using UnityEngine;
using Priralin;

public class StatBars
{
	//types
	public const int BAR_ENERGY = 0;
	public const int BAR_FED = 1;
	public const int BAR_FUN = 2;
	
	//types
	private const int NUM_BARS = 3;
	
	public Character theChar;
	protected Character lastChar = null;
	
	public UIControl_Container statsRoot;
	public UIControl_Container parent;
	
	public ProgressBarUp[] bars = new ProgressBarUp[NUM_BARS];
	
	//positioning
	public string offset = "0,0";
	public float separate = 0.075f;
	public float overallScale = 1.0f;
	
	public StatBars( Character ch )
	{
		theChar = ch;
		lastChar = theChar;
		
		for ( int a = 0; a < NUM_BARS; ++a )
		{
			bars[a] = new ProgressBarUp();
		}
	}
	
	public virtual void AddControls()
	{			
		// The controls are created only once; RemoveControls clears statsRoot so they can be added
		// again.
		if ( statsRoot != null)
			return;
		
		statsRoot = UISystem.CreateControl<UIControl_Container>("statsRoot");
		
		statsRoot.MakeInfoUnique();
		
		statsRoot.info.offset = offset;
		
		// The size is a percentage of the screen width and height. For example, an overallScale of
		// 0.5 gives "50%sw,50%sh".
		statsRoot.info.size = "" + (overallScale * 100.0f) + "%sw," + (overallScale * 100.0f) + "%sh";
		
		UpdateBarInfo();
		
		for ( int a = 0; a < NUM_BARS; ++a )
		{
			bars[a].parent = statsRoot;
			
			// The bars are spaced by separate, a fraction of height. With 0.075, the bars sit at
			// 0, 7.5 and 15 percent.
			bars[a].offset = "" + (a * separate * 100.0f) + "%h,0";
			
			bars[a].AddControls();
		}
		
		if ( parent != null )
		parent.Add( statsRoot, true, -1 );
		else
		game.The.ui.Add( statsRoot, true, -1 );
	}
	
	public void UpdateBarInfo()
	{
		bars[BAR_ENERGY].progressFront = theChar.energy;
		bars[BAR_FUN].progressFront = theChar.fun;
		bars[BAR_FED].progressFront = theChar.fed;
		
		for ( int a = 0; a < NUM_BARS; ++a )
		{
			bars[a].frontColor = game.GetGradientColour( bars[a].progressFront );
		}
	}
	
	public virtual void UpdateInfo()
	{
		UpdateBarInfo();
		
		lastChar = theChar;
	}
	
	public virtual void RemoveControls()
	{			
		if ( statsRoot != null)
		{
			if ( parent != null )
			parent.Remove( statsRoot );
			else
			game.The.ui.Remove( statsRoot );
			
			statsRoot = null;
		}
		
		for ( int a = 0; a < NUM_BARS; ++a )
		{
			bars[a].RemoveControls();
		}
	}
	
	public virtual void Update( float elapsed )
	{
		// Values are refreshed only when theChar points to a different character. Changes to the
		// same character's stats need UpdateInfo or UpdateBarInfo to be called.
		if ( lastChar != theChar )
		{
			UpdateInfo();
		}
		
		for ( int a = 0; a < NUM_BARS; ++a )
		{
			if ( bars[a] != null )
				bars[a].Update( elapsed );
		}
	}	
}

public class ThoughtData
{
	public string[] happyThoughts;
	public string[] sadThoughts;
	public string[] hungryThoughts;
	public string[] tiredThoughts;
	public string[] boredThoughts;
}
