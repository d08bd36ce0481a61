/*
 * Shows a loading screen with a background fitted to the screen height and a text label near the
 * lower right. After a minimum wait it starts the daily reward, then fades out once that popup is
 * gone. RecreateUI rebuilds the controls on activation, on resolution change and on every Update.
 * When the fade ends, OnFadedOut frees the controls and unused assets, then goes to the mall when
 * there are no characters, or home otherwise.
 */
using UnityEngine;

public class LoadingScreen : GameScreen
{
    float readyTimer;
    bool fadedOut;
    bool shownDaily;

    public LoadingScreen()
    {
    }

    public override void Init()
    {
        base.Init();
    }

    public override void OnActivate()
    {
        RecreateUI();

        game.PlayNextBackground(game.MUSIC_VOLUME);
        readyTimer = 0;
    }

    public override void OnDeactivate()
    {
        UISystem.RemoveAllControls();
    }

    public override void OnScreenResChanged()
    {
        RecreateUI();
    }

    void RecreateUI()
    {
        UISystem.RemoveAllControls();
        // background
        UIControl background = UIControlFactory.Instance().CreateControl("Loading_Background");
        UISystem.AddControl(background);
        float height = background.GetDimensions().height;
        float width = background.GetDimensions().width;
        // Scales the background to the screen height and centres it horizontally. For example, a
        // 1024x768 image on a 1920x1080 screen scales by 1.40625 to 1440 wide, placed at x = 240.
        float scale = Screen.height / height;
        height *= scale;
        width *= scale;
        background.SetDimensions(new Rect((Screen.width - width) / 2, 0, width, height));
        
        // content
        UIControl content = UIControlFactory.Instance().CreateControl("Loading_Content");
        UISystem.AddControl(content);
        content.SetPos(Screen.width - 90, Screen.height - 20);
        
        // initial progress
        SetProgressUI(0);
    }

    void SetProgressUI(float progress)
    {
        progress = Mathf.Clamp01(progress);
        int percentage = (int)(progress * 100);
        SetMessage("Loading ..");
    }

    void SetMessage(string message)
    {
        // Relies on RecreateUI having added Loading_Content as a UIControl_TextWithBackground.
        // Otherwise the cast yields null and SetText throws.
        UIControl_TextWithBackground control = UISystem.GetControlByName("Loading_Content") as UIControl_TextWithBackground;
        control.SetText(message);
    }

    public override bool Update(float elapsed)
    {

        RecreateUI();

        // The timer adds Time.deltaTime rather than elapsed. The wait is 3.5 seconds, or 0.1 when
        // any quick-start or dev flag is set.
        readyTimer += Time.deltaTime;
        float minTime = 3.5f;
        if (game.QUICKPOGO || game.QUICKSHOP || game.QUICKSING || game.QUICKSIMON || game.DEV_SETUP || game.QUICKSKATE)
        {
            minTime = 0.1f;
        }
        if (readyTimer > minTime && !fadedOut)
        {
            // The first frame past the wait starts the daily reward. Later frames fade out only
            // once its popup is null, and fadedOut stops the fade from starting again.
            if (!shownDaily)
            {
                DailyReward.Start();
                shownDaily = true;
            }
            else if (DailyReward.popUp == null)
            {
                FadeOut(0.5f, -1);
                fadedOut = true;
            }
        }
        return base.Update(elapsed);
    }

    public override bool OnFadedOut(int option)
    {

        UISystem.RemoveAllControls();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        game.ReScheduleNotifications();
        if (game.NumCharacters < 1)
        {
            game.GoToMall(StateID.NONE);
        }
        else
        {
            game.GoToHome();
        }
        return false;
    }
}
