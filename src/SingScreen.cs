/*
 * Runs a four-lane rhythm minigame. Notes loaded from text assets scroll down toward a hit line.
 * Tapping a lane plays the note and refills a life bar, while missed or wrong taps drain it, and
 * survived seconds count toward a target. NewGame loads the song, resets all state and builds the
 * controls, so it must run before Update, because the buttons array is created there. Each Update
 * advances a looping song clock, auto-misses notes that scroll past, eases the life bar toward its
 * target and lays out the controls. The control layout is also where taps are read and sent to
 * HitButton or MissedButton. The shared cursor nextButton/nextNext and its requirement arrays tie
 * these steps together: hits clear lanes, and NextButton advances the cursor once no lane is left
 * pending.
 */
using System;
using UnityEngine;

public class SingScreen : CompetitionScreen
{
		const float    TIME_TRIAL_OVER        = 200f;
		/// <summary>
		/// The life bar runs from 0 to 1. A hit adds 0.05 and a miss takes 0.1, so two hits win
		/// back one miss.
		/// </summary>
		const float    LIFE_GAIN_PER_HIT      = 0.05f;
	const float    LIFE_LOSS_PER_MISS      = 0.1f;

    bool changeGuy = false;
    int guyOff = 0;
    
    public bool bTrialKilled = false;

    /// <summary>
    /// Converts a note's scaled offset into a fraction of screen height. Offset 0 sits 84% down the
    /// screen, which is the hit line, and offset 10 gives 1-(0.16+0.9) = -0.06, just above the top
    /// edge.
    /// </summary>
    const float    Y_POS_PER_OFFSET = 0.09f;
    const float BUTTON_Y_LINE = 300f;
    
    /// <summary>
    /// Notes are fully opaque up to a scaled offset of 10 and fade to nothing by 10.1;
    /// UpdateButtons stops drawing beyond that.
    /// </summary>
    const float MAX_BUTTON_OFFSET = 10f;
    const float MAX_BUTTON_OFFSET_FADE = 10.1f;
    /// <summary>
    /// After an automatic miss, a lane gets this grace period. During it, a stray tap on that lane
    /// is not penalised again. The period counts down by elapsed * timeAdjuster.
    /// </summary>
    const float CANT_MISS_TIME = 0.8f;

    Guy theGuy = new Guy();

    const float CHEER_VOLUME = 0.6f;

    const float TALK_VOLUME = 0.6f;


    float goStartTime = 0f;

    /// <summary>
    /// Song position in seconds. It always wraps back into the range 0 to totalTime, so the chart
    /// loops forever.
    /// </summary>
    float currentLoopTime = 0f;
    /// <summary>
    /// scoreLevel is the life shown in the bar. scoreTargetLevel is where hits and misses push it,
    /// and CheckScoreLevel closes the gap gradually.
    /// </summary>
    float scoreLevel = 0f;
    float scoreTargetLevel = 0f;

    float newGameTimer = 2.0f;
    
    float timeAdjuster = 1.0f;

    float totalTime = 0f;

    float backChangetimer = -1f;

    const float MOVE_OFF_START = 1f;
    const float MOVE_OFF_END = 2.5f;
    const float MOVE_IN_END = 4f;

    /// <summary>
    /// Offset squeeze factor. currentCompressor falls by compressorPerSec, and currentUseCompressor
    /// is that value clamped between minCompressor and maxCompressor. It multiplies every scaled
    /// note offset, so notes draw closer together on screen as play goes on.
    /// </summary>
    float currentCompressor = 0f;
    float currentUseCompressor = 0f;
    float compressorPerSec = 0f;
    float minCompressor;
    float maxCompressor;

    int numButtons = 0;

    int crowdFrame = 0;

    MovingButton[] buttons;
    float[] buttonXPositions = new float[4];

    /// <summary>
    /// Index of the note the player must hit now and the one after it. Both wrap to 0 at the end of
    /// the chart.
    /// </summary>
    int nextButton = 0;
    int nextNext = 0;

    int tempMoo = 0;

    /// <summary>
    /// Lanes still to be hit for nextButton. HitButton clears them one by one, and NextButton
    /// reloads them.
    /// </summary>
    bool[] nextRequirements = new bool[4];
    
    bool[] nextNextRequirements = new bool[4];
    
    /// <summary>
    /// Per-lane grace timers. A value above 0 suppresses a tap-miss penalty on that lane.
    /// </summary>
    float[] missTimers = new float[4];

    /// <summary>
    /// Window in scaled offset units. A note within +1.5 counts as in range for a tap, and one more
    /// than 1.5 past the line is auto-missed.
    /// </summary>
    float buttonLeeway = 1.5f;

    float fadeIn = 2f;
    float fadeLength = 2f;

    /// <summary>
    /// Song clock rate is elapsed * timeAdjuster * 0.3. songButtonAdjust turns seconds of song time
    /// into scaled offset units. songNoteAdjust comes from the chart's average pitch and is passed
    /// to every played note.
    /// </summary>
    float songSpeedAdjust = 0.3f;
    float songButtonAdjust = 5f;
    float songNoteAdjust = 0f;

    /// <summary>
    /// Two independent lights. Each blends from lightCol to nextLightCol over lightChangeTotalTime
    /// while lightChangeTimer counts down.
    /// </summary>
    float[] lightChangeTotalTime = new float[2];
    float[] lightChangeTimer = new float[2];
    Color[] lightCol = new Color[2];
    Color[] nextLightCol = new Color[2];

    float timeAdjusterPerSec;

    public int TUNE_WEWISHYOU = 0;
    public int TUNE_DECKTHEHALLS = 1;
    public int TUNE_3KINGS = 2;
    public int TUNE_HOLLY = 3;
    public int TUNE_JINGLEBELLS = 4;
    public int TUNE_NOEL = 5;
    public int TUNE_GODRESTYE = 6;
    public int TUNE_GOODKING = 7;
    public int TUNE_SILENT = 8;
    public int TUNE_DINGDONG = 9;
    public int TUNE_ONCOMEYE = 10;

	UIControl_Button[] pressControls = new UIControl_Button[4];
	    
    UIControl_TextureRegion stageControl = null;
    UIControl_TextureRegion crowdControl = null;
	UIControl_TextureRegion fretboardControl = null;
	UIControl_TextureRegion barBackgroundControl = null;
	UIControl_TextureRegion scoreBoardControl = null;
	UIControl_TextureRegion barFillControl = null;
    UIControl_Text textControl = null;

    float crowdTimer = 1.5f;
    float cheerVolume = 0.0f;

