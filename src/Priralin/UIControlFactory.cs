/*
 * Builds UI controls by name rather than from layout templates. The name picks the control class,
 * a fixed rectangle, an optional starting text and a zOffset, and Make writes these onto the new
 * control. Instance hands out one shared factory, created on first use. A name it does not know
 * gives null.
 */
using UnityEngine;

namespace Priralin
{
	// The pixel controls: each name gives a control of its type at its art's native size.
	public class UIControlFactory
	{
		/// <summary>
		/// Created lazily by Instance and never replaced, so every caller gets the same factory.
		/// </summary>
		static UIControlFactory instance;

		public static UIControlFactory Instance()
		{
			if (instance == null)
				instance = new UIControlFactory();
			return instance;
		}

		public UIControl CreateControl(string name)
		{
			// Checked before the switch, so any name starting with Character and containing
			// _Expression, such as Character2_Expression_Happy, gets a 256 by 256 region at
			// zOffset 85.
			if (name.StartsWith("Character") && name.Contains("_Expression"))
				return Make(new UIControl_TextureRegion(), name, 0, 0, 256, 256, null, 85);
			switch (name)
			{
			case "Loading_Background": return Make(new UIControl_TextureRegion(), name, 0, 0, 1024, 768, null, 100);
			case "Loading_Content": return Make(new UIControl_TextWithBackground(), name, 0, 0, 90, 20, "Loading ..");
			case "Stage_Image":
			case "Christmas_Background": return Make(new UIControl_TextureRegion(), name, 0, 0, 1280, 720, null, 100);
			case "Image_Crowd1":
			case "Image_Crowd2":
			case "Image_Crowd3": return Make(new UIControl_TextureRegion(), name, 0, 0, 1280, 720, null, 90);
			case "Image_FretBoard": return Make(new UIControl_TextureRegion(), name, 0, 0, 512, 1024, null, 80);
			case "Image_LifeBar":
			case "Image_BarFill": return Make(new UIControl_TextureRegion(), name, 0, 0, 256, 64, null);
			case "Time_Display": return Make(new UIControl_TextWithBackground(), name, 0, 0, 256, 40, "");
			case "Blank_Button": return Make(new UIControl_Button(), name, 0, 0, 128, 128, null);
			case "Button_1":
			case "Button_2":
			case "Button_3":
			case "Button_4":
			case "Button_Present": return Make(new UIControl_TextureRegion(), name, 0, 0, 128, 128, null);
			case "Cross_Image":
			case "Tick_Image":
			case "Store_StarHighlighted":
			case "Store_StarHighlighted_Sing":
			case "Store_StarHighlighted_Jump":
			case "Store_StarDisabled": return Make(new UIControl_TextureRegion(), name, 0, 0, 64, 64, null);
			case "Store_Button_Highlight": return Make(new UIControl_TextureRegion(), name, 0, 0, 512, 128, null);
			case "Stats_Background": return Make(new UIControl_TextureRegion(), name, 0, 0, 1024, 768, null, 100);
			case "MenuBar_MainMenuButton": return Make(new UIControl_Button(), name, 0, 0, 200, 60, null);
			// Only these three controls start away from the origin; for example, Stats_ButtonAdd
			// sits at (100, 150).
			case "Stats_ButtonAdd": return Make(new UIControl_Button(), name, 100, 150, 96, 96, null);
			case "Heart_LevelText": return Make(new UIControl_TextWithBackground(), name, 250, 150, 128, 96, "0");
			case "Demo_Checkbox": return Make(new UIControl_Checkbox(), name, 100, 300, 64, 64, null);
			}
			// Names outside the list, including case variants, fall through to null, so callers
			// must check the result.
			return null;
		}

		// zOffset: the backgrounds are far (drawn first)
		static UIControl Make(UIControl c, string name, float x, float y, float w, float h, string text, float zOffset = 0)
		{
			c.id = name;
			// The control's name doubles as its custom texture name, so the art must be stored
			// under the same name.
			c.info.customTexture = name;
			c.info.zOffset = zOffset;
			c.SetDimensions(new Rect(x, y, w, h));
			// Only text controls take the text argument; for images, buttons and checkboxes it is
			// ignored.
			UIControl_Text t = c as UIControl_Text;
			if (t != null)
				t.SetText(text);
			return c;
		}
	}
}
