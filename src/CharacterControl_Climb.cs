using UnityEngine;

public class CharacterControl_Climb
{
	public const float GRAVITY = 4.0f;
	public const float JUMP_HEIGHT = 0.55f;
	public const float SPRING_MOD = 1.6f;
	public const float ROCKET_SPEED = 2.0f;
	public const float TILT_SPEED = 1.2f;
	public const float CHAR_WIDTH = 0.12f;
	public const float FALL_DEATH = 0.2f;

	public Character theChar;
	public ClimbScreen screen;
	public Vector2 position;
	public Vector2 velocity;
	public bool Going = false;
	public float jumpMod = 1.0f;
	public float checkHeight = 0.0f;
	public float halfSize = 0.05f;

	public CharacterControl_Climb(Character cha, ClimbScreen scr)
	{
		theChar = cha;
		screen = scr;
	}

	public int CurrentCharID
	{
		get { return theChar.charId; }
	}

	public int CurrentType
	{
		get { return theChar.type.typeId; }
	}

	public void Initialise()
	{
		velocity = Vector2.zero;
		jumpMod = 1.0f;
		checkHeight = position.y;
		theChar.SetSizeFromWidth(CHAR_WIDTH);
		halfSize = 0.5f * CHAR_WIDTH * game.ScreenWidOverH();
		theChar.StartRendering();
		UpdateRender(0.0f);
	}

	public void Cleanup()
	{
		theChar.StopRendering();
	}

	// the bounce's starting speed: its height grows with strength, a spring raises it
	public float JumpSpeed()
	{
		float height = JUMP_HEIGHT * (1.0f + 0.02f * Mathf.Min(theChar.finalStrength, 25.0f));
		if (screen.CheckSpring())
		{
			height *= SPRING_MOD;
		}
		return Mathf.Sqrt(2.0f * GRAVITY * height);
	}

	public void StartJump()
	{
		velocity.y = JumpSpeed();
	}

	// the platform whose top the pet's feet cross while falling from oldBottom to newBottom, or null
	public Platform FindLanding(float oldBottom, float newBottom)
	{
		return FindLanding(screen.platforms, position.x, 0.3f * CHAR_WIDTH, oldBottom, newBottom);
	}

	// shared with the Skate controller: x within margin of a platform's ends
	public static Platform FindLanding(Platform[] platforms, float x, float margin, float oldBottom, float newBottom)
	{
		foreach (Platform p in platforms)
		{
			if (p == null)
			{
				continue;
			}
			if (oldBottom >= p.position.y && newBottom <= p.position.y
			    && x > p.position.x - margin
			    && x < p.position.x + p.width + margin)
			{
				return p;
			}
		}
		return null;
	}

	public void Update(float elapsed)
	{
		if (Going)
		{
			if (jumpMod != 1.0f)
			{
				if (velocity.y > 0.0f)
				{
					velocity.y *= Mathf.Sqrt(jumpMod);
				}
				jumpMod = 1.0f;
			}

			velocity.x = TILT_SPEED * Mathf.Clamp(Input.acceleration.x, -1.0f, 1.0f);
			if (screen.CheckRocketJump() && velocity.y < ROCKET_SPEED)
			{
				velocity.y = ROCKET_SPEED;
			}
			else
			{
				velocity.y -= GRAVITY * elapsed;
			}

			float oldBottom = position.y - halfSize;
			position += elapsed * velocity;
			if (velocity.y < 0.0f)
			{
				Platform p = FindLanding(oldBottom, position.y - halfSize);
				if (p != null)
				{
					position.y = p.position.y + halfSize;
					StartJump();
				}
			}
			if (position.y > checkHeight)
			{
				checkHeight = position.y;
			}
			// fallen below the view (the screen itself checks the ground, -FALL_DEATH)
			if (position.y < screen.PosYOffset() - FALL_DEATH && position.y >= -FALL_DEATH)
			{
				screen.Dead();
			}
		}
		UpdateRender(elapsed);
	}

	public void PausedUpdate()
	{
		UpdateRender(0.0f);
	}

	// the pet is drawn where the screen's camera puts it (its position is its centre)
	public void UpdateRender(float elapsed)
	{
		float x = position.x - screen.PosOffset();
		float y = 1.0f - (position.y - screen.PosYOffset());
		theChar.position = new Vector2(x - 0.5f * CHAR_WIDTH, y - halfSize);
		theChar.Update(elapsed);
	}
}