    /// <summary>
    /// Chance for a present, set per game in NewGame and zeroed once presentsCollected reaches
    /// MAX_PRESENTS.
    /// </summary>
    public float chancePresent;
    /// <summary>
    /// Background sound index last requested through CheckAndPlaybackground, or -1 after reset. The
    /// crowd animates only while it is 2.
    /// </summary>
    int backGroundIdx = -1;

    /// <summary>
    /// Crowd frame currently on screen, or -1 when no crowd control exists. UpdateMovingControls
    /// rebuilds the crowd whenever this differs from crowdFrame.
    /// </summary>
    int showingCrowd = -1;

    /// <summary>
    /// Number of 30-second survival marks already logged, so each mark is logged once.
    /// </summary>
    int lastAnalytic = 0;
    
    /// <summary>
    /// Survival target in seconds. Won fires once goScore passes it.
    /// </summary>
    public float aimTime = 0f;

    int lastGuy = -1;

    /// <summary>
    /// Speed multiplier for the song and score clocks. ContinuePressed sets it to 0, and Update
    /// raises it by 0.2 per second, so play eases back to full speed over 5 seconds.
    /// </summary>
    public float tempMod = 1f;

    public SingScreen() : base()
    {
        newGameTimer = 2.0f;
        totalTime = 0.0f;
        timeAdjuster = 1.0f;

        buttonLeeway = 1.5f;

        lastGuy = -1;

        buttonXPositions[0] = 550;
        buttonXPositions[1] = 650;
        buttonXPositions[2] = 750;
        buttonXPositions[3] = 850;

        backChangetimer = -1f;

        fadeIn = 2f;

        fadeLength = 2f;

        songSpeedAdjust = 0.3f;
        songButtonAdjust = 5f;

        // Each light index is called twice. The first call copies the default next colour into the
        // current one, and the second leaves both current and next holding random colours.
        NextLightChange(0);
        NextLightChange(0);
        NextLightChange(1);
        NextLightChange(1);

        crowdFrame = 0;
        crowdTimer = 1.5f;
        cheerVolume = 0.0f;

        backGroundIdx = -1;
        changeGuy = false;
        guyOff = 0;

        tempMoo = 3;
        showingCrowd = -1;
        crowdControl = null;
        fretboardControl = null;
        lastAnalytic = 0;

        screenIdx = 0;
    }

    public void NextLightChange(int idx)
    {
        // Moves the old target colour into the current one, then picks a fresh random target.
        // Components are whole numbers from 0 to 255, and GetLightColor scales them down.
        lightCol[idx] = nextLightCol[idx];
        nextLightCol[idx] = new Color(game.GeneralRandom.Next(0, 256), game.GeneralRandom.Next(0, 256), game.GeneralRandom.Next(0, 256));
        
        // Blend duration is 0.5 to 3.5 seconds. Light 0 gets 3 more, giving 3.5 to 6.5 seconds.
        lightChangeTotalTime[idx] = 0.5f + 3f * (float)game.GeneralRandom.NextDouble();
        if (idx == 0)
        {
            lightChangeTotalTime[idx] += 3f;
        }
        lightChangeTimer[idx] = lightChangeTotalTime[idx];
    }
    
    /// <summary>
    /// Creates all fixed gameplay controls, then lays them out at once through both update methods.
    /// pressControls must exist before UpdateMovingControls runs, because it indexes all four
    /// without null checks.
    /// </summary>
    public void AddStartControls()
    {
        stageControl = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Stage_Image");
        UISystem.AddControl(stageControl);

        UIControl backControl = UIControlFactory.Instance().CreateControl("Christmas_Background");
		UISystem.AddControl(backControl);
        // The background fills the screen height and is raised by a fifth of the height.
        backControl.ScaleUniformlyToPixels(Screen.height, UIControl.Axis.Y);
        Vector2 backPos = backControl.GetPos();
		backControl.SetPos(backPos.x, -Screen.height / 5);
        
    fretboardControl = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Image_FretBoard");
        UISystem.AddControl(fretboardControl);
    barBackgroundControl = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Image_LifeBar");
        UISystem.AddControl(barBackgroundControl);
        
        // Font grows linearly with width: 26 at 480 pixels and 56 at 1024. For example, at 1280 it
        // is 26 + (800/544)*30 = 70 after truncation.
        int textSize = (int)(26 + ((Screen.width - 480) / 544.0f) * 30);

    barFillControl = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Image_BarFill");
        UISystem.AddControl(barFillControl);
            textControl = (UIControl_Text)UIControlFactory.Instance().CreateControl("Time_Display");
        ((UIControl_TextWithBackground)textControl).SetFontSize(textSize);
        UISystem.AddControl(textControl);
        
        for (int i = 0; i < 4; i++)
        {
            pressControls[i] = (UIControl_Button)UIControlFactory.Instance().CreateControl("Blank_Button");
            // Names the four lane buttons PressButton_1 to PressButton_4.
            String buttonString = "PressButton_" + ((i + 1));
            pressControls[i].SetName(buttonString);
            UISystem.AddControl(pressControls[i]);
        }

        UpdateStaticControls();  
        UpdateMovingControls();      
    }

     /// <summary>
     /// Shows the crowd sprite for crowdFrame, using Image_Crowd1 to Image_Crowd3 for frames 0 to
     /// 2. It does nothing if a crowd control is already present.
     /// </summary>
     public void AddCrowdControl()
    {
        if (crowdControl != null)
        {
            return;
        }
   
        string spriteString = "Image_Crowd" + (crowdFrame + 1);
        crowdControl = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl(spriteString);	
        UISystem.AddControl(crowdControl);
        showingCrowd = crowdFrame;
    }

    public void RemoveCrowdControl()
    {
        if (crowdControl == null)
        {        
            return;
        }
        UISystem.RemoveControl(crowdControl);
        crowdControl = null;
        showingCrowd = -1;
    }

    /// <summary>
    /// The crowd control is removed before the base cleanup, and its tracking fields are reset to
    /// null and -1.
    /// </summary>
    public override void Cleanup()
    {
        RemoveCrowdControl();        

        base.Cleanup();
    }

    /// <summary>
    /// Sizes the fill inside the bar's frame. The fill is inset 5% from the left and 8% from the
    /// top, and spans 90% of the frame's width and 85% of its height. That width is then scaled by
    /// scoreLevel. For example, a 200-pixel frame at scoreLevel 0.5 gets a fill 90 pixels wide
    /// starting 10 pixels in. It reads barBackgroundControl without a check, so it relies on both
    /// controls being created together.
    /// </summary>
    public void UpdateBar()
    {
        if (null != barFillControl)
        {
            Rect barDims = barBackgroundControl.GetDimensions();
            float buffer = 0.9f;
            barDims = new Rect(barDims.x + barDims.width * 0.05f, barDims.y + barDims.height * 0.08f, barDims.width * buffer, barDims.height * 0.85f);
            barDims.width = barDims.width * scoreLevel;        
            barFillControl.SetDimensions(barDims);
            
        }
    }

