/// <summary>
/// Sound indices; PlaySFX loads Sounds/SFX/SFX_&lt;n&gt; for an index n.
/// </summary>
public static class SoundId
{
	public const int COIN_01 = 0;
	public const int POWERUP_01 = 4;
}
