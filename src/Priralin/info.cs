using System.Collections.Generic;

namespace Priralin
{
	// A control's definition in Resources/UI/Layouts.txt; clones share it until MakeInfoUnique.
	public class info
	{
		public string type;
		public string id;
		public string offset;
		public string size;
		public string width;
		public string height;
		public string color;
		public float zOffset;
		public string customTexture;
		public string spriteId;
		public string text;
		public int columns;
		public List<info> children;

		public info Copy()
		{
			return (info)MemberwiseClone();
		}
	}
}
