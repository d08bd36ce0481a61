using UnityEngine;

namespace Priralin
{
	// Places its children in rows of info.columns cells; a child's units are of the grid's size.
	public class UIControl_Grid : UIControl_Container
	{
		protected override void LayoutChildren()
		{
			int columns = info.columns > 0 ? info.columns : 1;
			float cellWidth = rect.width / columns;
			float y = 0;
			float rowHeight = 0;
			for (int i = 0; i < children.Count; i++)
			{
				if (i > 0 && i % columns == 0)
				{
					y += rowHeight;
					rowHeight = 0;
				}
				UIControl c = children[i];
				c.Layout(new Rect(rect.x + (i % columns) * cellWidth, rect.y + y, rect.width, rect.height));
				rowHeight = Mathf.Max(rowHeight, c.rect.height);
			}
		}
	}
}
