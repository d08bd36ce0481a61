/*
 * Checks the UI layer in three ways: some tests start the game through the host, send it commands
 * and search the screen listing; some build controls directly, realign them and compare their
 * rects; others drive the Probe behaviour frame by frame with pointer calls and read the digits it
 * logs. Saved preferences, the screen size, UISystem and the running game are shared global state,
 * so every test first clears PlayerPrefs, and UnitsAndNesting puts back the resolution it changes.
 */
using Priralin;
using UnityEngine;
using Xunit;

public class UITests
{
	/// <summary>
	/// Stands in for a screen that listens to pop-ups: slides counts finished slides and choice
	/// keeps the last index handed to ChoiceMade.
	/// </summary>
	class Recorder : Messenger
	{
		public int slides;
		/// <summary>
		/// Starts at -2 so that a reported -1, meaning no choice was made, can be told apart from
		/// no report at all.
		/// </summary>
		public int choice = -2;
		public override void SlideFinished() { slides++; }
		public override void ChoiceMade(int c, int passParam) { choice = c; }
	}

	// waits up to the given seconds for the screen listing to hold the text
	static string WaitFor(string text, float seconds = 20f)
	{
		string screen = Play.Run("screen");
		// Polls in half-second steps of game time, so the default 20 seconds allows up to 40 waits
		// before the assert fails and shows the last listing.
		for (float t = 0f; t < seconds && !screen.Contains(text); t += 0.5f)
		{
			Play.Run("wait 0.5");
			screen = Play.Run("screen");
		}
		Assert.Contains(text, screen);
		return screen;
	}

	/// <summary>
	/// Replaces the control's info with a fresh one that holds only offset and size, so a layout
	/// can be tested without any template.
	/// </summary>
	static UIControl Make(UIControl c, string offset, string size)
	{
		c.info = new info { offset = offset, size = size };
		return c;
	}

	[Fact]
	public void DemoButtonCountsAndCheckboxDoubles()
	{
		PlayerPrefs.DeleteAll();
		Play.Start("--start", "UISystemDemo");
		Play.Run("wait 0.2\ntapon Stats_ButtonAdd\ntapon Stats_ButtonAdd");
		Assert.Contains("Heart_LevelText (250,150,128,96) [Heart_LevelText] \"2\"", Play.Run("screen"));
		// With the checkbox on, a tap adds two, so the level goes from 2 to 4; once it is off
		// again, a tap adds one, giving 5.
		Play.Run("tapon Demo_Checkbox\ntapon Stats_ButtonAdd");
		string screen = Play.Run("screen");
		Assert.Contains("\"4\"", screen);
		Assert.Contains("Demo_Checkbox (100,300,64,64) [Demo_Checkbox] checked", screen);
		Play.Run("tapon Demo_Checkbox\ntapon Stats_ButtonAdd");
		screen = Play.Run("screen");
		Assert.Contains("\"5\"", screen);
		Assert.DoesNotContain("checked", screen);
	}

	// as the README shows it, while the game runs
	[Fact]
	public void MenuOptionStarsFromSavedScoresAndPriceTag()
	{
		PlayerPrefs.DeleteAll();
		Play.Start("--start", "game");
		PlayerPrefs.SetFloat("BestCharTime_1", 95f);
		PlayerPrefs.SetFloat("BestCharSimon_1", 4f);
		PlayerPrefs.SetInt("CharacterLevel_1", 3);
		MenuOption option = new MenuOption();
		option.characterIndex = 1;
		option.rarity = 3;
		// Stars are 32 px wide and sit side by side, so star i is at x = 32*i; for example, the
		// fourth star is at (96,0). Their ids depend on the preferences saved above.
		option.ctrl_Stars = option.CreateStarsFront(32, 0);
		string[] ids = { "Store_StarHighlighted_Sing", "Store_StarDisabled", "Store_StarDisabled", "Store_StarDisabled", "Store_StarHighlighted" };
		for (int i = 0; i < 5; i++)
			Assert.Contains(ids[i] + " (" + (32 * i) + ",0,32,32)", Play.Run("screen"));
		option.iapId = "com.priralin.minimonsters.iap1";
		option.ctrl_Title = new UIControl_Text();
		option.ctrl_Title.SetText("Bag of Piggies");
		option.ctrl_Price = new UIControl_Text();
		// The tag starts as the product's price, then Update replaces it with a state word: "for
		// sale", or "selected" once the option is highlighted.
		option.UpdatePriceTag();
		Assert.Equal("USD 2.99", option.ctrl_Price.GetText());
		option.Update();
		Assert.Equal("for sale", option.ctrl_Price.GetText());
		option.Highlight(true);
		option.Update();
		Assert.Equal("selected", option.ctrl_Price.GetText());
		Assert.False(option.Clicked());	// it has no button
	}

