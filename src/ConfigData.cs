using UnityEngine;

/// <summary>
/// Tuning values. On level-up, statsPerLevel points go first to one random stat, and any remainder
/// goes to a different random stat.
/// </summary>
public class ConfigData
{	
	//xp gains and growth
	public int levelXPBase; //this is for just level increases
	
	public double levelXPIncrease;
	
	//marbles
	public int levelMarblesBase; //this is for just level increases
	
	/// <summary>
	/// The level-up marble award is levelMarblesBase + levelMarblesIncrease × level, using the
	/// level before it is raised. For example, 10 + 5×3 = 25.
	/// </summary>
	public int levelMarblesIncrease;
	
	//marble exchange rate
	public int marbleExchange;
	
	//gear effect modifierxsp
	public double gearEffect;
	//level modifier
	public double levelEffect;
	
	
	//levels
	public int statsPerLevel;
	
	//minigames
	//ENERGY
	//energy used in a game
	public double energyPerGame;	
	public double energyPerGame2Chars;
	public double energyPerGameMoreChars;
	
	//fun
	//fun gained in a game
	public double funPerGame;
	
	
	//economy
	public int startMarbles;
	public int startPiggies;
	public int iapPiggiesMult;
	
	//wardrobe
	public int wardrobeSpaceGain;
	public double wardrobeBaseCostPerSize;
	public double wardrobeRemoveCost;
	
	
	//present bonus
	public double presentModSkate;
	public double presentModPogo;
	public double presentModSing;
	public double presentModMemory;
	
	//accessory
	//chance that an accessory is picked from a present
	public double accChance;
	
	public double accChanceMore2;
	//chance that a piggy bank is opened instead
	
	public double pigChance;	
	public double pigChanceMore3;
	public double pigChanceMore5;
	//Chance Bank Present
	public int maxChancePigs;
	//present quantity of piggies
	public int minPresentPigs;
	
	public int maxPresentPigs;	
	//marble bonnus
	public int minPresentMarbles;
	
	public int maxPresentMarbles;
	
	
	
	public int returnAdsGoogle;
	public int homeAdsGoogle;
	public int homeAdsOffsetGoogle;
	public int endGameAdsGoogle;
	
	public int returnAdsApple;
	public int homeAdsApple;
	public int homeAdsOffsetApple;
	public int endGameAdsApple;
}
