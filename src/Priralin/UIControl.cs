/*
 * A tree of UI controls, each holding a pixel rect laid out inside its parent's rect, or inside
 * the whole screen at the root, from its info strings or from pixel values set in code. Every
 * setter, and getters such as GetDimensions, call Realign, which lays out this control and its
 * whole subtree again; a child of a grid relays the grid instead, so that its cells stay in order.
 * AddChild first detaches the child from any former parent, so a control has at most one. The Find
 * methods check all direct children before going into any child's subtree.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Priralin
{
	public class UIControl
	{
		public enum Axis { X, Y }

		public string id;
		public List<UIControl> children = new List<UIControl>();
		public UIControl parent;
		public bool visible = true;
		public Rect rect;
		public info info = new info();

		// pixel layout set by SetDimensions/SetPos etc., relative to the parent's top-left
		bool hasPixelPos;
		bool hasPixelWidth;
		bool hasPixelHeight;
		Vector2 pixelPos;
		float pixelWidth;
		float pixelHeight;

		public virtual string GetText()
		{
			return null;
		}

		public void MakeInfoUnique()
		{
			// MemberwiseClone is shallow, so the copy still shares the children list with the
			// original.
			info = info.Copy();
		}

		public UIControl GetParent()
		{
			return parent;
		}

		public void AddChild(UIControl child)
		{
			if (child.parent != null)
				child.parent.RemoveChild(child);
			children.Add(child);
			child.parent = this;
			child.Realign();
		}

		public void RemoveChild(UIControl child)
		{
			// The parent is cleared only when the child was actually in this list.
			if (children.Remove(child))
				child.parent = null;
		}

		public void SetName(string name)
		{
			id = name;
		}

		public void SetVisible(bool v)
		{
			visible = v;
		}

		public void SetColour(Color c)
		{
			info.color = game.GetColorString(c);
		}

		public void SetTextureName(string path)
		{
			info.customTexture = path;
		}

		public void SetTextInChildLabels(string text)
		{
			foreach (UIControl c in children)
			{
				UIControl_Label label = c as UIControl_Label;
				if (label != null)
					label.text = text;
				// Every child is searched, whatever its type, so each label in the subtree gets
				// the text.
				c.SetTextInChildLabels(text);
			}
		}

		public T FindControl<T>(string name, bool recursive = true) where T : UIControl
		{
			return Find<T>(c => c.id == name, recursive);
		}

		public T FindControl<T>(bool recursive) where T : UIControl
		{
			return Find<T>(c => true, recursive);
		}

		// the first child of type T that matches, then (recursive) the first in each child's tree
		T Find<T>(Predicate<UIControl> match, bool recursive) where T : UIControl
		{
			foreach (UIControl c in children)
			{
				// A match among the direct children wins over any deeper match, even one under an
				// earlier child.
				if (c is T && match(c))
					return (T)c;
			}
			if (recursive)
			{
				foreach (UIControl c in children)
				{
					T found = c.Find<T>(match, true);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		public UIControl FindControl(string name)
		{
			return FindControl<UIControl>(name, true);
		}

		public Rect GetDimensions()
		{
			Realign();
			return rect;
		}

		public Rect ComputeFinalDimensions()
		{
			return GetDimensions();
		}

		public Vector2 GetPos()
		{
			Rect p = ParentRect();
			Realign();
			// The result is relative to the parent's top-left, not to the screen.
			return new Vector2(rect.x - p.x, rect.y - p.y);
		}

		public float Width()
		{
			return GetDimensions().width;
		}

		public float Height()
		{
			return GetDimensions().height;
		}

		public void SetDimensions(Rect r)
		{
			// From here on, info's offset and size strings are ignored for this control.
			hasPixelPos = hasPixelWidth = hasPixelHeight = true;
			pixelPos = new Vector2(r.x, r.y);
			pixelWidth = r.width;
			pixelHeight = r.height;
			Realign();
		}

		public void SetPos(float x, float y)
		{
			hasPixelPos = true;
			pixelPos = new Vector2(x, y);
			Realign();
		}

		public void SetWidth(float w)
		{
			hasPixelWidth = true;
			pixelWidth = w;
			Realign();
		}

		public void SetHeight(float h)
		{
			hasPixelHeight = true;
			pixelHeight = h;
			Realign();
		}

		public void ScaleUniformlyToPixels(int pixels, Axis axis)
		{
			Rect r = GetDimensions();
			// For example, a 200 by 100 rect scaled to 50 pixels on Y gets a scale of 0.5 and
			// becomes 100 by 50.
			float scale = axis == Axis.X ? pixels / r.width : pixels / r.height;
			SetWidth(r.width * scale);
			SetHeight(r.height * scale);
		}

		public void Realign()
		{
			// A grid lays out all its cells in one pass, so a child cannot be placed on its own.
			if (parent is UIControl_Grid)
				parent.Realign();
			else
				Layout(ParentRect());
		}

		public void Reposition()
		{
			Realign();
		}

		public void DrawCallChanged()
		{
			Realign();
		}

		Rect ParentRect()
		{
			// The root fills the whole screen, in pixels.
			if (parent == null)
				return new Rect(0, 0, Screen.width, Screen.height);
			return parent.rect;
		}

		// The rect from the parent's rect (units: see Unit below), then the children's.
		public virtual void Layout(Rect p)
		{
			string[] size = Split(info.size);
			// width and height override the matching part of size; a missing value takes the
			// parent's full size, and a pixel value set in code overrides both.
			string w = info.width != null ? info.width : size[0];
			string h = info.height != null ? info.height : size[1];
			string[] offset = Split(info.offset);
			Rect r = new Rect();
			r.width = hasPixelWidth ? pixelWidth : (w == null ? p.width : Unit(w, false, p));
			r.height = hasPixelHeight ? pixelHeight : (h == null ? p.height : Unit(h, true, p));
			// Offsets are added to the parent's origin, so a missing offset puts the control at
			// the parent's top-left.
			r.x = p.x + (hasPixelPos ? pixelPos.x : (offset[0] == null ? 0 : Unit(offset[0], false, p)));
			r.y = p.y + (hasPixelPos ? pixelPos.y : (offset[1] == null ? 0 : Unit(offset[1], true, p)));
			rect = r;
			LayoutChildren();
		}

		protected virtual void LayoutChildren()
		{
			foreach (UIControl c in children)
				c.Layout(rect);
		}

		static string[] Split(string pair)
		{
			string[] s = new string[2];
			if (!string.IsNullOrEmpty(pair))
			{
				string[] parts = pair.Split(',');
				s[0] = parts[0].Trim();
				// A single value leaves the second null; size "50%" gives half the parent's width
				// and its full height.
				s[1] = parts.Length > 1 ? parts[1].Trim() : null;
			}
			return s;
		}

		// "N%sw", "N%sh" of the screen, "N%w", "N%h" of the parent, "N%" of the parent along the axis, "N" pixels
		static float Unit(string s, bool vertical, Rect p)
		{
			float whole = 1;
			// For example, "78%sw" on a screen 1000 pixels wide gives 78 times 10, that is 780
			// pixels.
			if (s.EndsWith("%sw")) { whole = Screen.width / 100f; s = s.Substring(0, s.Length - 3); }
			else if (s.EndsWith("%sh")) { whole = Screen.height / 100f; s = s.Substring(0, s.Length - 3); }
			else if (s.EndsWith("%w")) { whole = p.width / 100f; s = s.Substring(0, s.Length - 2); }
			else if (s.EndsWith("%h")) { whole = p.height / 100f; s = s.Substring(0, s.Length - 2); }
			else if (s.EndsWith("%")) { whole = (vertical ? p.height : p.width) / 100f; s = s.Substring(0, s.Length - 1); }
			// Parsing is culture-invariant, so decimals are written with a point wherever the game
			// runs.
			return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture) * whole;
		}
	}
}
