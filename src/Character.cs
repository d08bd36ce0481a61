/*
 * Keeps one pet's stats, worn gear and drawing state. Fed, fun and energy are stored with the time
 * they were true; every read or write of them first runs ApplyTime to age them to now, and each
 * write saves all three with that time. Integer stats save one key each as they change, Save
 * writes everything and Load reads it back. StartRendering, Update and StopRendering own the
 * sprite and pass drawing on to the worn accessories. The final stats add worn gear and a level
 * bonus to the base values.
 */
using System;
using UnityEngine;
using LitJson;

// A pet. Owned pets (charId = place in the order of purchase) keep everything in PlayerPrefs;
// a pet made with charId -1 (the memory game's extras) is never saved.
public class Character
{
	// real-time change of the stats, per hour
	public const float FED_LOSS_PER_HOUR = 1.0f / 24.0f;
	public const float FUN_LOSS_PER_HOUR = 1.0f / 24.0f;
	/// <summary>
	/// Fed and fun run from 1 to 0 in 24 hours; energy fills from 0 to 1 in 6.
	/// </summary>
	public const float ENERGY_GAIN_PER_HOUR = 1.0f / 6.0f;

	public const float HUNGRY = 0.2f;

	public CharacterType type;
	public int charId;
	public string name;

	/// <summary>
	/// Next pet in purchase order; Characters keeps the owned pets as a list linked through this.
	/// </summary>
	public Character nextCharacter = null;

	public Accessory[] accessories = new Accessory[3];
	public LevelProgress[] levelProg = new LevelProgress[GameScreen.NUM_MINIGAMES];

	// rendering: position is the top-left of the pet's image, in fractions of the screen;
	// widPerc its width in fractions of the screen's width (the image is square)
	public Vector2 position;
	public float widPerc = 0.11f;
	public float zOffset = 10.0f;
	public string color = "255,255,255,255";
	public bool moving = false;
	public bool rendering = false;
	public int frame = 0;

	private UISpriteHelper sprite = null;
	private float animTimer = 0.0f;

	private ThoughtBubble thought = null;
	private float thoughtTimer = 8.0f;

	private int _level = 1;
	private int _xp = 0;
	private int _strength = 1;
	private int _intelligence = 1;
	private int _agility = 1;
	private int _confidence = 1;

	private float _fed = 0.6f;
	private float _fun = 0.6f;
	private float _energy = 1.0f;
	private long statTicks = DateTime.UtcNow.Ticks;	// when fed, fun and energy had those values

	public Character(CharacterType typ, int id, string nam)
	{
		type = typ;
		charId = id;
		name = nam;

		for (int a = 0; a < levelProg.Length; ++a)
			levelProg[a] = new LevelProgress(charId, a);
	}

	public CharacterType.Options options
	{
		get { return type.options; }
	}

	// a newly bought pet: base stats from its rarity
	public void SetNewStats()
	{
		int r = type.options.rarity;
		// Range with ints excludes its top, so each stat is rarity plus 0 to 2.
		_strength = r + UnityEngine.Random.Range(0, 3);
		_intelligence = r + UnityEngine.Random.Range(0, 3);
		_agility = r + UnityEngine.Random.Range(0, 3);
		_confidence = r + UnityEngine.Random.Range(0, 3);
	}

	string Key(string what)
	{
		// For charId 3, Key("Level") gives CharacterLevel_3, and Key("Type") gives the
		// CharacterType_ key that Characters.Load reads.
		return "Character" + what + "_" + charId;
	}

	void SetInt(string what, int v)
	{
		if (charId >= 0)
			PlayerPrefs.SetInt(Key(what), v);
	}

	public void Save()
	{
		// The guard is needed here because Type and Name are written straight to PlayerPrefs, not
		// through SetInt.
		if (charId < 0)
			return;

		PlayerPrefs.SetInt(Key("Type"), type.typeId);
		PlayerPrefs.SetString(Key("Name"), name);
		SetInt("Level", _level);
		SetInt("XP", _xp);
		SetInt("Strength", _strength);
		SetInt("Intelligence", _intelligence);
		SetInt("Agility", _agility);
		SetInt("Confidence", _confidence);
		SaveStats();
	}

