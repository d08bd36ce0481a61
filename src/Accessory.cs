/*
 * Holds one hat, glasses or ride, draws it on the pet that wears it, and keeps its fields in
 * PlayerPrefs under keys ending in "_" plus its index. Setting status or theChar writes every
 * field back at once through Save, while Load and SetWearer set the fields directly and write
 * nothing. StartRendering draws only for a wearer that is rendering; UpdateRender then places the
 * sprite each frame from the pet's position, width and current frame, and StopRendering removes
 * it.
 */
using UnityEngine;

// A hat (region 0), glasses (1) or the minigame ride (2). Hats and glasses are the player's,
// kept in Characters.accessories and PlayerPrefs: worn by a pet (CharID >= 0) or in the wardrobe (-1).
public class Accessory
{
	public const int REGION_HAT = 0;
	public const int REGION_GLASSES = 1;
	public const int REGION_RIDE = 2;

	public static string[] regionNames = { "Hats", "Glasses", "Rides" };

	// status
	public const int STATUS_NORMAL = 0;
	public const int STATUS_ARRIVED = 1;
	public const int STATUS_LOST = 2;

	public string name;
	public int gearAreas;	// a decimal digit per game: thousands Pogo, hundreds Memory, tens Skate, units Sing
	public int regionId;
	public int accId;
	public int level;
	public string color;

	// place in Characters.accessories; -1: not kept (a ride)
	public int index = -1;

	private int _status = STATUS_NORMAL;
	private Character _theChar = null;

	private UISpriteHelper sprite = null;

	public Accessory(string nam, int areas, int region, int id, int lev, string col)
	{
		name = nam;
		gearAreas = areas;
		regionId = region;
		accId = id;
		level = lev;
		color = col;
	}

	public int status
	{
		get { return _status; }
		// Each change is written to PlayerPrefs at once, along with all the other fields.
		set { _status = value; Save(); }
	}

	// the pet wearing it
	public Character theChar
	{
		get { return _theChar; }
		set { _theChar = value; Save(); }
	}

	public int CharID
	{
		get { return _theChar == null ? -1 : _theChar.charId; }
	}

	/// <summary>
	/// Reads one decimal digit per minigame, from thousands down; with four games, areas 1010 gives
	/// true, false, true, false.
	/// </summary>
	public static bool[] GetUpgradeGames(int areas)
	{
		bool[] games = new bool[GameScreen.NUM_MINIGAMES];
		int div = 1000;
		for (int i = 0; i < GameScreen.NUM_MINIGAMES; ++i)
		{
			games[i] = (areas / div) % 10 > 0;
			div /= 10;
		}
		return games;
	}

	public string GetPath()
	{
		string region = regionNames[regionId];
		// For example, glasses with accId 3 give "Graphics/Pet Accessories/Glasses/Glasses_3".
		return "Graphics/Pet Accessories/" + region + "/" + region + "_" + accId;
	}

	public void StartRendering()
	{
		if (_theChar == null || !_theChar.rendering)
			return;

		if (sprite == null)
			sprite = new UISpriteHelper();

		sprite.AddSpriteCustom(GetPath(), _theChar.zOffset - 0.1f);
		// For example, a hat on pet 2 gets the id "pet2_Hats".
		sprite.spriteDraw.id = "pet" + _theChar.charId + "_" + regionNames[regionId];
		UpdateRender(0.0f);
	}

	public void StopRendering()
	{
		if (sprite != null)
		{
			sprite.RemoveSprite();
			sprite = null;
		}
	}

	// on the pet where its image's placement puts this region
	public void UpdateRender(float elapsed)
	{
		if (sprite == null || _theChar == null)
			return;

		// These defaults are in fractions of the pet's size: a hat centred at half its width and
		// 0.15 of its height, drawn at 60% of its width.
		Vector3 posRot = new Vector3(0.5f, 0.15f, 0.0f);
		float scale = 0.6f;

		if (regionId == REGION_GLASSES)
		{
			posRot = new Vector3(0.5f, 0.4f, 0.0f);
			scale = 0.5f;
		}
		else if (regionId == REGION_RIDE)
		{
			posRot = new Vector3(0.5f, 0.95f, 0.0f);
			scale = 0.9f;
		}

		if (regionId < REGION_RIDE)
		{
			if (_theChar.type.placement == null)
				_theChar.type.placement = new Placement(_theChar);

			ImagePlacement image = _theChar.type.placement.images[_theChar.frame];
			// The image's own placement replaces the defaults only when its textIdxs entry for
			// this region is 2 or more.
			if (image.textIdxs[regionId] >= 2)
			{
				posRot = image.posRot[regionId];
				scale = image.scale[regionId];
			}
		}

		float w = _theChar.widPerc;
		// h is the pet's height as a fraction of the screen height, the pet being as tall as it is
		// wide in pixels.
		float h = w * game.ScreenWidOverH();

		sprite.width = "" + (100.0f * w * scale) + "%sw";
		sprite.height = sprite.width;
		// This centres the sprite on posRot; with w 0.11, scale 0.6 and posRot.x 0.5, the left
		// edge is 0.022 right of the pet's.
		sprite.position = new Vector2(_theChar.position.x + w * (posRot.x - 0.5f * scale),
									  _theChar.position.y + h * (posRot.y - 0.5f * scale));
		sprite.color = color;
		// Hats and glasses go 0.1 below the pet's zOffset and a ride 0.05 above it, so they fall
		// on opposite sides of the pet.
		sprite.zOffset = _theChar.zOffset - (regionId == REGION_RIDE ? -0.05f : 0.1f);
		sprite.UpdateSprite(elapsed);
	}

	public void Save()
	{
		// Rides keep index -1, so they are never saved.
		if (index < 0)
			return;

		string k = "_" + index;
		PlayerPrefs.SetString("AccessoryName" + k, name);
		PlayerPrefs.SetString("AccessoryColor" + k, color);
		PlayerPrefs.SetInt("AccessoryAreas" + k, gearAreas);
		PlayerPrefs.SetInt("AccessoryRegion" + k, regionId);
		PlayerPrefs.SetInt("AccessoryId" + k, accId);
		PlayerPrefs.SetInt("AccessoryLevel" + k, level);
		PlayerPrefs.SetInt("AccessoryChar" + k, CharID);
		PlayerPrefs.SetInt("AccessoryStatus" + k, _status);
	}

	// the kept accessory idx; its pet is given by Characters after the pets are loaded
	public static Accessory Load(int idx, out int charId)
	{
		string k = "_" + idx;
		Accessory acc = new Accessory(PlayerPrefs.GetString("AccessoryName" + k, ""),
									  PlayerPrefs.GetInt("AccessoryAreas" + k, 0),
									  PlayerPrefs.GetInt("AccessoryRegion" + k, 0),
									  PlayerPrefs.GetInt("AccessoryId" + k, 0),
									  PlayerPrefs.GetInt("AccessoryLevel" + k, 1),
									  PlayerPrefs.GetString("AccessoryColor" + k, "255,255,255,255"));
		acc.index = idx;
		// This sets the field rather than the property, so loading writes nothing back.
		acc._status = PlayerPrefs.GetInt("AccessoryStatus" + k, STATUS_NORMAL);
		charId = PlayerPrefs.GetInt("AccessoryChar" + k, -1);
		return acc;
	}

	// worn by ch at load time (nothing saved)
	public void SetWearer(Character ch)
	{
		_theChar = ch;
	}
}
