/// <summary>
/// End-of-round popup that slides in, shows what continuing would cost in presents and XP, and
/// sends Continue, Retry or Home back to the CompetitionScreen it was given. When the slide-in
/// finishes it may show a fullscreen ad. Button input is ignored until pressTimer runs down, so a
/// tap made during the slide or the ad does not choose anything. After sliding out it calls
/// SlideFinished on the screen, which clears the screen's infoPop reference.
/// </summary>
public class ContinuePopup : SlideOn {
    public CompetitionScreen callback;
    public bool displaying;
    private Priralin.UIControl_Label textLabel;
    private Priralin.UIControl_Button buttonCont;
    private Priralin.UIControl_Button buttonRetry;
    private Priralin.UIControl_Button buttonHome;
    public string text = string.Empty;
    public float pressTimer = 0.7f;
    public ContinuePopup(CompetitionScreen pass, string txt) {
        inTime = 0.4f;
        outTime = 0.4f;
        offDirection = onDirection;
        rootName = "continuePop";
        callback = pass;
        text = txt;
        StartSlideIn();
    }
    public override void AddControls() {
        base.AddControls();
        buttonCont = game.The.ui.FindControl<Priralin.UIControl_Button>("buttonCont", true);
        buttonRetry = game.The.ui.FindControl<Priralin.UIControl_Button>("buttonRetry", true);
        buttonHome = game.The.ui.FindControl<Priralin.UIControl_Button>("buttonHome", true);
        // Two label and sprite pairs, minusText0/1 and minusSprite0/1, are filled the same way.
        for (int i = 0; i < 2; i++) {
            Priralin.UIControl_Label label = root.FindControl<Priralin.UIControl_Label>("minusText" + i, true);
            Priralin.UIControl_Sprite sprite = root.FindControl<Priralin.UIControl_Sprite>("minusSprite" + i, true);
            if (callback.presentsCollected > 0) {
                label.text = "-" + callback.presentsCollected + "           ";
                // Extra spaces keep the XP column aligned. For example, XP 5 gets two spaces, 50
                // gets one and 150 gets none.
                if (callback.xp < 10) {
                    label.text = label.text + " ";
                }
                if (callback.xp < 100) {
                    label.text = label.text + " ";
                }
                label.text = label.text + "-" + callback.xp + " XP";
            } else {
                label.text = "-" + callback.xp + " XP";
                // With no presents, only XP is shown and the present sprite is hidden by setting
                // its alpha to 0.
                sprite.MakeInfoUnique();
                sprite.info.color = game.GetColorString(new UnityEngine.Color(255f, 255f, 255f, 0f));
            }
        }
        SoundManager.The().PlayBackground(7, 0.5f, game.MUSIC_VOLUME, true);
    }
    public void CheckAds() {
        // showRetryAd is read first, so the ad counter advances even for players who have made
        // purchases. When an ad is shown, input is locked for 6 seconds.
        if (callback.showRetryAd && InAppPurchaseManager.Get().GetTotalNumberOfPurchasedItems() == 0) {
            Adverts.ShowFullscreen(null);
            pressTimer = 6f;
        }
    }
    public override void FinishedSlideIn() {
        base.FinishedSlideIn();
        displaying = true;
        CheckAds();
    }
    public override void FinishedSlideOut() {
        base.FinishedSlideOut();
        callback.SlideFinished();
    }
    public void CheckButtonPresses() {
        if (buttonCont != null && buttonCont.ClickedOnce()) {
            // Continue costs one piggy. Without one, the money store opens and this popup stays
            // up.
            if (game.Piggies > 0) {
                game.Piggies--;
                SoundManager.The().PlaySFX(3, 1f, true);
                callback.ContinuePressed();
                StartSlideOut();
            } else {
                callback.AddMoneyStorePopup(0, false);
            }
        }
        if (buttonRetry != null && buttonRetry.IsPressed()) {
            callback.RetryPressed();
            StartSlideOut();
        }
        if (buttonHome != null && buttonHome.IsPressed()) {
            callback.HomePressed();
            StartSlideOut();
        }
    }
    public override void Update(float elapsed) {
        if (displaying) {
            if (pressTimer > 0f) {
                pressTimer -= elapsed;
            } else {
                CheckButtonPresses();
            }
        }
        base.Update(elapsed);
    }
}
