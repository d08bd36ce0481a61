using UnityEngine;

// plays the sing game's notes: the pet's hit sound at the pitch of the note's semitone
public class TunePlayer
{
	static TunePlayer instance;

	public string hitSoundName;
	public bool playOver;

	public static TunePlayer The()
	{
		if (instance == null)
			instance = new TunePlayer();
		return instance;
	}

	// note and shift in semitones (the song's adjustment rides on shift); note -1000 is a miss: silence
	public static void PlayNote(int note, float length, float shift)
	{
		if (note <= -1000)
			return;
		TunePlayer t = The();
		float pitch = Mathf.Pow(2f, (note + Mathf.RoundToInt(shift)) / 12f);
		AudioClip clip = Resources.Load("Sounds/Notes/" + t.hitSoundName) as AudioClip;
		if (clip != null)
			Debug.Log("[sound] note " + t.hitSoundName + " pitch " + pitch.ToString("0.000") + " for " + length + "s" + (t.playOver ? " over" : ""));
	}
}
