using UnityEngine;

// A pet on the home, mall or games-room screen: it stands a while, wanders, and walks where it is sent.
// charPos is where its feet are, in fractions of the screen.
public class CharacterControl_Home
{
	public const float CHAR_WIDTH = 0.11f;
	public const float SPEED = 0.3f;	// screen widths a second

	// where it wanders: the floor
	public const float FLOOR_TOP = 0.55f;
	public const float FLOOR_BOTTOM = 0.92f;

	public Character theChar;
	public FixedScreen screen;

	public Vector2 charPos;
	public Vector2 target;

	public float minStillTime = 3.0f;
	public float maxStillTime = 8.0f;
	private float stillTimer = 0.0f;

	public CharacterControl_Home(Character ch, FixedScreen sc)
	{
		theChar = ch;
		screen = sc;
	}

	public void Initialise()
	{
		theChar.accessories[Accessory.REGION_RIDE] = null;	// rides are the minigames'
		theChar.SetSizeFromWidth(CHAR_WIDTH);

		charPos = RandomFloorPoint();
		theChar.moving = false;
		stillTimer = Random.Range(minStillTime, maxStillTime);

		UpdateRender(0.0f);
		theChar.StartRendering();
	}

	Vector2 RandomFloorPoint()
	{
		return new Vector2(Random.Range(0.15f, 0.85f), Random.Range(FLOOR_TOP, FLOOR_BOTTOM));
	}

	// keeps the whole pet on the screen
	Vector2 OnScreen(Vector2 p)
	{
		float halfW = 0.5f * CHAR_WIDTH;
		float h = CHAR_WIDTH * game.ScreenWidOverH();
		return new Vector2(Mathf.Clamp(p.x, halfW, 1.0f - halfW), Mathf.Clamp(p.y, h, 1.0f));
	}

	public void StartMove(Vector2 pos)
	{
		StartMoveForce(pos);
	}

	// pos.y in screen widths, as the layouts' %sw
	public void StartMoveSW(Vector2 pos)
	{
		StartMoveForce(new Vector2(pos.x, pos.y * game.ScreenWidOverH()));
	}

	public void StartMoveForce(Vector2 pos)
	{
		target = OnScreen(pos);
		theChar.moving = true;
	}

	public void Update(float elapsed)
	{
		if (theChar.moving)
		{
			// in screen widths, so it walks as fast up as across
			float hOverW = game.ScreenHOverWid();
			Vector2 d = new Vector2(target.x - charPos.x, (target.y - charPos.y) * hOverW);
			float dist = d.magnitude;
			float step = SPEED * elapsed;

			if (dist <= step)
			{
				charPos = target;
				theChar.moving = false;
				stillTimer = Random.Range(minStillTime, maxStillTime);
				screen.CharacterMoveFinished(this);
			}
			else
			{
				d = d * (step / dist);
				charPos = new Vector2(charPos.x + d.x, charPos.y + d.y / hOverW);
			}
		}
		else
		{
			stillTimer -= elapsed;
			if (stillTimer <= 0.0f)
				StartMove(RandomFloorPoint());
		}

		UpdateRender(elapsed);
		theChar.UpdateThought(elapsed);
	}

	void UpdateRender(float elapsed)
	{
		float h = CHAR_WIDTH * game.ScreenWidOverH();
		theChar.position = new Vector2(charPos.x - 0.5f * CHAR_WIDTH, charPos.y - h);
		theChar.zOffset = 10.0f - 5.0f * charPos.y;	// nearer the bottom, in front
		theChar.Update(elapsed);
	}

	public void Cleanup()
	{
		theChar.StopRendering();
	}
}
