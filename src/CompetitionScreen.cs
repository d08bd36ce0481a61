/// <summary>
/// Base screen for a competition round. It holds the played character and the round's results, adds
/// fun and charges energy when a game starts, and hosts one main popup at a time plus a sliding
/// info popup. On each Update, if no popup is open and no fade is running, it opens the wardrobe
/// when it is over full, or a drink offer when the character is out of energy. Retry and Home
/// record the choice in bAgain and fade out, and fading out or deactivating cleans up both popups.
/// </summary>
public class CompetitionScreen : GameScreen {
    public const int MAX_PRESENTS = 5;
    public Character theChar;
    public SlideOn infoPop;
    public float goScore;
    public LevelProgress progress;
    public string charName;
    public bool bLastHighscore;
    public bool bAgain;
    public int screenIdx;
    public int rarity;
    public int presentsCollected;
    public int xp;
    public int charIdx;
    public int typeIdx;
    public bool sellShown;
    public int _showRetryAd;
    public CompetitionScreen() {
        screenIdx = 0;
    }
    /// <summary>
    /// Reading this property has a side effect: it advances the counter. The interval comes from
    /// remote config, with a separate value for iPhone, and 0 turns ads off. With interval 3, reads
    /// 1 and 2 return false, read 3 returns true and resets the counter. With -3, the counter is
    /// never reset, so read 3 and every later read return true.
    /// </summary>
    public bool showRetryAd {
        get {
            int interval = RemoteConfig.data.endGameAdsGoogle;
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer) {
                interval = RemoteConfig.data.endGameAdsApple;
            }
            if (interval == 0) {
                return false;
            }
            bool repeat = true;
            if (interval < 0) {
                interval = -interval;
                repeat = false;
            }
            _showRetryAd++;
            if (_showRetryAd >= interval) {
                if (repeat) {
                    _showRetryAd = 0;
                }
                return true;
            }
            return false;
        }
    }
    private static string DoubleDigitStr(int unit) {
        if (unit >= 10) {
            return unit.ToString();
        }
        return "0" + unit.ToString();
    }
    public override void SlideFinished() {
        infoPop = null;
    }
    public void AddWardrobePopup(int area = 0) {
        if (mainPop != null) {
            return;
        }
        mainPop = new Wardrobe(theChar, this, area);
    }
    public void AddFoodStorePopup(int area = 0) {
        if (mainPop != null) {
            return;
        }
        mainPop = new FoodStore(theChar, this, area);
    }
    /// <summary>
    /// Hours are dropped and the seconds are truncated. For example, 125.7 gives 125 / 60 = 2
    /// minutes and 5 seconds, so "02:05", and 3725 also gives "02:05". Zero or negative times show
    /// the placeholder instead.
    /// </summary>
    public static string FormatTime(float timeSeconds) {
        if (timeSeconds <= 0f) {
            return "--:--";
        }
        int minutes = (int)(timeSeconds % 3600f) / 60;
        int seconds = (int)(timeSeconds % 60f);
        return DoubleDigitStr(minutes) + ":" + DoubleDigitStr(seconds);
    }
    /// <summary>
    /// Both popups are released and nulled, so calling this twice is harmless. It is called on fade
    /// out and on deactivate.
    /// </summary>
    public virtual void Cleanup() {
        if (infoPop != null) {
            infoPop.Cleanup();
            infoPop = null;
        }
        if (mainPop != null) {
            mainPop.Cleanup();
            mainPop = null;
        }
    }
    public virtual void ContinuePressed() {
    }
    public virtual void RetryPressed() {
        bAgain = true;
        FadeOut(0.5f, -1);
    }
    public virtual void HomePressed() {
        bAgain = false;
        FadeOut(0.5f, -1);
    }
    public virtual void NewGame(Character cha) {
        theChar = cha;
        theChar.fun = theChar.fun + (float)RemoteConfig.data.funPerGame;
        // The key includes the weekday, so each character keeps one slot per weekday, and that
        // slot is overwritten when the same weekday comes around again.
        string playedDayKey = "PlayedDay_" + (int)System.DateTime.Now.DayOfWeek + "_" + cha.charId;
        int days = game.GetDaysFromTick();
        UnityEngine.PlayerPrefs.SetInt(playedDayKey, days);
        UnityEngine.PlayerPrefs.SetInt("LastPlayedDay_" + cha.charId, days);
        float energyCost = (float)RemoteConfig.data.energyPerGame;
        // The cost depends on how many characters are owned: more than two uses the MoreChars
        // value, exactly two uses the 2Chars value, and otherwise the base value applies.
        if (Characters.The().numberOwned > 2) {
            energyCost = (float)RemoteConfig.data.energyPerGameMoreChars;
        } else if (Characters.The().numberOwned > 1) {
            energyCost = (float)RemoteConfig.data.energyPerGame2Chars;
        }
        theChar.energy = theChar.energy - energyCost;
        game.showReturnAd = true;
    }
    public override void OnDeactivate() {
        Cleanup();
        UISystem.RemoveAllControls();
        UnityEngine.Resources.UnloadUnusedAssets();
        System.GC.Collect();
        base.OnDeactivate();
    }
    public override bool OnFadedOut(int option) {
        Cleanup();
        return base.OnFadedOut(option);
    }
    public void AddChoicePopup(string txt, string but1, string but2, int pass = 0) {
        if (mainPop != null) {
            return;
        }
        mainPop = new ChoicePop(this, txt, but1, but2, pass);
    }
    /// <summary>
    /// The energy popup passes 1, so Yes opens the food store at area 1. Any other choice sends the
    /// player home.
    /// </summary>
    public override void ChoiceMade(int choice, int passParam) {
        base.ChoiceMade(choice, passParam);
        if (choice == 1) {
            AddFoodStorePopup(passParam);
        } else {
            HomePressed();
        }
    }
    public override bool Update(float elapsed) {
        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape)) {
            game.GoToHome(true);
        }
        // The wardrobe check runs first, and it sets mainPop, so both popups cannot open in the
        // same frame.
        if (mainPop == null && infoPop == null && fadeOutTime <= 0f && Wardrobe.OverFull()) {
            AddWardrobePopup(0);
        }
        if (mainPop == null && infoPop == null && fadeOutTime <= 0f && theChar != null && theChar.energy < 0.01f) {
            AddChoicePopup("I'm Too Tired To Play\n\nGive A Drink To Refresh?", "Yes", "No", 1);
            Analytics.LogEvent("Hit Energy Limit", null, false);
        }
        return base.Update(elapsed);
    }
}