	public void Load()
	{
		// Missing keys keep the current name and moods but give level 1, xp 0 and 1 for each other
		// stat.
		name = PlayerPrefs.GetString(Key("Name"), name);
		_level = PlayerPrefs.GetInt(Key("Level"), 1);
		_xp = PlayerPrefs.GetInt(Key("XP"), 0);
		_strength = PlayerPrefs.GetInt(Key("Strength"), 1);
		_intelligence = PlayerPrefs.GetInt(Key("Intelligence"), 1);
		_agility = PlayerPrefs.GetInt(Key("Agility"), 1);
		_confidence = PlayerPrefs.GetInt(Key("Confidence"), 1);
		_fed = PlayerPrefs.GetFloat(Key("Fed"), _fed);
		_fun = PlayerPrefs.GetFloat(Key("Fun"), _fun);
		_energy = PlayerPrefs.GetFloat(Key("Energy"), _energy);

		long ticks;
		// The stamp is a long, kept as a decimal string; if it is missing or unreadable, the
		// construction time stays.
		if (long.TryParse(PlayerPrefs.GetString(Key("Time"), ""), out ticks))
			statTicks = ticks;
	}

	void SaveStats()
	{
		if (charId < 0)
			return;

		PlayerPrefs.SetFloat(Key("Fed"), _fed);
		PlayerPrefs.SetFloat(Key("Fun"), _fun);
		PlayerPrefs.SetFloat(Key("Energy"), _energy);
		PlayerPrefs.SetString(Key("Time"), "" + statTicks);
	}

	// fed and fun fall, energy comes back, with the real time gone by
	void ApplyTime()
	{
		long now = DateTime.UtcNow.Ticks;
		// A clock set back, or no time gone, changes nothing, and the stamp keeps the later time.
		if (now <= statTicks)
			return;

		// For 12 hours with fed 0.6 and energy 0.4, fed becomes 0.6 - 12/24 = 0.1 and energy 0.4 +
		// 12/6 = 2.4, which is clamped to 1.
		float hours = (float)((now - statTicks) / (double)TimeSpan.TicksPerHour);
		_fed = Mathf.Clamp01(_fed - hours * FED_LOSS_PER_HOUR);
		_fun = Mathf.Clamp01(_fun - hours * FUN_LOSS_PER_HOUR);
		_energy = Mathf.Clamp01(_energy + hours * ENERGY_GAIN_PER_HOUR);
		// The stamp moves only in memory: reads alone never save it, which is why
		// RefreshCharacters writes fed back to itself.
		statTicks = now;
	}

	public float fed
	{
		get { ApplyTime(); return _fed; }
		// Aging first makes the new value count from now; it is clamped to 0..1, and all three
		// moods are saved with the stamp.
		set { ApplyTime(); _fed = Mathf.Clamp01(value); SaveStats(); }
	}

	public float fun
	{
		get { ApplyTime(); return _fun; }
		set { ApplyTime(); _fun = Mathf.Clamp01(value); SaveStats(); }
	}

	public float energy
	{
		get { ApplyTime(); return _energy; }
		set { ApplyTime(); _energy = Mathf.Clamp01(value); SaveStats(); }
	}

	public int level
	{
		get { return _level; }
		set { _level = value; SetInt("Level", value); }
	}

	public int xp
	{
		get { return _xp; }
		set { _xp = value; SetInt("XP", value); }
	}

	public int strength
	{
		get { return _strength; }
		set { _strength = value; SetInt("Strength", value); }
	}

	public int intelligence
	{
		get { return _intelligence; }
		set { _intelligence = value; SetInt("Intelligence", value); }
	}

	public int agility
	{
		get { return _agility; }
		set { _agility = value; SetInt("Agility", value); }
	}

	public int confidence
	{
		get { return _confidence; }
		set { _confidence = value; SetInt("Confidence", value); }
	}

	// what the worn hat [0] and glasses [1] add to the stat of minigame gameIdx
	int[] GearArea(int gameIdx)
	{
		int[] gear = new int[2];
		for (int r = 0; r < 2; ++r)
		{
			Accessory acc = accessories[r];
			// Only slots 0 and 1 count, and only for minigames the accessory's gear areas cover.
			// Level 3 with gearEffect 1.5 adds (int)4.5 = 4.
			if (acc != null && Accessory.GetUpgradeGames(acc.gearAreas)[gameIdx])
				gear[r] = (int)(acc.level * RemoteConfig.data.gearEffect);
		}
		return gear;
	}

	public int[] gearAreaStrength { get { return GearArea(GameScreen.MINIGAMES_POGO); } }
	public int[] gearAreaIntelligence { get { return GearArea(GameScreen.MINIGAMES_MEMORY); } }
	public int[] gearAreaAgility { get { return GearArea(GameScreen.MINIGAMES_SKATE); } }
	public int[] gearAreaConfidence { get { return GearArea(GameScreen.MINIGAMES_SING); } }

