// A plain stand-in for the host game's engine, not the engine: the members the mod calls.
namespace UnityEngine
{
	/// <summary>A rectangle on the screen, from its top-left corner.</summary>
	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public bool Contains(float px, float py) => px >= x && px < x + width && py >= y && py < y + height;

		public override string ToString() => "(" + x + ", " + y + ", " + width + ", " + height + ")";
	}
}
