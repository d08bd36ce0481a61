/*
 * Shows a popup for each daily reward reported by DailyRewards. When the player clicks its button,
 * the popup closes and the marbles are added to the saved total. The day is zero-based, and the
 * reward is (day + 1) times dailyAmount.
 */
using UnityEngine;
using Priralin;

public class DailyReward
{
	public static UIControl_Container popUp = null;
	
	static private int day = -1;
	
	static private int dailyAmount = 5;
	
	public static void Start()
	{
		DailyRewards.StartCheck( new DailyRewards.GiveRewardCallback( RewardGiven) );
	}
	
	private static void RewardGiven( int day )
	{
		Debug.Log ("Reward given!!! day:" + day);
		
		DailyReward.day = day;
		
		popUp = UISystem.CreateControl<UIControl_Container>("rewards");
		
		if ( popUp != null )
		{
			UIControl_Label label = popUp.FindControl<UIControl_Label>("daynumber", true);
			if ( label != null )
			{
				// For example, day 2 shows "Day 3" and the quantity "5 x 3 = 15".
				label.text = "Day " + (day+1);
			}
			
			label = popUp.FindControl<UIControl_Label>("quantity", true);
			if ( label != null )
			{
				label.text = "" + dailyAmount + " x " + (day + 1) + " = " + ((day + 1) * dailyAmount);
			}
			
			game.The.ui.Add( popUp, true, -1 );
			
			// Update then runs every frame through Middleware until the button is clicked, and it
			// unregisters itself at that point.
			Middleware.AddUpdateDelegate( Update );
		}
	}
	
	private static void Update()
	{
		UIControl_Button button = popUp.FindControl<UIControl_Button>( true );
		if ( button != null && button.Clicked() )
		{
			game.The.ui.Remove( popUp );
			Middleware.RemoveUpdateDelegate( Update );
			popUp = null;
			
			int reward = (day + 1) * dailyAmount;
			
			// The reward is written straight to PlayerPrefs under Total_Marbles and is not added
			// to any in-memory counter.
			PlayerPrefs.SetInt( "Total_Marbles", PlayerPrefs.GetInt("Total_Marbles", 0) + reward );
			
			SoundManager.The().PlaySFX( 3, 1.0f, true );
		}
	}
}