	int Final(int stat, int[] gear)
	{
		// Strength 4, gear 4 and 0, level 3 and levelEffect 0.5 give 4 + 4 + 0 + (int)1.0 = 9.
		return stat + gear[0] + gear[1] + (int)((_level - 1) * RemoteConfig.data.levelEffect);
	}

	public int finalStrength { get { return Final(_strength, gearAreaStrength); } }
	public int finalIntelligence { get { return Final(_intelligence, gearAreaIntelligence); } }
	public int finalAgility { get { return Final(_agility, gearAreaAgility); } }
	public int finalConfidence { get { return Final(_confidence, gearAreaConfidence); } }

	public float GetWellBeing()
	{
		// Each of the three reads ages the stats, then their mean in 0..1 is returned.
		return (fed + fun + energy) / 3.0f;
	}

	public float SecondsUntilHungry()
	{
		float f = fed;
		if (f <= HUNGRY)
			return 0.0f;
		// With fed 0.5, (0.5 - 0.2) / (1/24) * 3600 = 25920 seconds, which is 7.2 hours.
		return (f - HUNGRY) / FED_LOSS_PER_HOUR * 3600.0f;
	}

	// Food raises fed, Energy raises energy, by the item's level in percent
	public void EatFood(StoreItemInfo info)
	{
		// Level 25 Food adds 0.25 to fed, capped at 1. Any other type changes nothing, though the
		// screen is still told.
		float amount = info.level / 100.0f;
		if (info.type == "Food")
			fed = fed + amount;
		else if (info.type == "Energy")
			energy = energy + amount;

		if (game.CurrentScreen != null)
			game.CurrentScreen.StatsChanged();
	}

	// what a minigame present holds: < 0 that many piggies, 0..9999 marbles, >= 10000 an accessory
	public int GetPresentContent()
	{
		ConfigData d = RemoteConfig.data;

		float accChance = (float)d.accChance;
		// More than 2 owned accessories switches the chance. More than 5 piggies is checked before
		// more than 3.
		if (Characters.The().numAcc > 2)
			accChance = (float)d.accChanceMore2;

		float pigChance = (float)d.pigChance;
		if (game.Piggies > 5)
			pigChance = (float)d.pigChanceMore5;
		else if (game.Piggies > 3)
			pigChance = (float)d.pigChanceMore3;

		// One roll picks the content. With accChance 0.1 and pigChance 0.2, r below 0.1 gives an
		// accessory, below 0.3 piggies, otherwise marbles. The +1 makes the int ranges include
		// their maximum.
		float r = UnityEngine.Random.value;
		if (r < accChance)
			return 10000;
		if (r < accChance + pigChance)
			return -UnityEngine.Random.Range(d.minPresentPigs, d.maxPresentPigs + 1);
		return UnityEngine.Random.Range(d.minPresentMarbles, d.maxPresentMarbles + 1);
	}

	// a hat or glasses from the store's list, found in a present: worn if that place is free,
	// otherwise it arrives in the wardrobe
	public Accessory CreateFoundAccessory()
	{
		// Parses the store config on every call and picks uniformly among its hats and glasses.
		StoreItemInfo[] infos = JsonMapper.ToObject<StoreItemInfo[]>(Content.LoadText("Config/StoreConfig"));
		StoreItemInfo[] wearables = Array.FindAll(infos, inf => inf.type == "Hats" || inf.type == "Glasses");
		StoreItemInfo info = wearables[UnityEngine.Random.Range(0, wearables.Length)];

		int region = info.type == "Hats" ? Accessory.REGION_HAT : Accessory.REGION_GLASSES;
		string tint = info.tints[UnityEngine.Random.Range(0, info.tints.Length)];

		Accessory acc = Characters.The().AddAccessory(info.name, info.areas, region, info.id, info.level, tint);
		// The accessory is already in the player's saved list; only where it goes depends on
		// whether the slot is free.
		if (accessories[region] == null)
		{
			AddListAccessory(acc);
			acc.StartRendering();
		}
		else
		{
			acc.status = Accessory.STATUS_ARRIVED;
		}
		return acc;
	}

	// wears acc (a new one or one from the wardrobe); what it wore there goes back to the wardrobe
	public void AddListAccessory(Accessory acc)
	{
		// The old accessory stops drawing and loses its wearer but keeps its status;
		// PurchaseAccessory marks it arrived. The new one is not started drawing here.
		Accessory old = accessories[acc.regionId];
		if (old != null)
		{
			old.StopRendering();
			old.theChar = null;
		}

		accessories[acc.regionId] = acc;
		acc.theChar = this;
		acc.status = Accessory.STATUS_NORMAL;
	}