    /// <summary>
    /// Lays out controls whose size depends only on screen resolution. It is called on start and on
    /// resolution change.
    /// </summary>
    public void UpdateStaticControls()
    {
        Rect dims = new Rect(0, 0, Screen.width, Screen.height);

        if (null != stageControl)
        {
            Color stageColour = GetLightingResult(new Color(0.5f, 0.5f,0.5f), 0.1f, 0.4f);
            stageControl.SetDimensions(dims);
            stageControl.SetColour(stageColour);
            // Keeps the 1280x720 stage art from stretching to other aspect ratios.
            game.SetNoStretchUVs(stageControl, 1280, 720, Screen.width, Screen.height);
        }        
       
        if (null != crowdControl)
        {    
           
            crowdControl.SetDimensions(dims);
            game.SetNoStretchUVs(crowdControl, 1280, 720, Screen.width, Screen.height);
           
            // The crowd is pushed down by 15% of screen height after its full-screen sizing.
            crowdControl.SetPos(crowdControl.GetPos().x, crowdControl.GetPos().y + Screen.height * 0.15f);
        }
        
        
        if (null != fretboardControl)
        {
            fretboardControl.SetDimensions(new Rect(game.GetFretboardStartX(), 0, Screen.width - game.GetFretboardStartX(),Screen.height));
        }
        
       if (null != scoreBoardControl)
        {
            scoreBoardControl.SetDimensions(new Rect(0, -5, game.GetFretboardStartX(),game.GetFretboardStartY() + 10));
        }
    
        
        if (null != textControl)
        {
            textControl.SetDimensions(new Rect(0,0,game.GetFretboardStartX(),40));
        }
        
        if (null != barBackgroundControl)
        {
            // The life bar is scaled to the left panel's width, capped at 15% of screen height,
            // centred in that panel and lifted 3% of the height off the bottom.
            barBackgroundControl.ScaleUniformlyToPixels((int)game.GetFretboardStartX(), UIControl.Axis.X);
            
            if (barBackgroundControl.Height() > Screen.height * 0.15f)
            {
                barBackgroundControl.ScaleUniformlyToPixels((int)(Screen.height * 0.15f), UIControl.Axis.Y);
            }
            barBackgroundControl.SetPos((game.GetFretboardStartX() - barBackgroundControl.Width()) / 2, Screen.height - barBackgroundControl.Height() - Screen.height*0.03f);
        }
    }
    
     /// <summary>
     /// Per-frame layout: life bar, lighting, crowd frame swap and time/XP text. It also places the
     /// four tap zones and resolves any taps on them.
     /// </summary>
     public void UpdateMovingControls()
    {
        UpdateBar();

        Rect dims = new Rect(0, 0, Screen.width, Screen.height);
        
         if (null != stageControl)
        {
            Color stageColour = GetLightingResult(new Color(0.7f, 0.7f,0.7f), 0.1f, 0.4f);
            stageControl.SetColour(stageColour);
         }

        // Swaps the crowd sprite when UpdateCrowdIdx has changed the frame, repeating the static
        // layout for the new control.
        if (showingCrowd != crowdFrame)
        {
            RemoveCrowdControl();
            AddCrowdControl();

            if (null != crowdControl)
            {    
                crowdControl.SetDimensions(dims);
                game.SetNoStretchUVs(crowdControl, 1280, 720, Screen.width, Screen.height);
                crowdControl.SetPos(crowdControl.GetPos().x, crowdControl.GetPos().y + Screen.height * 0.15f);
            }
        }

         if (null != crowdControl)
        {    
            Color crowdColour = GetLightingResult( new Color(0.5f, 0.5f, 0.5f),  0.4f, 0.2f);
            crowdControl.SetColour(crowdColour);
        }

        if (null != textControl)
        {
            // Remaining time is clamped at 0 so it never shows negative after the target passes.
            float timeLeft = aimTime - goScore;
            if (timeLeft < 0)
            {
                timeLeft = 0;
            }
            String ourTime = FormatTime(timeLeft);
            
            ourTime += "    XP: " + xp;
            // Pads XP with trailing spaces so the text keeps the same length for XP values under
            // 1000. For example, xp 7 becomes "XP: 7  ".
            if (xp < 100)
            {
                ourTime += " ";
            }
            if (xp < 10)
            {
                ourTime += " ";
            }
            textControl.SetText(ourTime);
        }
        
        // Each lane is a quarter of the inner fretboard, with centres at 12.5%, 37.5%, 62.5% and
        // 87.5% of its width. Each tap zone is three lane widths tall: it reaches 1.2 widths above
        // the centre and 1.8 below.
        float smallButtonWidth = game.GetFretboardInnerWidth()* 0.25f;

        for (int i = 0; i < 4; i++)
        {
            Vector2 butCentPos = new Vector2(game.GetFretboardInnerStartX() +(0.125f + 0.25f * i) * game.GetFretboardInnerWidth(),game.GetFretboardStartY() + game.GetFretboardHeight() - smallButtonWidth * 0.65f);
            Rect butDims = new Rect(butCentPos.x - smallButtonWidth / 2, butCentPos.y - 1.2f*smallButtonWidth, smallButtonWidth, 3*smallButtonWidth);
            pressControls[i].SetDimensions(butDims);
            
            // Taps are ignored while any popup is showing.
            if (pressControls[i].IsPressedOnce() && infoPop == null && mainPop == null)
            {
                // A tap on a lane is a hit only if the current note needs that lane, is in range,
                // and that lane has not already been hit. Otherwise it goes to MissedButton as a
                // tap miss.
                int butIdx = ButtonInRange(i);
                if (butIdx >= 0)
                {
                    HitButton(i, butIdx);
                }
                else
                {
                    MissedButton(i, false);
                    TunePlayer.PlayNote(-1000, 1.0f, 0);
                }
            }
        }                        
    }

    /// <summary>
    /// Returns plain white for any inputs, so every tint passed through it comes out white.
    /// </summary>
    public Color GetLightingResult(Color baseCol, float level0, float level1)
    {
        return UnityEngine.Color.white;
    }

