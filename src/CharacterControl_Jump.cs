using UnityEngine;

public class CharacterControl_Jump
{
	public const float GRAVITY = 3.0f;
	public const float JUMP_HEIGHT = 0.45f;
	public const float SPRING_MOD = 1.5f;
	public const float RUN_ACCEL = 0.5f;
	public const float CHAR_WIDTH = 0.1f;

	public Character theChar;
	public JumpScreen screen;
	public Vector2 position;
	public Vector2 velocity;
	public bool Going = false;
	public float aimSpeed = 0.4f;
	public float halfSize = 0.05f;
	public bool onPlatform = false;
	public int airJumps = 0;

	public CharacterControl_Jump(Character cha, JumpScreen scr)
	{
		theChar = cha;
		screen = scr;
	}

	public int CurrentType
	{
		get { return theChar.type.typeId; }
	}

	public void Initialise()
	{
		velocity = Vector2.zero;
		onPlatform = false;
		airJumps = 0;
		theChar.SetSizeFromWidth(CHAR_WIDTH);
		halfSize = 0.5f * CHAR_WIDTH * game.ScreenWidOverH();
		theChar.StartRendering();
		UpdateRender(0.0f);
	}

	public void Cleanup()
	{
		theChar.StopRendering();
	}

	// the jump's starting speed: its height grows with agility, a spring raises it
	public float JumpSpeed()
	{
		float height = JUMP_HEIGHT * (1.0f + 0.02f * Mathf.Min(theChar.finalAgility, 25.0f));
		if (screen.CheckSpring())
		{
			height *= SPRING_MOD;
		}
		return Mathf.Sqrt(2.0f * GRAVITY * height);
	}

	public void StartJump()
	{
		velocity.y = JumpSpeed();
		onPlatform = false;
	}

	// a tap jumps from a platform, or in the air while the screen allows extra jumps
	public bool TryJump()
	{
		if (onPlatform)
		{
			StartJump();
			return true;
		}
		if (airJumps < screen.ExtraJumps())
		{
			airJumps++;
			StartJump();
			return true;
		}
		return false;
	}

	// the platform under x whose top the pet's feet cross going from oldBottom to newBottom, or null
	public Platform FindPlatform(float oldBottom, float newBottom)
	{
		return CharacterControl_Climb.FindLanding(screen.platforms, position.x, 0.3f * CHAR_WIDTH, oldBottom, newBottom);
	}

	public void Update(float elapsed)
	{
		if (Going)
		{
			if (game.GetMouseOrTouchDown())
			{
				TryJump();
			}

			float speedUp = Mathf.Clamp(aimSpeed - velocity.x, -RUN_ACCEL * elapsed, RUN_ACCEL * elapsed);
			velocity.x += speedUp;
			float bottom = position.y - halfSize;
			if (onPlatform)
			{
				velocity.y = 0.0f;
				position.x += elapsed * velocity.x;
				if (FindPlatform(bottom + 0.001f, bottom - 0.001f) == null)
				{
					onPlatform = false;
				}
			}
			else
			{
				velocity.y -= GRAVITY * elapsed;
				position += elapsed * velocity;
				if (velocity.y < 0.0f)
				{
					Platform p = FindPlatform(bottom, position.y - halfSize);
					if (p != null)
					{
						position.y = p.position.y + halfSize;
						velocity.y = 0.0f;
						onPlatform = true;
						airJumps = 0;
					}
				}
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
		float y = 1.0f - position.y;
		theChar.position = new Vector2(x - 0.5f * CHAR_WIDTH, y - halfSize);
		theChar.Update(elapsed);
	}
}
