/*
 * Plays nothing itself: each Play call loads a clip and only logs it. It tracks the background's
 * index and volume, plus two timed jobs that Update advances: a delayed background start and a
 * volume fade. A fade to a lower volume also schedules a return to the earlier volume two seconds
 * after the fade's own time.
 */
using UnityEngine;

// clips by index from Resources: Sounds/SFX/SFX_<n>, Sounds/Background/Background_<n>, Sounds/Voice/Voice_<n>
public class SoundManager
{
	static SoundManager instance;

	public int playingBackIdx = -1;
	public float backVolume = 0f;

	// the background waiting to start (PlayBackground's delay)
	int pendingBackIdx = -1;
	float pendingTimer = 0f;
	float pendingVolume = 0f;
	bool pendingLoop = false;

	// a volume change in progress (a voice ducks the music, then it comes back)
	float volumeTarget = -1f;
	float volumeTimer = 0f;
	float restoreVolume = -1f;
	float restoreTimer = 0f;

	public static SoundManager The()
	{
		if (instance == null)
			instance = new SoundManager();
		return instance;
	}

	AudioClip Load(string path)
	{
		return Resources.Load(path) as AudioClip;
	}

	public void PlaySFX(int idx, float volume = 1.0f, bool interrupt = false)
	{
		AudioClip clip = Load("Sounds/SFX/SFX_" + idx);
		if (clip != null)
			Debug.Log("[sound] sfx " + idx + " volume " + volume);
	}

	// starts background idx after startIn seconds (at once if <= 0)
	public void PlayBackground(int idx, float startIn, float volume, bool loop = false)
	{
		pendingBackIdx = idx;
		pendingTimer = startIn;
		pendingVolume = volume;
		pendingLoop = loop;
		if (startIn <= 0f)
			StartPending();
	}

	void StartPending()
	{
		AudioClip clip = Load("Sounds/Background/Background_" + pendingBackIdx);
		playingBackIdx = pendingBackIdx;
		backVolume = pendingVolume;
		pendingBackIdx = -1;
		if (clip != null)
			Debug.Log("[sound] background " + playingBackIdx + (pendingLoop ? " looped" : "") + " volume " + backVolume);
	}

	public void PlayVoice(int idx)
	{
		AudioClip clip = Load("Sounds/Voice/Voice_" + idx);
		if (clip != null)
			Debug.Log("[sound] voice " + idx);
	}

	// the background's volume goes to volume over time seconds
	public void ChangeVolume(float volume, float time)
	{
		// Only the first duck remembers the volume. For example, with backVolume 1,
		// ChangeVolume(0.3, 0.5) stores restoreVolume 1 and restoreTimer 2.5, so after 2.5 s of
		// Update calls the volume fades back to 1 over 0.5 s.
		if (restoreVolume < 0f && volume < backVolume)
		{
			restoreVolume = backVolume;
			restoreTimer = time + 2.0f;
		}
		volumeTarget = volume;
		volumeTimer = time;
		if (time <= 0f)
			SetVolume(volume);
	}

	void SetVolume(float volume)
	{
		backVolume = volume;
		volumeTarget = -1f;
	}

	public void ClearTimers()
	{
		// The current volume and playingBackIdx stay as they are; only pending work is dropped.
		pendingBackIdx = -1;
		volumeTarget = -1f;
		restoreVolume = -1f;
	}

	public void Update(float elapsed)
	{
		if (pendingBackIdx >= 0)
		{
			pendingTimer -= elapsed;
			if (pendingTimer <= 0f)
				StartPending();
		}
		if (volumeTarget >= 0f)
		{
			// The last step snaps exactly to the target and ends the fade.
			if (volumeTimer <= elapsed)
				SetVolume(volumeTarget);
			else
			{
				// Moving the fraction elapsed/volumeTimer of the remaining gap keeps the fade
				// linear: from 1 to 0.3 over 0.5 s in 0.1 s steps gives 0.86, then 0.72, and so
				// on.
				backVolume += (volumeTarget - backVolume) * elapsed / volumeTimer;
				volumeTimer -= elapsed;
			}
		}
		if (restoreVolume >= 0f)
		{
			restoreTimer -= elapsed;
			if (restoreTimer <= 0f)
			{
				// Raising the volume does not re-arm a restore, and restoreVolume is cleared just
				// after, so this runs once.
				ChangeVolume(restoreVolume, 0.5f);
				restoreVolume = -1f;
			}
		}
	}
}