    /// <summary>
    /// remaining falls from 1 to 0 as the timer runs down, moving the mix from lightCol to
    /// nextLightCol. Timer 1 of a total of 4 gives 25% current and 75% next, all times max/255.
    /// Negative timers are clamped so the mix never overshoots the target.
    /// </summary>
    public Color GetLightColor(int idx, float max)
    {
        float remaining = lightChangeTimer[idx] / lightChangeTotalTime[idx];

        if (remaining < 0)
        {
            remaining = 0;
        }

        float ratio = max / 255f;

        float r = ratio * (remaining * lightCol[idx].r + (1f - remaining) * nextLightCol[idx].r);
        float g = ratio * (remaining * lightCol[idx].g + (1f - remaining) * nextLightCol[idx].g);
        float b = ratio * (remaining * lightCol[idx].b + (1f - remaining) * nextLightCol[idx].b);

        return new Color(r, g, b, 1.0f);
    }

    /// <summary>
    /// Joins charts fileName0 to fileName(num-1) into one looping sequence. A first pass reads only
    /// each header to sum totalTime and numButtons for sizing the array. A second pass builds the
    /// buttons, offsetting each file's note times by the summed length of the files before it.
    /// </summary>
    public void LoadAllButtons(String fileName, int num, float offset)
    {
        int totalNotes = 0;
        float totalOtherPitches = 0f;
        
        totalTime = 0f;
        numButtons = 0;
        for (int i = 0; i < num; i++)
        {
            String ourFile = fileName + i;
            
            using (System.IO.StreamReader textReader = TextAssetStreamReader.Create(ourFile))
            {
                // Header layout: one skipped line, the chart length in seconds, another skipped
                // line, then the note count.
                String s = textReader.ReadLine();

                s = textReader.ReadLine();
                float thisTotalTime = (float)System.Convert.ToDouble(s);
                totalTime += thisTotalTime;
                
                s = textReader.ReadLine();
                s = textReader.ReadLine();
                int thisNumButtons = System.Convert.ToInt32(s);
                numButtons += thisNumButtons;
            }
        }                    
        
        buttons = new MovingButton[numButtons];

        {
            int theI = 0;
            
            {
                float aimOffset = 0f;
                
                for (int j = 0; j < num; j++)
                {                
                    String ourFile = fileName + j;
                    
                    using (System.IO.StreamReader textReader = TextAssetStreamReader.Create(ourFile))
                    {
                        String s = textReader.ReadLine();
                        s = textReader.ReadLine();
                        float thisTotalTime = (float)System.Convert.ToDouble(s);
                        s = textReader.ReadLine();
                        s = textReader.ReadLine();
                        int thisNumButtons = System.Convert.ToInt32(s);

                        for (int i = 0; i < thisNumButtons; i++)
                        {    
                            // Each note record has a skipped line, its time, a skipped line, its
                            // lane flags, a skipped line, and then one note value per required
                            // lane.
                            s = textReader.ReadLine();
                            s = textReader.ReadLine();
                            float butTime = (float)System.Convert.ToDouble(s);
                            s = textReader.ReadLine();
                            s = textReader.ReadLine();

                            int buttonFlags = System.Convert.ToInt32(s);
                            bool[] requiredButtons = new bool[4];
                            // Flags are a decimal number with one digit per lane, thousands for
                            // lane 0 down to units for lane 3. Each digit is read by its lowest
                            // bit, so 1010 means lanes 0 and 2.
                            requiredButtons[3] = (buttonFlags & 1) != 0;
                            requiredButtons[2] = (buttonFlags/10 & 1) != 0;
                            requiredButtons[1] = (buttonFlags/100 & 1) != 0;
                            requiredButtons[0] = (buttonFlags/1000 & 1) != 0;
                            int isPresent = (buttonFlags & 1);
                        
                            buttons[theI] = new MovingButton(requiredButtons, theI);
                            buttons[theI].Time = butTime + offset + aimOffset;
                        
                            // Notes are stored in lane order, skipping unrequired lanes. HitButton
                            // relies on this ordering to find the note for a tapped lane.
                            int noteIdx = 0;
                            s = textReader.ReadLine();
                            for (int j2 = 0; j2 < 4; j2++)
                            {
                                if (requiredButtons[j2])
                                {
                                    s = textReader.ReadLine();
                                    int thisNote = System.Convert.ToInt32(s);
                                    buttons[theI].Notes[noteIdx++] = thisNote;
                                    // Only note values below 100 count toward the average pitch.
                                    if (thisNote < 100)
                                    {
                                        totalNotes++;
                                        totalOtherPitches += game.ConvertNoteToPitch(thisNote);
                                    }
                                }
                            }
                            theI++;
                        }
                        aimOffset += thisTotalTime;                                           
                    }
                }

                // Turns the average pitch into an offset passed with every played note. For
                // example, an average of 0.5 gives (int)(-6.0) = -6. With no countable notes it
                // stays 0.
                if (totalNotes > 0)
                {
                    float avPit = totalOtherPitches / totalNotes;
                    songNoteAdjust = (int)(-12.0f * (avPit));
                }
                else
                {
                    songNoteAdjust = 0;
                }

            }
            
            
        }
    }


    /// <summary>
    /// Single-file form of LoadAllButtons using the same line format. totalTime and numButtons come
    /// straight from this file's header, and note times are shifted by offset only.
    /// </summary>
    public void LoadButtons(String fileName, float offset)
    {
        int totalNotes = 0;
        float totalOtherPitches = 0f;
        
        using (System.IO.StreamReader textReader = TextAssetStreamReader.Create(fileName))
        {
            String s = textReader.ReadLine();

            s = textReader.ReadLine();
            totalTime = (float)System.Convert.ToDouble(s);
            
            s = textReader.ReadLine();
            s = textReader.ReadLine();
            numButtons = System.Convert.ToInt32(s);

            buttons = new MovingButton[numButtons];
            
            for (int i = 0; i < numButtons; i++)
            {    
                s = textReader.ReadLine();
                s = textReader.ReadLine();
                float butTime = (float)System.Convert.ToDouble(s);
                s = textReader.ReadLine();
                s = textReader.ReadLine();
                int buttonFlags = System.Convert.ToInt32(s);
                bool[] requiredButtons = new bool[4];
                requiredButtons[3] = (buttonFlags & 1) != 0;
                requiredButtons[2] = (buttonFlags/10 & 1) != 0;
                requiredButtons[1] = (buttonFlags/100 & 1) != 0;
                requiredButtons[0] = (buttonFlags/1000 & 1) != 0;
                
                int isPresent = (buttonFlags & 1);
                

                buttons[i] = new MovingButton(requiredButtons,i);
                
                buttons[i].Time = butTime + offset;
                int noteIdx = 0;
                s = textReader.ReadLine();
                for (int j = 0; j < 4; j++)
                {
                    if (requiredButtons[j])
                    {
                        s = textReader.ReadLine();
                        int thisNote = System.Convert.ToInt32(s);
                        buttons[i].Notes[noteIdx++] = thisNote;
                        if (thisNote < 100)
                        {
                            totalNotes++;
                            totalOtherPitches += game.ConvertNoteToPitch(thisNote);
                        }
                    }
                }
            }
            
            if (totalNotes > 0)
            {
                float avPit = totalOtherPitches / totalNotes;
                songNoteAdjust = (int)(-12.0f * avPit);
            }
            else
            {
                songNoteAdjust = 0;
            }


        }
    }

