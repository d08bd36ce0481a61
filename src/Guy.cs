/// <summary>
/// Animated face for one character. While Going, it switches to a random different expression every
/// 0.5 to 1.5 seconds and draws it as a UI texture region at the left of the screen. Update counts
/// the timer down, and UpdateControl swaps the control whenever the chosen image differs from the
/// one on screen. Nothing is drawn until AddControl has been called once.
/// </summary>
public class Guy {
    public const int GUY_Smile = 0;
    public const int GUY_EYESOPEN = 1;
    public const int GUY_EYESCLOSED = 2;
    public const int GUY_OOO = 3;
    public const int NUM_GUY_IMAGES = 4;
    public const int NUM_PEOPLE = 3;
    private UIControl_TextureRegion currentControl;
    private int currentImage;
    private int displayingImage;
    private bool going;
    private float timeToChange;
    private float baseTimeToChange;
    private int currentType;
    private int currentCharID;
    public Guy() {
        going = false;
        timeToChange = 0f;
        currentImage = 0;
        currentType = 0;
        currentControl = null;
        displayingImage = 0;
    }
    public bool Going {
        get {
            return going;
        }
        // Stopping resets the face to image 0. Starting from a stopped state zeroes the timer, so
        // the next Update with positive elapsed time changes the expression at once.
        set {
            bool wasGoing = going;
            going = value;
            if (!going) {
                currentImage = 0;
            } else if (going != wasGoing) {
                timeToChange = 0f;
            }
        }
    }
    public int CurrentType {
        get {
            return currentType;
        }
        set {
            currentType = value;
        }
    }
    public int CurrentCharID {
        get {
            return currentCharID;
        }
        set {
            currentCharID = value;
        }
    }
    /// <summary>
    /// A press only forces a change if more than 0.2 s have passed since the last one. It sets the
    /// timer negative so the next Update changes the expression.
    /// </summary>
    public void OnPressed() {
        if (baseTimeToChange - timeToChange > 0.2f) {
            timeToChange = -1f;
        }
    }
    public void ChangeExpression() {
        int newImage = game.GeneralRandom.Next(0, NUM_GUY_IMAGES);
        while (newImage == currentImage) {
            newImage = game.GeneralRandom.Next(0, NUM_GUY_IMAGES);
        }
        currentImage = newImage;
        timeToChange = 0.5f + (float)game.GeneralRandom.NextDouble() * 1f;
        baseTimeToChange = timeToChange;
    }
    public void AddControl() {
        if (currentControl != null) {
            return;
        }
        string controlName = "Character" + (currentType + 1) + "_Expression" + currentImage;
        currentControl = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl(controlName);
        UISystem.AddControl(currentControl);
        displayingImage = currentImage;
    }
    public void RemoveControl() {
        if (currentControl == null) {
            return;
        }
        UISystem.RemoveControl(currentControl);
        currentControl = null;
    }
    public void UpdateControl(UnityEngine.Color tint) {
        if (currentControl == null) {
            return;
        }
        if (displayingImage != currentImage) {
            RemoveControl();
            AddControl();
        }
        // The square image is fitted into a box 48% of the screen width wide. On a 1080x1920
        // screen the ratio is 0.27, so the image is 518.4 px square and centred vertically at y
        // 700.8. Only when the width exceeds about 2.08 times the height does it fill the full
        // height instead. The image is then shifted right by 2.5% of the width.
        float screenAspect = 0.48f * UnityEngine.Screen.width / UnityEngine.Screen.height;
        float imageAspect = 1f;
        UnityEngine.Rect rect;
        if (imageAspect > screenAspect) {
            float height = 0.48f * UnityEngine.Screen.width / imageAspect;
            float y = 0.5f * (UnityEngine.Screen.height - height);
            rect = new UnityEngine.Rect(0f, y, 0.48f * UnityEngine.Screen.width, height);
        } else {
            float width = UnityEngine.Screen.height * imageAspect;
            rect = new UnityEngine.Rect(0f, 0f, width, UnityEngine.Screen.height);
        }
        rect.x += UnityEngine.Screen.width * 0.025f;
        currentControl.SetDimensions(rect);
        currentControl.SetColour(tint);
    }
    public void Update(float elapsed, UnityEngine.Color tint) {
        if (going) {
            timeToChange -= elapsed;
            if (timeToChange < 0f) {
                ChangeExpression();
            }
        }
        UpdateControl(tint);
    }
}