	[Fact]
	public void NewPlayerReadsTheHelpAndOpensThePetStore()
	{
		PlayerPrefs.DeleteAll();
		Play.Start("--start", "game");
		// A new player first sees a reward to collect; tapping its button leads into the help,
		// whose pages are stepped through with helpButton.
		WaitFor("Collect");
		Play.Run("tapon rewardButton");
		string screen = WaitFor("helpButton");
		Assert.Contains("title_text", screen);
		Play.Run("wait 1\ntapon helpButton");
		screen = WaitFor("Buying A Monster");
		Assert.Contains("store_grid", screen);
		// The third tap closes the help and leaves the store open.
		Play.Run("wait 1\ntapon helpButton\nwait 0.5");
		screen = Play.Run("screen");
		Assert.DoesNotContain("helpButton", screen);
		Assert.Contains("\"Magimals\"", screen);
		// Choosing an item opens a confirmation in place of the other item buttons, and answering
		// no brings the buttons back.
		Play.Run("tapon itembutton_0");
		screen = Play.Run("screen");
		Assert.Contains("sureQuestion", screen);
		Assert.DoesNotContain("itembutton_1", screen);
		Play.Run("tapon buttonNeg");
		screen = Play.Run("screen");
		Assert.DoesNotContain("sureQuestion", screen);
		Assert.Contains("itembutton_1", screen);
	}

	[Fact]
	public void UnitsAndNesting()
	{
		PlayerPrefs.DeleteAll();
		// At 1000x500 the panel is at (10% of 1000, 20% of 500) = (100,100) with size 500x250. The
		// label is offset by 10% of the panel's 500 and 250 from the panel's corner, giving
		// (150,125); its size is 50% of 500 by 20 px. The filler has no size, so it takes the
		// panel's 500x250.
		Screen.SetResolution(1000, 500, false);
		UIControl_Container root = new UIControl_Container();
		UIControl panel = Make(new UIControl_Container(), "10%sw,20%sh", "50%sw,50%sh");
		UIControl label = Make(new UIControl_Label(), "10%w,10%h", "50%,20");
		UIControl filler = Make(new UIControl_Label(), "-10,5", null);
		panel.AddChild(label);
		panel.AddChild(filler);
		root.Add(panel);
		root.Realign();
		Assert.Equal(new Rect(0, 0, 1000, 500), root.rect);
		Assert.Equal(new Rect(100, 100, 500, 250), panel.rect);
		Assert.Equal(new Rect(150, 125, 250, 20), label.rect);
		Assert.Equal(new Rect(90, 105, 500, 250), filler.rect);

		// 10% of the panel's 250 px height gives the 25 px width.
		label.info.width = "10%h";
		label.Realign();
		Assert.Equal(25f, label.rect.width);
		// The given rect is relative to the parent, so (1,2) lands at (101,102).
		label.SetDimensions(new Rect(1, 2, 3, 4));
		Assert.Equal(new Rect(101, 102, 3, 4), label.rect);
		// Scaling 3x4 so its width becomes 6 px doubles both sides, giving a height of 8.
		label.ScaleUniformlyToPixels(6, UIControl.Axis.X);
		Assert.Equal(8f, label.Height());
		Screen.SetResolution(1024, 768, false);
	}