    /// <summary>
    /// Only resolution-dependent layout is redone here; moving controls are updated every frame
    /// anyway.
    /// </summary>
    public override void OnScreenResChanged()
    {
        UpdateStaticControls();
    }
    
    /// <summary>
    /// Survival target for this game, from progress.NextFloat with bounds 80 and 90.
    /// </summary>
    public float GetTarget()
    {
        return progress.NextFloat(80,90);
    }

    /// <summary>
    /// Refills life to full and freezes the song and score clocks by setting tempMod to 0. Update
    /// then ramps tempMod back to 1, giving the player a few seconds to recover.
    /// </summary>
    public override void ContinuePressed()
    {
        Analytics.LogEvent("Sing_Comtinue");

        scoreTargetLevel = 1f;
        scoreLevel = 1;
        tempMod = 0f;
    }

    /// <summary>
    /// Loads the tune's pacing, then scales the starting speed by difficulty. For example,
    /// difficulty 0.4 multiplies timeAdjuster by 1.2.
    /// </summary>
    public void UpdateDifficulty(SongConfig config)
    {
        timeAdjuster = (float)config.timeAdjuster;        
        songButtonAdjust = (float)config.songButtonAdjust;
        timeAdjusterPerSec = (float)config.timeAdjusterPerSec;

        float diff = progress.GetDifficulty();

        timeAdjuster = timeAdjuster * (1.0f + 0.5f * (diff));
    }

    /// <summary>
    /// Resets everything for a new level. It picks the tune, loads its chart, rewinds the clocks
    /// and cursors, and rebuilds all controls. The level intro SlideText is stored in infoPop,
    /// which pauses gameplay in Update until SlideFinished clears it.
    /// </summary>
    public override void NewGame(Character cha)
    {                      
        base.NewGame(cha);
        progress = cha.levelProg[MINIGAMES_SING];
        progress.StartLastLevel();
        Analytics.LogEvent("Played Music Game");

        sellShown = false;
        tempMod = 1f;

        // Base present chance is 1% of the remote multiplier, doubled below level 4 and fixed at
        // 20% in quick-sing mode.
        chancePresent = 0.01f * (float)RemoteConfig.data.presentModSing;
        if (progress.currentLevel < 4)
        {
            chancePresent = 0.02f * (float)RemoteConfig.data.presentModSing;
        }

        if (game.QUICKSING)
        {
            chancePresent = 0.2f;
        }

        xp = 0;

        presentsCollected = 0;            	       
        
		charName = cha.name;

        aimTime = GetTarget();

        // Tunes cycle with level: for example, with 5 types (topTypeIdx 4), level 7 uses type 2.
        int numTunes = Characters.The().topTypeIdx + 1;
        int ourTune = progress.currentLevel % numTunes;

        CharacterType type = Characters.The().types[ourTune];

        SongConfig config = type.options.songConfig;
        
        lastAnalytic = 0;
        Analytics.LogEvent("New Game");

        UISystem.RemoveAllControls();

        SlideText text = new SlideText(this,"    LEVEL " + (progress.currentLevel) + "\nConfidence: " + cha.finalConfidence);
        text.inTime = 0.4f;
        text.outTime = 0.4f;
        text.stayTime = 1.2f;

        infoPop = text;

        TunePlayer.The().hitSoundName = cha.options.songConfig.hitSound;
        TunePlayer.The().playOver = (config.playOver > 0);

        typeIdx = cha.type.typeId;
        charIdx = cha.charId;
        theGuy.CurrentType = typeIdx;
        theGuy.CurrentCharID = charIdx;
        backGroundIdx = -1;
        backChangetimer = -1f;
        showingCrowd = -1;
        SoundManager.The().ClearTimers();
        
        if (progress.currentLevel < 2)
        {
            SoundManager.The().PlayVoice(2);
            SoundManager.The().ChangeVolume(0.1f, 0.5f);
        }


        float offset = (float)config.offset;
        currentCompressor = 1.2f;
        compressorPerSec = 0.0025f;
        minCompressor = 0.65f;
        maxCompressor = 1.0f;

        currentUseCompressor = 1.0f;

        UpdateDifficulty(config);

        int ourIdx = type.options.songIndex;

        // A song index above 10 plays all eleven charts, TuneButtons0 to TuneButtons10, back to
        // back. Otherwise a single chart is loaded.
        if (ourIdx > 10)
        {
            string ourFile = "Tunes/TuneButtons";

            songNoteAdjust = 0;
            LoadAllButtons(ourFile, 11, offset);

    
        }
        else
        {
            string ourFile = "Tunes/TuneButtons" + ourIdx;

            songNoteAdjust = 0;
            LoadButtons(ourFile, offset);
        }


        goScore = 0;
        scoreLevel = 1.00f;
        scoreTargetLevel = 1f;

        currentLoopTime = 0.0f;
        
		newGameTimer = -100f;
        bTrialKilled = false;

        game.ParticleManager.RemoveAllParticles();

        // Starting from -1 lets NextButton land on note 0 and load its lanes, with note 1 as
        // nextNext. This needs the chart loaded above.
        nextButton = -1;
        NextButton();

        // Negative timers mean no lane starts in its miss grace period.
        missTimers[0] = -1f;
        missTimers[1] = -1f;
        missTimers[2] = -1f;
        missTimers[3] = -1f;

        cheerVolume = CHEER_VOLUME;        

        CheckAndPlaybackground(3);

        FadeIn(1.1f, -1);
        theGuy.RemoveControl();
        theGuy.AddControl();
        
        
        Color theCol = GetLightingResult(new Color(0.8f,0.8f,0.8f), 0.1f, 0.1f);
        theGuy.UpdateControl(theCol);

        AddStartControls();
        // Wall-clock start time in seconds from the system tick counter.
        goStartTime= (float)System.Environment.TickCount / 1000.0f;
    }

    /// <summary>
    /// Shows the continue prompt unless a fade-out is already running. While the popup is up,
    /// Update skips the gameplay branch, so the bar cannot drain further.
    /// </summary>
    public void Dead()
    {
      if (fadeOutTime > 0)
      {
        return;
      }
        infoPop = new ContinuePopup(this,"Continue?");
    }

