using UnityEngine;

// One of the monster types the pet store sells (Resources/Config/Characters.txt, in typeId order).
public class CharacterType
{
	public const int type_fluffy = 0;
	public const int type_kat = 1;
	public const int type_pony = 2;
	public const int type_rabbit = 3;
	public const int type_unicorn = 4;
	public const int type_lion = 5;
	public const int type_panda = 6;
	public const int type_cattle = 7;
	public const int type_zebra = 8;
	public const int type_pegasus = 9;
	public const int type_white_tiger = 10;
	public const int type_rabbit_gold = 11;
	public const int type_fluffy_gold = 12;

	public class Options
	{
		public string name;
		public string description;
		public string iconPath;
		public int cost;	// < 0: piggies
		public int rarity;
		public string type;	// the pet store's tab
		public int songIndex;
		public SongConfig songConfig;
	}

	public int typeId;
	public Options options;

	// where hats and glasses sit on this type's images (read when a pet of the type first wears one)
	public Placement placement;

	public CharacterType(int id, Options opt)
	{
		typeId = id;
		options = opt;
	}

	public void PlayNoise()
	{
		PlayNoisePitch(1.0f);
	}

	public void PlayNoiseRandomPitch(float range)
	{
		PlayNoisePitch(1.0f + Random.Range(-range, range));
	}

	void PlayNoisePitch(float pitch)
	{
		AudioClip clip = Resources.Load("Sounds/Characters/" + options.iconPath) as AudioClip;
		if (clip != null)
			Debug.Log("[sound] " + options.name + " noise pitch " + pitch.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
	}
}
