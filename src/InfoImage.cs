/// <summary>
/// Sprite, 10% of screen height in size, that drifts upward from a start point and fades out over
/// fadeTime seconds. When that time has passed, it removes itself.
/// </summary>
public class InfoImage : UISpriteHelper {
    public float timer;
    public UnityEngine.Vector2 velocity = new UnityEngine.Vector2(0f, -0.1f);
    public float fadeTime = 3f;
    public string path = string.Empty;
    public InfoImage() {
        width = "10%sh";
        height = "10%sh";
    }
    public void Start(UnityEngine.Vector2 pos, string imagePath) {
        path = imagePath;
        position = pos;
        timer = 0f;
        color = "255,255,255,255";
        base.RemoveSprite();
        AddControl();
    }
    public void AddControl() {
        if (spriteDraw != null) {
            return;
        }
        base.RemoveSprite();
        base.AddSpriteCustom(path, zOffset);
    }
    public void Update(float elapsed) {
        if (timer > fadeTime) {
            base.RemoveSprite();
            return;
        }
        position += elapsed * velocity;
        // Alpha falls linearly, for example 0.5 at 1.5 s of the default 3 s.
        float alpha = 1f - timer / fadeTime;
        color = game.GetColorString(new UnityEngine.Color(1f, 1f, 1f, alpha));
        base.UpdateSprite(elapsed);
        timer += elapsed;
    }
}
