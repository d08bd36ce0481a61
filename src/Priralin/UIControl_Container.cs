namespace Priralin
{
	public class UIControl_Container : UIControl
	{
		// the game passes realign true and index -1 (last) only
		public void Add<T>(T control, bool realign = true, int index = -1) where T : UIControl
		{
			AddChild(control);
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