    /// <summary>
    /// Shows the win popup, unless fading out, and logs completion if progress reports the level
    /// completed.
    /// </summary>
    public void Won()
    {
      if (fadeOutTime > 0)
      {
        return;
      }

        infoPop = new WinPopup(this);

        if(progress.LevelCompleted()) Analytics.LogEvent("Music_Complete_Level" + progress.LevelComplete);

        theGuy.Going = false;
    }

    /// <summary>
    /// Two kinds of miss. With next true, the current note scrolled past a lane: that lane starts
    /// its grace timer and is penalised. With next false, the player tapped a lane that is not a
    /// valid hit. If that tap matches the following note and is close enough, it is treated as
    /// moving on early. If the lane is still in grace, the tap is ignored. Otherwise the tap is
    /// penalised.
    /// </summary>
    public void MissedButton(int type, bool next)
    {
        float currentTime = 0f;
        if (next)
        {                  
                int butLoop = 0;
                float butTime = buttons[nextButton].Time;
                currentTime = butTime - currentLoopTime + totalTime * butLoop;
                if (currentTime > 0.5f * totalTime)
                {
                    butLoop = -1;
                }
                else if (currentTime < -0.5f * totalTime)
                {
                    butLoop = 1;
                    
                }
                
                currentTime = butTime - currentLoopTime + totalTime * butLoop;
                missTimers[type] = CANT_MISS_TIME;
        }
        else
        {
            // An early tap on the following note: the current note's unhit lanes are counted as
            // missed, the cursor advances, and the tap scores as a hit on the new current note.
            if (CheckSkip(type))
            {
                for (int i = 0; i < 4; i++)
                {
                    if (nextRequirements[i])
                    {
                        MissedButton(i, true);
                    }
                    
                }
                
                NextButton();
                HitButton(type, nextButton);
                return;
            }
            
            else
            {
                if (missTimers[type] > 0)
                {
                    return;
                }
            }         
        }
        
        // A cross marker rises from the hit line, 84% down the screen, in the missed lane's
        // column.
        Vector2 markStart = new Vector2(game.GetFretboardInnerStartX() + ((0.125f + 0.25f * type) * game.GetFretboardInnerWidth()), Screen.height * 0.84f);
        Vector2 markEnd = markStart + new Vector2(0, Screen.height * 0.2f);
        
        Particle2D particle = new Particle2D(game.ParticleManager, markStart,
                                              markEnd, 
                                              3.0f, "Cross_Image", game.GetFretboardInnerWidth() * 0.125f, game.GetFretboardInnerWidth() * 0.125f);
        game.ParticleManager.AddParticle(particle, 1);                               
        // Misses lower only the target. The bar catches up through CheckScoreLevel, and this
        // penalty is not clamped here.
        scoreTargetLevel -= LIFE_LOSS_PER_MISS;
        
		theGuy.Going = true;
		cheerVolume = CHEER_VOLUME;
		CheckAndPlaybackground(3);
    }

    public override void SlideFinished()
    {
        infoPop = null;
    }

	/// <summary>
	/// Plays the note for a lane of a button and scores it. The note index is the number of
	/// required lanes before this lane. For example, if lanes 0, 2 and 3 are required and lane 3 is
	/// tapped, it uses Notes[2].
	/// </summary>
	public void HitButton(int type, int but)
	{	
        int noteIdx = 0;
        for (int i = 0; i < type; i++)
        {
            if (buttons[but].Requires[i])
            {
                noteIdx++;
            }
        }
                    
        int note = buttons[but].Notes[noteIdx];
        
        float velocity = 2.0f;
        float length = 1.0f;
                
        TunePlayer.PlayNote(note, length, velocity + songNoteAdjust);
        
        float currentTime = 0f;
        int butLoop = 0;
        float butTime = buttons[but].Time;
        currentTime = butTime - currentLoopTime + totalTime * butLoop;
        if (currentTime > 0.5f * totalTime)
        {
            butLoop = -1;
        }
        else if (currentTime < -0.5f * totalTime)
        {
            butLoop = 1;
        
        }
        
        currentTime = butTime - currentLoopTime + totalTime * butLoop;

        Vector2 markStart = new Vector2(game.GetFretboardInnerStartX() + ((0.125f + 0.25f * type) * game.GetFretboardInnerWidth()), Screen.height * 0.84f);
        Vector2 markEnd = markStart + new Vector2(0, Screen.height * 0.2f);
        
        Particle2D particle = new Particle2D(game.ParticleManager, markStart,
                                              markEnd, 3.0f, 
                                              "Tick_Image", game.GetFretboardInnerWidth()* 0.125f, game.GetFretboardInnerWidth() * 0.125f);

        game.ParticleManager.AddParticle(particle, 1);    
        
        // Presents stop appearing once the maximum is collected, because chancePresent drops to 0.
        if (buttons[but].present)
        {
            ++presentsCollected;
            if (presentsCollected >= MAX_PRESENTS)
            {
                presentsCollected = MAX_PRESENTS;
                chancePresent = 0;
            }
        }
		
		// The cursor moves on only when every lane of a chord has been hit. Until then, taps on
		// the remaining lanes still match this button.
		nextRequirements[type] = false;
		
		bool pending = false;
		for (int i = 0; i < 4; i++)
		{
			pending |= nextRequirements[i];
		}
		
		if (!pending)
		{
			NextButton();
		}
        
        // The target is capped at full life.
        scoreTargetLevel += LIFE_GAIN_PER_HIT;
        if (scoreTargetLevel > 1f)
        {
            scoreTargetLevel = 1f;
        }      
        xp ++;

        theGuy.Going = true;
        theGuy.OnPressed();

        // A nearly full bar switches the background to sound 2, which also starts the crowd
        // animation in UpdateCrowdIdx.
        if (scoreLevel > 0.9f)
        {                            
            if (backGroundIdx != 0)
            {
                cheerVolume = CHEER_VOLUME;
                CheckAndPlaybackground(2);
            }
        }
    }

    /// <summary>
    /// Advances the current and following note indices with wraparound, copying each one's lane
    /// requirements.
    /// </summary>
    public void NextButton()
    {
        nextButton ++;
        
        if (nextButton >= numButtons)
        {
			nextButton = 0;
        }

        for (int i = 0; i < 4; i++)
        {
			nextRequirements[i] = buttons[nextButton].Requires[i];            
        }

        nextNext = nextButton + 1;

        if (nextNext >= numButtons)
        {
            nextNext = 0;
        }

        for (int i = 0; i < 4; i++)
        {   
            nextNextRequirements[i] = buttons[nextNext].Requires[i];                    
        }
    }