	// a minigame's ride (not kept)
	public void AddCreateAccessory(int region, int id, int areas, string col)
	{
		// The replaced accessory only stops drawing, and the new one is not added to
		// Characters.accessories.
		if (accessories[region] != null)
			accessories[region].StopRendering();

		Accessory acc = new Accessory("", areas, region, id, 1, col);
		accessories[region] = acc;
		acc.theChar = this;
		acc.StartRendering();
	}

	public void SetSizeFromWidth(float width)
	{
		widPerc = width;
		if (thought != null)
			thought.UpdateSize();
	}

	// p in fractions of the screen
	public bool PointHits(Vector2 p)
	{
		// The image is square, so its height is widPerc scaled by game.ScreenWidOverH(); points on
		// the edges count as hits.
		float h = widPerc * game.ScreenWidOverH();
		return p.x >= position.x && p.x <= position.x + widPerc && p.y >= position.y && p.y <= position.y + h;
	}

	string ImagePath()
	{
		return "Graphics/Characters/" + type.options.iconPath + "/Character_" + frame;
	}

	public void StartRendering()
	{
		rendering = true;

		if (sprite == null)
			sprite = new UISpriteHelper();

		sprite.AddSpriteCustom(ImagePath(), zOffset);
		// Drawn pets get the ids pet0, pet1 and so on, and pet-1 for unsaved extras.
		sprite.spriteDraw.id = "pet" + charId;

		for (int r = 0; r < accessories.Length; ++r)
			if (accessories[r] != null)
				accessories[r].StartRendering();

		Update(0.0f);
	}

	public void StopRendering()
	{
		rendering = false;

		if (sprite != null)
		{
			sprite.RemoveSprite();
			sprite = null;
		}

		for (int r = 0; r < accessories.Length; ++r)
			if (accessories[r] != null)
				accessories[r].StopRendering();

		if (thought != null)
			RemoveThought();
	}

	// images 0, 1 standing, 2, 3 walking
	public void Update(float elapsed)
	{
		if (!rendering || sprite == null)
			return;

		animTimer += elapsed;

		// animTimer never resets. Moving at 0.5 s gives 2 + (int)2.5 % 2 = 2; standing at 1.7 s
		// gives (int)2.125 % 2 = 0.
		int newFrame = moving ? 2 + ((int)(animTimer / 0.2f)) % 2 : ((int)(animTimer / 0.8f)) % 2;
		if (newFrame != frame)
		{
			frame = newFrame;
			// The texture is swapped and the draw call rebuilt only when the frame changes.
			sprite.spriteDraw.info.customTexture = ImagePath();
			sprite.spriteDraw.DrawCallChanged();
		}

		sprite.position = position;
		// Width is a percent of the screen width, so widPerc 0.12 gives about 12%sw; height copies
		// it because the image is square.
		sprite.width = "" + (100.0f * widPerc) + "%sw";
		sprite.height = sprite.width;
		sprite.color = color;
		sprite.zOffset = zOffset;
		sprite.UpdateSprite(elapsed);

		for (int r = 0; r < accessories.Length; ++r)
			if (accessories[r] != null)
				accessories[r].UpdateRender(elapsed);
	}

	// now and then a thought from Thoughts.txt that fits its mood
	public void UpdateThought(float elapsed)
	{
		if (thought != null)
		{
			thought.Update(elapsed);
			return;
		}

		if (!rendering)
			return;

		thoughtTimer -= elapsed;
		if (thoughtTimer > 0.0f)
			return;

		string[] lines = Thoughts();
		thought = new ThoughtBubble(this, lines[UnityEngine.Random.Range(0, lines.Length)]);
	}

	string[] Thoughts()
	{
		// The first match wins: fed 0.25 with energy 0.1 gives hungry thoughts. Without a low
		// stat, a mean above 0.6 gives happy thoughts, otherwise sad ones.
		ThoughtData t = Characters.The().thoughts;
		if (fed < 0.3f)
			return t.hungryThoughts;
		if (energy < 0.2f)
			return t.tiredThoughts;
		if (fun < 0.3f)
			return t.boredThoughts;
		if (GetWellBeing() > 0.6f)
			return t.happyThoughts;
		return t.sadThoughts;
	}

	public void RemoveThought()
	{
		if (thought != null)
		{
			thought.StopRendering();
			thought = null;
		}
		// The next bubble comes after 20 to 40 seconds of being drawn.
		thoughtTimer = UnityEngine.Random.Range(20.0f, 40.0f);
	}
}
