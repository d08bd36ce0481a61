public static class StateID
{
	public const int NONE = -2;
	public const int LOADING_SCREEN_ID = 0;
	public const int HOME_SCREEN_ID = 1;
	public const int MALL_SCREEN_ID = 2;
	public const int GAMES_ROOM_SCREEN_ID = 3;
	public const int CLIMB_SCREEN_ID = 4;
	public const int SIMON_SCREEN_ID = 5;
	public const int JUMP_SCREEN_ID = 6;
	public const int SING_SCREEN_ID = 7;
}
