namespace Priralin
{
	public class UIControl_Container : UIControl
	{
		public void Add<T>(T control, bool realign = true, int index = -1) where T : UIControl
		{
			if (control.parent != null)
				control.parent.RemoveChild(control);
			if (index < 0 || index > children.Count)
				children.Add(control);
			else
				children.Insert(index, control);
			control.parent = this;
			if (realign)
				control.Realign();
		}

		public void Remove(UIControl control)
		{
			RemoveChild(control);
		}

		public void RemoveAll()
		{
			foreach (UIControl c in children)
				c.parent = null;
			children.Clear();
		}
	}
}
