/*
 * Holds the layout templates read as JSON from Resources/UI/Layouts, plus the list of top-level
 * controls, and runs the UI each frame. Initialise must be called before CreateControl, which
 * clones a template's whole tree and picks each class from the template's type name. Update
 * advances the frame counter that buttons check, sorts and realigns the game's ui tree and then
 * the top-level controls, and lastly lets the visible buttons read input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

namespace Priralin
{
	public static class UISystem
	{
		public static List<UIControl> controls = new List<UIControl>();
		/// <summary>
		/// Buttons compare against this counter, so it must rise once per frame before any Press
		/// runs.
		/// </summary>
		public static int frame;
		static Dictionary<string, info> templates;

		public static void Initialise()
		{
			controls.Clear();
			TextAsset text = Resources.Load("UI/Layouts") as TextAsset;
			templates = JsonMapper.ToObject<Dictionary<string, info>>(text.text);
		}

		// A clone of the template; the clones share their info. Null for an unknown name or a wrong type.
		public static T CreateControl<T>(string name) where T : UIControl
		{
			info def;
			if (!templates.TryGetValue(name, out def))
				return null;
			return Clone(def) as T;
		}

		static UIControl Clone(info def)
		{
			// The class comes from the type name, so type Label gives Priralin.UIControl_Label; an
			// unknown name gives a null type, and CreateInstance then throws.
			UIControl control = (UIControl)Activator.CreateInstance(Type.GetType("Priralin.UIControl_" + def.type));
			control.info = def;
			control.id = def.id;
			UIControl_Label label = control as UIControl_Label;
			if (label != null)
				label.text = def.text;
			if (def.children != null)
			{
				foreach (info child in def.children)
				{
					UIControl c = Clone(child);
					c.parent = control;
					control.children.Add(c);
				}
			}
			return control;
		}

		public static void AddControl(UIControl control)
		{
			// Adding the same control twice keeps a single entry.
			if (control == null || controls.Contains(control))
				return;
			controls.Add(control);
			control.Realign();
		}

		public static void RemoveControl(UIControl control)
		{
			controls.Remove(control);
		}

		public static void RemoveAllControls()
		{
			controls.Clear();
		}

		public static UIControl GetControlByName(string name)
		{
			foreach (UIControl c in controls)
			{
				// The search is depth-first: a top-level control and its subtree are checked
				// before the next one, and the first match wins.
				if (c.id == name)
					return c;
				UIControl found = c.FindControl(name);
				if (found != null)
					return found;
			}
			return null;
		}

		// Puts the top-level controls in drawing order (far zOffset first), lays out every
		// attached control, then marks the visible buttons for input.
		public static void Update()
		{
			frame++;
			if (game.The != null && game.The.ui != null)
			{
				Sort(game.The.ui.children);
				Refresh(game.The.ui);
			}
			Sort(controls);
			foreach (UIControl root in controls)
				Refresh(root);
		}

		static void Refresh(UIControl root)
		{
			root.Realign();
			Press(root);
		}

		static void Sort(List<UIControl> list)
		{
			// OrderByDescending is stable, so controls with equal zOffsets keep their earlier
			// order.
			List<UIControl> sorted = list.OrderByDescending(c => c.info.zOffset).ToList();
			list.Clear();
			list.AddRange(sorted);
		}

		static void Press(UIControl c)
		{
			// A hidden control skips its whole subtree, so buttons under it miss the frame and
			// lose their press state.
			if (!c.visible)
				return;
			UIControl_Button button = c as UIControl_Button;
			if (button != null)
				button.Press();
			foreach (UIControl child in c.children)
				Press(child);
		}
	}
}