	[Fact]
	public void GridPlacesChildrenInRowsOfColumns()
	{
		PlayerPrefs.DeleteAll();
		UIControl_Grid grid = new UIControl_Grid();
		// Four columns across 400 px make each cell 100 px wide. Each child is 20% of 400 by 50%
		// of 200, or 80x100, and shifted 5 px into its cell. Child 3 is therefore at 10+300+5 =
		// 315, and child 4 wraps to a new row at 20+100 = 120.
		grid.info = new info { offset = "10,20", size = "400,200", columns = 4 };
		for (int i = 0; i < 5; i++)
			grid.Add(Make(new UIControl_Container(), "5,0", "20%w,50%h"));
		grid.Realign();
		Assert.Equal(new Rect(15, 20, 80, 100), grid.children[0].rect);
		Assert.Equal(new Rect(115, 20, 80, 100), grid.children[1].rect);
		Assert.Equal(new Rect(315, 20, 80, 100), grid.children[3].rect);
		Assert.Equal(new Rect(15, 120, 80, 100), grid.children[4].rect);
		grid.RemoveAll();
		Assert.Empty(grid.children);
	}

	[Fact]
	public void ClonesShareInfoUntilMadeUnique()
	{
		PlayerPrefs.DeleteAll();
		// Two controls made from one template are separate objects but share a single info object
		// until MakeInfoUnique gives one of them its own copy.
		UISystem.Initialise();
		UIControl_Container a = UISystem.CreateControl<UIControl_Container>("choicePop");
		UIControl_Container b = UISystem.CreateControl<UIControl_Container>("choicePop");
		Assert.NotSame(a, b);
		Assert.Same(a.info, b.info);
		string shared = b.info.offset;
		a.MakeInfoUnique();
		a.info.offset = "0,0";
		Assert.Equal(shared, b.info.offset);
		// FindControl matches both the name and the type. Asking for a template under a type it
		// doesn't have, or for an unknown template, gives null.
		Assert.NotNull(a.FindControl<UIControl_Button>("button2", true));
		Assert.Null(a.FindControl<UIControl_Label>("button2", true));
		Assert.Null(UISystem.CreateControl<UIControl_Button>("choicePop"));
		Assert.Null(UISystem.CreateControl<UIControl>("noSuchTemplate"));
	}

	// asks a button everything once a frame, as a screen does, before UISystem.Update
	public class Probe : MonoBehaviour
	{
		/// <summary>
		/// Static so that the tests can reach the button and the log that Start creates.
		/// </summary>
		public static UIControl_Button button;
		public static string log;

		void Start()
		{
			UISystem.Initialise();
			button = new UIControl_Button();
			button.SetDimensions(new Rect(100, 100, 50, 50));
			UISystem.AddControl(button);
			log = "";
		}

		void Update()
		{
			// Each query adds one digit. Each "Once" query is made twice, so the second shows
			// whether the first used up the event. All queries run before this frame's
			// UISystem.Update.
			bool[] asked = { button.IsPressed(), button.IsPressedOnce(), button.IsPressedOnce(), button.Clicked(), button.ClickedOnce(), button.ClickedOnce() };
			foreach (bool b in asked)
				log += b ? "1" : "0";
			log += " ";
			UISystem.Update();
		}
	}

	/// <summary>
	/// Runs each step and then one frame, and returns one group of six digits per frame, separated
	/// by spaces.
	/// </summary>
	static string Frames(params System.Action[] steps)
	{
		Probe.log = "";
		foreach (System.Action step in steps)
		{
			step();
			Player.Frame();
		}
		return Probe.log.Trim();
	}