    /// <summary>
    /// Moves the visible bar toward its target at most 0.2 per second. For example, a target of 0.9
    /// from 1.0 with dt 0.1 moves it to 0.98. Life below 0.01 ends the run with Dead, and passing
    /// aimTime triggers Won.
    /// </summary>
    public void CheckScoreLevel(float dt)
    {
        float toTarget = scoreTargetLevel - scoreLevel;
        float mdt = 0.2f * dt;
        if (toTarget > mdt)
        {
            toTarget = mdt;
        }
        if (toTarget < -mdt)
        {
            toTarget = -mdt;
        }
        
        scoreLevel += toTarget;
        
        if (scoreLevel < 0.01f)
        {
            Dead();
        }
      
        
        if (goScore > aimTime)
        {
            Won();
        }

    }       

    /// <summary>
    /// Same as GetCheckTime but for the note after the current one.
    /// </summary>
    public float GetCheckNextNextTime()
    {
        float butTime = buttons[nextNext].Time;
        float currentTime = butTime - currentLoopTime;
        if (currentTime > 0.5f * totalTime)
        {
            currentTime = -(totalTime - currentTime);
        }
        else if (currentTime < -0.5f * totalTime)
        {
            currentTime = totalTime +  currentTime;
        }
        
        return currentTime * songButtonAdjust * currentUseCompressor;
    }

    /// <summary>
    /// Signed time from the song position to the current note, taken the short way round the loop
    /// and then scaled. For example, with totalTime 60, position 58 and a note at 1: the raw gap is
    /// -57, which becomes 3 seconds ahead. With songButtonAdjust 5 and compressor 1, that is 15
    /// units.
    /// </summary>
    public float GetCheckTime()
    {
        float butTime = buttons[nextButton].Time;
        float currentTime = butTime - currentLoopTime;
        if (currentTime > 0.5f * totalTime)
        {
            currentTime = -(totalTime - currentTime);
        }
        else if (currentTime < -0.5f * totalTime)
        {
            currentTime = totalTime +  currentTime;
        }
        
        return currentTime * songButtonAdjust * currentUseCompressor;
    }
    
        public float GetCheckTime(int button)
        {
            float butTime = buttons[button].Time;
            float currentTime = butTime - currentLoopTime;
            if (currentTime > 0.5f * totalTime)
            {
                currentTime = -(totalTime - currentTime);
            }
            else if (currentTime < -0.5f * totalTime)
            {
                currentTime = totalTime + currentTime;
            }

            return currentTime * songButtonAdjust * currentUseCompressor;
        }

    /// <summary>
    /// Returns the index only when it is the current note, needs this lane, is flagged in range,
    /// and that lane is still unhit; otherwise -1. Any other button that needs the lane is passed
    /// over.
    /// </summary>
    public int ButtonInRange(int id)
    {
        for (int i = 0; i < numButtons; i++)
        {
            if (buttons[i].Requires[id])
            {
                if (buttons[i].InRange && i == nextButton && nextRequirements[id])
                {
                    return i;
                }
            }
        }

        return -1;


    }
    
	/// <summary>
	/// False once the current note is more than buttonLeeway units past the hit line; UpdateButtons
	/// then auto-misses it.
	/// </summary>
	public bool CheckCurrentButtonOK()
	{		
        float currentTime = GetCheckTime();
        if (currentTime < -buttonLeeway)
        {
            return false;
        }		
        
        return true;
	}


	
    /// <summary>
    /// True when the following note is within leeway and needs this lane, meaning a tap on it can
    /// skip ahead.
    /// </summary>
    public bool CheckSkip(int button)
    {
        if (nextNext < 0) { return false; }

        float currentTime = GetCheckNextNextTime();
        bool inNextRange = currentTime < buttonLeeway;

        if (!inNextRange)
        {
            return false;
        }

        if (!nextNextRequirements[button])
        {
            return false;
        }
        return true;
    }
        public void CheckButtonPresses()
        {
            if (nextButton < 0) { return; }

            float currentTime = GetCheckTime();
            bool inRange = currentTime < buttonLeeway;
            
        }
    /// <summary>
    /// Advances the song clock and compressor, auto-misses notes that passed, then redraws every
    /// note from the current one up to the fade limit. The compressor starts at 1.2 and is clamped
    /// to 1.0 for its first 80 scaled seconds, reaching 0.65 after 220.
    /// </summary>
    public void UpdateButtons(float elapsed)
    {        
        currentCompressor -= elapsed * compressorPerSec;
        currentUseCompressor = currentCompressor;
        if (currentUseCompressor > maxCompressor)
        {
            currentUseCompressor = maxCompressor;
        }

        if (currentUseCompressor < minCompressor)
        {
            currentUseCompressor = minCompressor;
        }
        
        currentLoopTime += elapsed * timeAdjuster * songSpeedAdjust;
        // The loop wraps past the chart end so note times can be compared on one cycle.
        while (currentLoopTime > totalTime)
        {
            currentLoopTime -= totalTime;   
        }
        
        CheckButtonPresses();
        
        // Several notes may have passed in one frame, so this keeps missing and advancing until
        // the current note is back within leeway.
        while (!CheckCurrentButtonOK())
        {
            for (int i = 0; i < 4; i++)
            {        
                    if (nextRequirements[i])
                    {
                        MissedButton(i, true);
                    }
            }
                NextButton();            
        }

        // Every button is flagged first. The walk below draws the visible ones, and any still
        // flagged at the end loses its controls.
        for (int i = 0; i < numButtons; i++)
        {
            buttons[i].NeedsRemove = true;
        }

        if (nextButton >= 0)
        {
            int butSkip = nextButton;
            bool moreonscreen = true;
            int butLoop = 0;
            float butTime = buttons[nextButton].Time;
            float currentTime = butTime - currentLoopTime + totalTime * butLoop;
            if (currentTime > 0.5f * totalTime)
            {
                butLoop = -1;
            }
            else if (currentTime < -0.5f * totalTime)
            {
                butLoop = 1;
                
            }
            
            currentTime = butTime - currentLoopTime + totalTime * butLoop;
            currentTime = currentTime * songButtonAdjust * currentUseCompressor;
            // Walks forward from the current note while notes are within the fade limit. When the
            // index wraps past the last note, butLoop adds a full totalTime so the next cycle's
            // notes appear after this one's.
            while (currentTime < MAX_BUTTON_OFFSET_FADE)            
            {
                float opacity = 1f;
                if (currentTime > MAX_BUTTON_OFFSET)
                {
                    opacity = 1f - (currentTime - MAX_BUTTON_OFFSET) / (MAX_BUTTON_OFFSET_FADE - MAX_BUTTON_OFFSET);
                }
                    
                    if (opacity > 0.0001f)
                    {
                        buttons[butSkip].AddControls();
                    }

                for (int i = 0; i < 4; i++)
                {      
                    if (buttons[butSkip].Requires[i])
                    {
                        
                        // Each note's height follows its scaled offset through Y_POS_PER_OFFSET,
                        // in the same lane column as the tap zones.
                        Vector2 butCentPos = new Vector2(game.GetFretboardInnerStartX() + (0.125f + 0.25f * i) * game.GetFretboardInnerWidth(), Screen.height * (1f - (0.16f + Y_POS_PER_OFFSET * currentTime)));
                        
                        buttons[butSkip].UpdateControl(i, butCentPos, game.GetFretboardInnerWidth() * 0.25f, opacity);
                        if (currentTime < buttonLeeway)
                        {
                            buttons[butSkip].InRange = true;                            
                        }
                    }
                }

                butSkip++;

                if (butSkip >= numButtons)
                {
                    butSkip = 0;
                    butLoop ++;
                }

                butTime = buttons[butSkip].Time;
                currentTime = butTime - currentLoopTime + totalTime * butLoop;
                currentTime = currentTime * songButtonAdjust * currentUseCompressor;
            }           
        }
        
        for (int i = 0; i < numButtons; i++)
        {
            if (buttons[i].NeedsRemove)
            {
                buttons[i].RemoveControls();
            }
        }
        
    }

