/*
 * Games-room version of the fixed screen, whose six move buttons map to home, four mini-games and
 * a more-apps link. When the selected character reaches a button, ProcessDestination fades out,
 * shows more apps, or offers food or a drink to a hungry or tired character. OnFadedOut then
 * starts the matching game with that character, cleans up and unloads unused assets.
 */
using UnityEngine;
using System;
using Priralin;

public class GamesRoomScreen : FixedScreen
{
	public const int COMMAND_HOME = 0;
	public const int COMMAND_POGO = 1;
	public const int COMMAND_MEMORY = 2;
	public const int COMMAND_SKATE = 3;
	public const int COMMAND_SING = 4;
	public const int COMMAND_MORE_GAMES = 5;
	public const int NUM_COMMANDS = 6;

	public GamesRoomScreen() : base(NUM_COMMANDS)
	{
		rootName = "gamesRoot";
	}

	public override void ProcessDestination(CharacterControl_Home ctrl)
	{
		// Only the selected character's arrival counts; calls for other controllers return early
		// and leave destination set.
		if( destination < 0 || ctrl.theChar.charId != charControllers[selectedChar].theChar.charId )
			return;
		
		switch( destination )
		{
		case COMMAND_MORE_GAMES:
			Analytics.LogEvent("More Apps Shown", null, false);
			Adverts.ShowMoreApps();
			pressTimer = 0.1f;
			break;

		case COMMAND_HOME:
			FadeOut(1.0f, destination);
			break;

		default:
			// Hunger is checked before energy, so a character low on both is offered food first;
			// passParam 0 or 1 becomes the food store tab in ChoiceMade.
			if( ctrl.theChar.fed < 0.01f )
			{
				AddChoicePopup("I'm Too Hungry To Play\n\nFeed Monster Now?", "Yes", "No", 0);
				pressTimer = 0.1f;
			}
			else if( ctrl.theChar.energy < 0.01f )
			{
				AddChoicePopup("I'm Too Tired To Play\n\nGive A Drink To Refresh?", "Yes", "No", 1);
				Analytics.LogEvent("Hit Energy Limit", null, false);
				pressTimer = 0.1f;
			}
			else
			{
				FadeOut(1.0f, destination);
			}
			break;
		}
		destination = -1;
	}

	public override void ChoiceMade(int choice, int passParam)
	{
		base.ChoiceMade(choice,passParam);
		if( choice == 1 )
		{
			AddFoodStorePopup(passParam);
		}
	}

	public override bool OnFadedOut(int option)
	{
		if( base.OnFadedOut(option) )
			return true;
		
		// Without a selection no game can start, so the screen goes home instead. RemoveControls
		// runs before the switch but Cleanup only after it, because the game calls still read
		// charControllers.
		if( selectedChar < 0 )
			option = COMMAND_HOME;
		
		RemoveControls();
		switch( option )
		{
		case COMMAND_HOME:
			game.GoToHome(true);
			break;
			
		case COMMAND_POGO:
		{
			game.StartClimbGame(charControllers[selectedChar].theChar);
			break;
		}
			
		case COMMAND_MEMORY:
		{
			game.StartSimonGame(charControllers[selectedChar].theChar);
			break;
		}
			
		case COMMAND_SKATE:
		{
			game.StartJumpGame(charControllers[selectedChar].theChar);
			break;
		}
			
		case COMMAND_SING:
		{
			game.StartMusicGame(charControllers[selectedChar].theChar);
			break;
		}
			
		default:
			game.GoToHome(true);
			break;
		}
		
		Cleanup();
		Resources.UnloadUnusedAssets();
		GC.Collect();
		return false;
	}

	public override bool Update(float elapsed)
	{
		return base.Update(elapsed);
	}
}
