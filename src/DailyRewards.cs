using UnityEngine;

public static class DailyRewards
{
	public delegate void GiveRewardCallback(int day);

	const string lastDayKey = "DailyRewards_LastDay";
	const string dayKey = "DailyRewards_Day";

	// once per calendar day: day = consecutive days of play - 1; a missed day starts again at 0
	public static void StartCheck(GiveRewardCallback callback)
	{
		int today = game.GetDaysFromTick();
		int lastDay = PlayerPrefs.GetInt(lastDayKey, -1);
		if (lastDay == today)
			return;
		int day = 0;
		if (lastDay == today - 1)
			day = PlayerPrefs.GetInt(dayKey, 0) + 1;
		PlayerPrefs.SetInt(lastDayKey, today);
		PlayerPrefs.SetInt(dayKey, day);
		callback(day);
	}
}