	[Fact]
	public void PressAndClickFollowThePointer()
	{
		PlayerPrefs.DeleteAll();
		Player.Start<Probe>();
		// This first frame is logged, but Frames resets the log before the checked frames.
		Player.Frame();
		System.Action inside = () => Player.PointerDown(120, 120);
		System.Action outside = () => Player.PointerDown(10, 10);
		System.Action up = () => Player.PointerUp();
		System.Action none = () => { };

		// pressed while down inside, once per press; clicked in the frame of the release, once for ClickedOnce
		Assert.Equal("110000 100000 000110 000000", Frames(inside, none, up, none));
		// a press that began outside, or ends outside, is no click
		Assert.Equal("000000 100000 000000", Frames(outside, inside, up));
		// Going outside and releasing in the same frame ends the press without a click.
		Assert.Equal("110000 000000", Frames(inside, () => { outside(); up(); }));
		// hidden or detached buttons do not respond
		Probe.button.SetVisible(false);
		Assert.Equal("000000 000000 000000 000000", Frames(none, inside, none, up));
		Probe.button.SetVisible(true);
		UISystem.RemoveControl(Probe.button);
		Assert.Equal("000000 000000 000000", Frames(none, inside, up));
		// The right edge is excluded: the button covers x from 100 up to, but not including, 150.
		Assert.True(Probe.button.Collide(new Vector2(149, 149)));
		Assert.False(Probe.button.Collide(new Vector2(150, 120)));
	}

	[Fact]
	public void TopLevelControlsAreDrawnFarFirst()
	{
		PlayerPrefs.DeleteAll();
		Player.Start<Probe>();
		UIControl note = UIControlFactory.Instance().CreateControl("Button_1");
		UIControl stage = UIControlFactory.Instance().CreateControl("Stage_Image");
		UISystem.AddControl(note);
		UISystem.AddControl(stage);
		Player.Frame();
		// One frame reorders the top-level list: the stage comes first although it was added last,
		// and the note comes after Probe's button.
		Assert.Equal(new UIControl[] { stage, Probe.button, note }, UISystem.controls.ToArray());
		Assert.Equal(new Rect(0, 0, 1280, 720), stage.GetDimensions());
	}

	[Fact]
	public void SlideOnGoesInStaysAndGoesOut()
	{
		PlayerPrefs.DeleteAll();
		Play.Start("--start", "game");
		Play.Run("wait 0.5");
		Recorder rec = new Recorder();
		// The pop-up hangs its root on the game's ui and starts one screen width to the right of
		// where it will stop. With a 1024 px screen, for example, it stops at 153.6 and starts at
		// 1177.6.
		SlideText pop = new SlideText(rec, "HELLO");
		pop.stayTime = 1f;
		Assert.Equal(SlideOn.STATE_IN, pop.state);
		Assert.Same(game.The.ui, pop.root.parent);
		Assert.Equal("HELLO", pop.root.FindControl<UIControl_Label>(true).text);
		float shownX = 0.15f * Screen.width;
		Assert.Equal(shownX + Screen.width, pop.root.rect.x, 1);
		pop.Update(pop.inTime / 2f);
		Assert.Equal(shownX + Screen.width / 2f, pop.root.rect.x, 1);
		pop.Update(pop.inTime / 2f);
		Assert.Equal(SlideOn.STATE_SHOWN, pop.state);
		Assert.Equal(shownX, pop.root.rect.x, 1);
		// Once the 1 s stay has passed, it starts to slide out to the left.
		pop.Update(1f);
		Assert.Equal(SlideOn.STATE_OUT, pop.state);
		pop.Update(pop.outTime / 2f);
		Assert.Equal(shownX - Screen.width / 2f, pop.root.rect.x, 1);
		Assert.Equal(0, rec.slides);
		UIControl root = pop.root;
		// Finishing the slide-out reports once to the messenger, detaches the root and clears it.
		pop.Update(pop.outTime / 2f);
		Assert.Equal(1, rec.slides);
		Assert.Null(pop.root);
		Assert.DoesNotContain(root, game.The.ui.children);

		ChoicePop choice = new ChoicePop(rec, "Sure?", "Yes", "No");
		Assert.Contains("\"Sure?\"", Play.Run("screen"));
		choice.Update(0.5f);
		Assert.Equal(SlideOn.STATE_SHOWN, choice.state);
		Assert.True(choice.displaying);
		// Sliding out without an answer reports choice -1 when the slide ends.
		choice.StartSlideOut();
		Assert.Equal(SlideOn.STATE_OUT, choice.state);
		choice.Update(0.5f);
		Assert.Equal(-1, rec.choice);
		Assert.Null(choice.root);
	}
}
