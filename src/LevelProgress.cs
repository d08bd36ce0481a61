using UnityEngine;

// A pet's levels in one minigame (GameScreen.MINIGAMES_*): the last level won is saved,
// and each level draws its own random numbers, so a level is the same every time it is tried.
public class LevelProgress
{
	public int charId;
	public int gameIdx;

	public int LevelComplete = 0;
	public int currentLevel = 1;

	private System.Random random = new System.Random(0);

	public LevelProgress(int ch, int gameI)
	{
		charId = ch;
		gameIdx = gameI;

		if (charId >= 0)
			LevelComplete = PlayerPrefs.GetInt(Key(), 0);
	}

	string Key()
	{
		return "LevelComplete_" + charId + "_" + gameIdx;
	}

	public void StartLastLevel()
	{
		currentLevel = LevelComplete + 1;
		random = new System.Random(1000 * gameIdx + currentLevel);
	}

	// 0 at level 1, growing with the level towards 1
	public float GetDifficulty()
	{
		float l = currentLevel - 1;
		return l / (l + 10.0f);
	}

	// true only for the first win of the current level
	public bool LevelCompleted()
	{
		if (currentLevel <= LevelComplete)
			return false;

		LevelComplete = currentLevel;

		if (charId >= 0)
			PlayerPrefs.SetInt(Key(), LevelComplete);

		return true;
	}

	public float NextFloat()
	{
		return (float)random.NextDouble();
	}

	public float NextFloat(float min, float max)
	{
		return min + (max - min) * NextFloat();
	}

	// max exclusive, as Random.Range
	public int NextInt(int min, int max)
	{
		return random.Next(min, max);
	}
}
