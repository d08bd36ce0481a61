/*
 * A vertical progress bar with two layers, built the same way as ProgressBarSide but driving the
 * height of backBar and frontBar. After each change it calls DrawCallChanged and Realign on the
 * child. It also tracks the front colour, so frontColor can be changed after AddControls. Progress
 * from 0 to 1 maps onto a height that is never less than aspect. Callers call AddControls once,
 * then Update each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using Priralin;
using Fungus.Mobile;




public class ProgressBarUp
{		
	
	public Priralin.UIControl_DrawCall barRoot;

	public Priralin.UIControl_Container     parent;
	public Priralin.UIControl_NineSlice     backBar;
	
	public Priralin.UIControl_NineSlice     frontBar;
	
	public float							progressFront;
	public float							progressBack;

	
	public string frontColor  = "50,239,0,255";
	public string backColor 	 	= "40,188,0,255";
	public string	offset			= "0,0";
	public string barRootName = "progressBarUp";
	
	
	/// <summary>
	/// Holds the colour last applied, so a new frontColor is picked up by the next UpdateProgress.
	/// </summary>
	public string lastFrontColor = "";
	/// <summary>
	/// Starting at -1 makes the first UpdateProgress write both heights.
	/// </summary>
	public float lastProgressFront = -1;
	public float lastProgressBack = -1;
	
	/// <summary>
	/// Height fraction of an empty bar.
	/// </summary>
	public float aspect = .25f;
	
	
	
	public ProgressBarUp()  
	{
	}
	
	public void AddControls()
	{
		barRoot = Priralin.UISystem.CreateControl<Priralin.UIControl_DrawCall>(barRootName);
		barRoot.MakeInfoUnique();
		barRoot.info.offset = offset;
		
		backBar = barRoot.FindControl<Priralin.UIControl_NineSlice>("backBar",true);
		backBar.MakeInfoUnique();
		backBar.info.color = backColor;
		frontBar = barRoot.FindControl<Priralin.UIControl_NineSlice>("frontBar",true);
		frontBar.MakeInfoUnique();
		frontBar.info.color = frontColor;
		
		lastFrontColor = frontColor;
		UpdateProgress();
		
		if (parent != null) parent.Add<UIControl_DrawCall>(barRoot);
		else game.The.ui.Add<UIControl_DrawCall>(barRoot);
	}


	public void UpdateProgress()
	{	
		if (progressFront != lastProgressFront)
		{	
			float maxProg = (1 - aspect);
			// e.g. progress 0.5 gives 0.25 + 0.5*0.75 = 0.625, written as "62.5%h".
			float newProg = aspect + progressFront*maxProg;
			
			frontBar.info.height = "" + (100*newProg)+ "%h";
			// After the height string changes, the draw call is flagged and the control realigned.
			frontBar.DrawCallChanged();
			frontBar.Realign();
			lastProgressFront = progressFront;
		}
		
		if (progressBack != lastProgressBack)
		{	
			float maxProg = (1 - aspect);
			float newProg = aspect + progressBack*maxProg;
			backBar.info.height= "" + (100*newProg)+ "%h";
			backBar.DrawCallChanged();
			backBar.Realign();
			lastProgressBack = progressBack;
		}		
		
		if (frontColor != lastFrontColor) {
			frontBar.info.color = frontColor;
			frontBar.DrawCallChanged();
			lastFrontColor = frontColor;
		}
		
	}

	public void RemoveControls()
	{
		//remove draw call

		if (barRoot != null && parent == null)
			game.The.ui.Remove(barRoot);

		barRoot = null;
	}

	public void Update(float elapsed)
	{
		UpdateProgress();
	}

}
