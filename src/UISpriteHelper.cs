/*
 * Each Add replaces the previous sprite with a new draw-call control in game.The.ui and stores the
 * texture and sprite names in its info. UpdateSprite, meant to run each frame, copies width,
 * height, colour and zOffset into that info and repositions the control.
 */
using UnityEngine;
using Priralin;

// A sprite in game.The.ui at position (fractions of the screen), width and height in UI units.
public class UISpriteHelper
{
	public Vector2 position;
	public string width = "10%sh";
	public string height = "10%sh";
	public string color = "255,255,255,255";
	public float zOffset;
	public UIControl_DrawCall spriteDraw;

	public void AddSprite(string atlas, string sprite, float z)
	{
		Add(atlas, sprite, z);
	}

	public void AddSpriteCustom(string path, float z)
	{
		Add(path, null, z);
	}

	void Add(string texture, string sprite, float z)
	{
		RemoveSprite();
		zOffset = z;
		spriteDraw = new UIControl_DrawCall();
		spriteDraw.info.customTexture = texture;
		spriteDraw.info.spriteId = sprite;
		game.The.ui.Add(spriteDraw);
		// Placing the sprite at once means it is right before the first UpdateSprite call.
		UpdateSprite(0f);
	}

	public void RemoveSprite()
	{
		if (spriteDraw != null)
		{
			if (spriteDraw.parent != null)
				spriteDraw.parent.RemoveChild(spriteDraw);
			spriteDraw = null;
		}
	}

	public void UpdateSprite(float elapsed)
	{
		if (spriteDraw == null)
			return;
		info i = spriteDraw.info;
		i.width = width;
		i.height = height;
		i.color = color;
		i.zOffset = zOffset;
		// For example, position (0.5, 0.25) on a 1280 by 720 screen gives (640, 180).
		spriteDraw.SetPos(position.x * Screen.width, position.y * Screen.height);
	}
}
