/// <summary>
/// Integer constants naming states; NONE and JUMP_SCREEN_ID are the two defined.
/// </summary>
public static class StateID
{
	public const int NONE = -2;
	public const int JUMP_SCREEN_ID = 6;
}