    /// <summary>
    /// Changes the background sound only if it differs and the 3-second cooldown has run out, so
    /// requests inside the cooldown are dropped. When sound 3 is playing, the new one starts at
    /// MOVE_OFF_END.
    /// </summary>
    public void CheckAndPlaybackground(int idx)
    {
        if (backGroundIdx != idx)
        {
            if (backChangetimer <= 0f)
            {
                float whenStart = 1f;
                if (idx == 2)
                {
                    whenStart = 1f;
                }

                if (SoundManager.The().playingBackIdx == 3)
                {
                    whenStart = MOVE_OFF_END;
                }

                SoundManager.The().PlayBackground(idx, whenStart, cheerVolume);
                backChangetimer = 3f;
                backGroundIdx = idx;
            }
        }                
    }

    /// <summary>
    /// After the fade, all controls and unused assets are released. Then either the same character
    /// replays through NewGame or the game returns to the games room.
    /// </summary>
    public override bool OnFadedOut(int option)
    {
       
       base.OnFadedOut(option);
       Cleanup();
       UISystem.RemoveAllControls();
       Resources.UnloadUnusedAssets();
       System.GC.Collect();
     
      if (bAgain)
      {
        NewGame(theChar);   
      }
      else
      {         
        game.GoToGamesRoom(StateID.NONE, true);
      }              
      
      return false;
    }

    /// <summary>
    /// Any popup takes priority and freezes the gameplay clocks, life and scoring. Particles, the
    /// character, layout (including tap handling) and the crowd update every frame regardless.
    /// </summary>
    public override bool Update( float elapsed)
    {
        if (backChangetimer > 0f)
        {
            backChangetimer -= elapsed;
        }

        if (null != mainPop)
        {
            if (fadeOutTime <= 0)
            {
                mainPop.Update(elapsed);
            }

        }
        else if (null != infoPop)
        {
            if (fadeOutTime <= 0)
            {
                infoPop.Update(elapsed);
            }
        }
        else
        {            
            // Speed keeps rising during play by timeAdjusterPerSec.
            timeAdjuster = timeAdjuster + timeAdjusterPerSec * elapsed;
            for (int i = 0; i < 4; i++)
            {
                if (missTimers[i] > 0)
                {
                    missTimers[i] -= elapsed * timeAdjuster;
                }
            }
            
            // Survival score only counts during play and is slowed by tempMod after a continue.
            goScore += elapsed * tempMod ;

            
            
            // Logs one event each time goScore crosses another 30-second mark.
            int ourAnalytic = (int)(goScore / 30);
            if (ourAnalytic > lastAnalytic)
            {
                lastAnalytic = ourAnalytic;
                string analyticString = "â€‹SurvivedSeconds_" + 30 * ourAnalytic;
                Analytics.LogEvent(analyticString);
            }

            for (int i = 0; i < 2; i++)
            {
                lightChangeTimer[i] -= elapsed;
                if (lightChangeTimer[i] < 0f)
                {
                    NextLightChange(i);
                }
            }

            // Note scrolling uses tempMod-scaled time, so a continue briefly freezes the notes.
            // The bar easing uses real time.
            UpdateButtons(elapsed * tempMod);
            CheckScoreLevel(elapsed);

            if (tempMod < 1)
            {
                tempMod += elapsed * 0.2f;
                if (tempMod > 1)
                {
                    tempMod = 1;
                }
            }

        }        

        game.ParticleManager.UpdateAllParticles(elapsed);
        
        Color theCol = GetLightingResult(new Color(0.8f,0.8f,0.8f), 0.2f, 0.1f);
        theGuy.Update(elapsed, theCol);
        
        UpdateMovingControls();

        UpdateCrowdIdx(elapsed);
        return base.Update(elapsed);
    }

    /// <summary>
    /// While background sound 2 plays, the crowd alternates between frames 1 and 2; otherwise it
    /// rests on frame 0. The swap interval is 1.1 seconds until goScore passes 50. After that it is
    /// 0.3 + 0.8*(150-goScore)/100, so 100 gives 0.7 seconds and 150 or more gives 0.3.
    /// </summary>
    public void UpdateCrowdIdx(float elapsed)
    {
        if (backGroundIdx == 2)
        {
            crowdTimer -= elapsed;
            
            const float AVERAGE_BIG_TIME = 1.1f;
            const float AVERAGE_SMALL_TIME = 0.3f;
            
            if (crowdTimer < 0f)
            {
                crowdTimer = AVERAGE_BIG_TIME;
                if (goScore > 50)
                {
                    float howmuchBelow = (150f - goScore) / 100f;
                 
                    if (howmuchBelow < 0f)
                    {
                        howmuchBelow = 0f;
                    }
                    
                    crowdTimer = AVERAGE_SMALL_TIME + howmuchBelow * 0.8f;
                }

                if (crowdFrame > 1)
                {
                    crowdFrame = 1;
                }
                else
                {
                    crowdFrame = 2;
                }

            }
        }
        else
        {
            crowdFrame = 0;
        }
    }
}
