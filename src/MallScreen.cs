/*
 * Mall screen with three commands that opens the accessory or pet store popup when the selected
 * character reaches a shop. Any other destination fades out, and every fade-out leads back to the
 * home screen.
 */
using System;
using UnityEngine;
using Priralin;

public class MallScreen : FixedScreen
{
	public const int COMMAND_HOME = 0;
	
	public const int COMMAND_STUFFSHOP = 1;
	public const int COMMAND_PETSHOP = 2;
	
	public const int NUM_COMMANDS = 3;
	
	public MallScreen ()
		: base(NUM_COMMANDS)
	{
        this.rootName = "mallRoot";
    }
	
	/// <summary>
	/// Acts only when a destination is pending and the arriving character is the selected one;
	/// destination is reset to -1 so the action fires once.
	/// </summary>
	public override void ProcessDestination (CharacterControl_Home ctrl)
	{
		if(this.destination >= 0 && ctrl.theChar.charId == this.charControllers[selectedChar].theChar.charId)
		{
			switch(destination)
			{
			case COMMAND_PETSHOP:
				this.AddPetStorePopup(0);
				this.pressTimer = 0.1f;
				break;
			case COMMAND_STUFFSHOP:
				this.AddAccessoryStorePopup(0);
				this.pressTimer = 0.1f;
				break;
			default:
				this.FadeOut(1, destination);
				break;
			}
			
			this.destination = -1;
		}
	}
	
	public override bool OnFadedOut(int option)
	{
		if(base.OnFadedOut(option))
		{
			this.Cleanup();
			return true;
		}
		
        // Without a selected character the option is forced to COMMAND_HOME; every option leads
        // home.
        if (selectedChar < 0)
            option = COMMAND_HOME;

        this.RemoveControls();
		
		switch(option)
		{
		case COMMAND_HOME:					
            game.GoToHome(true);
			break;
		default:
            game.GoToHome(true);
			break;
		}
		
		// After leaving, unused assets are unloaded and a garbage collection is forced.
		this.Cleanup();
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		return false;
	}
	
	public override bool Update (float elapsed)
	{				
		return base.Update(elapsed);
	}	
}
