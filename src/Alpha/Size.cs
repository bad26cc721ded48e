/*
 * Integer width-height pair: a board's cell count or an offset for Point.
 */
namespace Alpha
{
	public struct Size
	{
		public int Width;
		public int Height;

		public Size(int width, int height)
		{
			Width = width;
			Height = height;
		}
	}
}
