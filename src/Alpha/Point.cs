/*
 * Integer grid coordinate; adding a Size shifts X by Width and Y by Height.
 */
namespace Alpha
{
	public struct Point
	{
		public int X;
		public int Y;

		public Point(int x, int y)
		{
			X = x;
			Y = y;
		}

		public static Point operator +(Point point, Size size)
		{
			return new Point(point.X + size.Width, point.Y + size.Height);
		}
	}
}
