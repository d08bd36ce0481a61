using System.Collections.Generic;
using UnityEngine;
using LitJson;

// The monster types, the owned pets (a list in the order of purchase) and the player's
// hats and glasses, loaded from Resources/Config and PlayerPrefs on first use.
public class Characters
{
	private static Characters instance = null;
	private game owner = null;

	public CharacterType[] types;

	public Character ownedHead = null;
	public int numberOwned = 0;

	public List<Accessory> accessories = new List<Accessory>();

	public ThoughtData thoughts;

	// a new game (a new start of the player) reads the saved state again
	public static Characters The()
	{
		if (instance == null || instance.owner != game.The)
		{
			instance = new Characters();
			instance.owner = game.The;
			instance.Load();
		}
		return instance;
	}

	public int topTypeIdx
	{
		get { return types.Length - 1; }
	}

	public int numAcc
	{
		get { return accessories.Count; }
	}

	void Load()
	{
		CharacterType.Options[] opts = JsonMapper.ToObject<CharacterType.Options[]>(Content.LoadText("Config/Characters"));
		types = new CharacterType[opts.Length];
		for (int i = 0; i < opts.Length; ++i)
			types[i] = new CharacterType(i, opts[i]);

		thoughts = JsonMapper.ToObject<ThoughtData>(Content.LoadText("Config/Thoughts"));

		int num = PlayerPrefs.GetInt("NumCharacters", 0);
		Character last = null;
		for (int id = 0; id < num; ++id)
		{
			int typeIdx = PlayerPrefs.GetInt("CharacterType_" + id, 0);
			Character ch = new Character(types[typeIdx], id, types[typeIdx].options.name);
			ch.Load();
			last = Append(last, ch);
		}

		int numA = PlayerPrefs.GetInt("NumAccessories", 0);
		for (int i = 0; i < numA; ++i)
		{
			int charId;
			Accessory acc = Accessory.Load(i, out charId);
			accessories.Add(acc);

			Character ch = charId >= 0 ? GetCharacterFromArray(charId) : null;
			if (ch != null && ch.accessories[acc.regionId] == null)
			{
				ch.accessories[acc.regionId] = acc;
				acc.SetWearer(ch);
			}
		}
	}

	Character Append(Character last, Character ch)
	{
		if (last == null)
			ownedHead = ch;
		else
			last.nextCharacter = ch;
		numberOwned++;
		return ch;
	}

	// a newly bought pet of type typeIdx
	public Character AddCharacter(int typeIdx, string name)
	{
		Character ch = new Character(types[typeIdx], numberOwned, name);
		ch.SetNewStats();
		Append(GetCharacterFromArray(numberOwned - 1), ch);	// after the last one

		ch.Save();
		PlayerPrefs.SetInt("NumCharacters", numberOwned);
		return ch;
	}

	// the idx-th owned pet (its charId is idx)
	public Character GetCharacterFromArray(int idx)
	{
		Character ch = ownedHead;
		for (int i = 0; i < idx && ch != null; ++i)
			ch = ch.nextCharacter;
		return ch;
	}

	// brings every pet's stats up to the time now and keeps them
	public void RefreshCharacters()
	{
		for (Character ch = ownedHead; ch != null; ch = ch.nextCharacter)
			ch.fed = ch.fed;
	}

	// hats and glasses in the wardrobe (not worn, not lost)
	public int WardrobeContents()
	{
		int count = 0;
		foreach (Accessory acc in accessories)
		{
			if (acc.CharID < 0 && acc.regionId < Accessory.REGION_RIDE && acc.status != Accessory.STATUS_LOST)
				count++;
		}
		return count;
	}

	public Accessory AddAccessory(string name, int areas, int region, int id, int level, string tint)
	{
		Accessory acc = new Accessory(name, areas, region, id, level, tint);
		acc.index = accessories.Count;
		accessories.Add(acc);
		acc.Save();
		PlayerPrefs.SetInt("NumAccessories", accessories.Count);
		return acc;
	}

	// a bought hat or glasses: worn by ch at once; what it wore there arrives in the wardrobe
	public void PurchaseAccessory(string name, int areas, int region, int id, int level, string tint, Character ch)
	{
		Accessory acc = AddAccessory(name, areas, region, id, level, tint);

		Accessory old = ch.accessories[region];
		ch.AddListAccessory(acc);
		acc.StartRendering();

		if (old != null)
			old.status = Accessory.STATUS_ARRIVED;
	}
}
