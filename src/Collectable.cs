/*
 * Draws a pickup sprite in world units relative to the camera offsets until StartMoving converts
 * it to pixel coordinates and sends it toward a HUD target. Update counts down an optional timer
 * and flashes the sprite in the last four seconds. UpdateControl then either culls or places it in
 * the world, or steps it toward aimPos and sets finishedMoving on arrival.
 */
using UnityEngine;



//----------------------------------------------
//	Collectable
//
//----------------------------------------------
public class Collectable
{
	public UnityEngine.Vector2 position;
	public UnityEngine.Vector2 aimPos;
	public float width;
	public float depthPerc;
	
	public UISpriteHelper currentControl = new UISpriteHelper();

	public GameScreen callbackScreen;
	public int typeIdx;
	private UnityEngine.Color curTint = UnityEngine.Color.white;
	/// <summary>
	/// Below 0 while in the world; otherwise the target set by StartMoving, an upgrade slot or a
	/// value above 100 for XP.
	/// </summary>
	public int moveType = -1;
	public bool finishedMoving;
	public float speed;
	public float accel = 0.0006f;
	public float maxSpeed = 0.03f;
	/// <summary>
	/// Countdown in seconds; values of -100 or below mean untimed.
	/// </summary>
	public float time = -1000.0f;

	public Collectable(int idx , GameScreen call)
	{
		typeIdx = idx;
		callbackScreen = call;
	}

	/// <summary>
	/// Reports expiry only for a timer that has just gone negative, e.g. 0.1 minus 0.2 elapsed
	/// gives -0.1.
	/// </summary>
	public bool TimeRemove()
	{
		if (time > -100.0f
		    && time < 0.0f)
		{
			return true;
		}
		return false;
	}
	
	public UnityEngine.Vector2 CentrePos()
	{
		return new UnityEngine.Vector2(position.x + (width * 0.5f), position.y - (width * depthPerc * 0.5f));
	}

	/// <summary>
	/// Created lazily; size in %sw, height width times depthPerc, e.g. width 0.07 and depthPerc 1
	/// give a 7%sw square.
	/// </summary>
	public void AddControl()
	{
		if (currentControl.spriteDraw != null)
		{
			return;
		}
		
		currentControl.RemoveSprite();
		string collectFile = "Graphics/Games/SkatePogo/PowerUps/" + JumpScreen.GetCollectableNameFromIdx(typeIdx);
	
		currentControl.AddSpriteCustom(collectFile, -25.0f);
		float wid = width * 100.0f;
		float hei = wid * depthPerc;
		currentControl.width = wid + "%sw";
		currentControl.height = hei + "%sw";
	}	

	public void RemoveControl()
	{
		if (currentControl == null)
		{
			return;
		}
		currentControl.RemoveSprite();
	}

	public void StartMoving(int type)
	{
		float offset = game.PosOffset();
		float offsetY = game.PosYOffset();
		float px = position.x - offset;
		float py = position.y - offsetY;
		// World to pixels with y flipped; the XP target is at 0.8 of the width, while slot targets
		// step left by 0.08 per slot, so magnet (3) aims at 0.41.
		position = new Vector2(px * Screen.width, (1.0f -py) * Screen.height);
		moveType = type;
		if (moveType > 100)
		{
			aimPos = new Vector2(Screen.width * 0.8f, Screen.height * 0.02f);
		}
		else if (moveType == ClimbScreen.UPGRADE_TYPE_PRESENT)
		{
			aimPos = new Vector2(Screen.width * 0.03f, Screen.height * 0.87f);
		}
		else
		{
			aimPos = new Vector2(Screen.width * (0.65f - (0.08f * moveType)), Screen.height * 0.0f);
		}
	}

	public void UpdateControl( float elapsed, UnityEngine.Color tint )
	{	
		// Sprites that leave the view are removed, and AddControl rebuilds them if they come back.
		if (moveType < 0)
		{
			float offset = game.PosOffset();
			float offsetY = game.PosYOffset();
			float px = position.x - offset;
			float py = position.y - offsetY;
			if ( px > 1.0f
			    || px < -width
			    || py > (1.0f + (width * depthPerc) ) 
			    || py < 0.0f )
			{
				RemoveControl();
				return;
			}
			AddControl();
			
			if (curTint != tint)
			{
				currentControl.color = game.GetColorString(tint);
				curTint = tint;
			}
			currentControl.position = new Vector2(px, 1.0f - py);
		}
		else
		{
			AddControl();
			
			UnityEngine.Vector2 moveDir = aimPos - position;
			float dist = moveDir.magnitude;
			// Speed grows by accel each frame up to maxSpeed, as a fraction of screen width; the
			// last step is clamped to the remaining distance.
			speed += accel;
			if (speed > maxSpeed)
			{
				speed = maxSpeed;
			}
			float moveDist = speed * Screen.width;
			if (dist < moveDist)
			{
				finishedMoving = true;
				moveDist = dist;
			}
			moveDir.Normalize();
			position += moveDist * moveDir;
			
			if (curTint != tint)
			{
				currentControl.color = game.GetColorString(tint);
				curTint = tint;
			}
			currentControl.position = new Vector2(position.x / Screen.width, position.y / Screen.height);
		}
		currentControl.UpdateSprite(elapsed);
	}

	public void Update( float elapsed, UnityEngine.Color tint )
	{
		if (time >= 0.0f)
		{
			time -= elapsed;
			// In the last 4 seconds, the tint is fully transparent during alternate 0.1-second
			// halves of each 0.2-second period.
			if (time < 4.0f && currentControl != null )
			{
				float rem = time % 0.2f;
				if (rem > 0.1f)
				{
					tint = new Color(0.0f, 0.0f, 0.0f, 0.0f);
				}
			}
		}
		UpdateControl( elapsed, tint);
	}
}
