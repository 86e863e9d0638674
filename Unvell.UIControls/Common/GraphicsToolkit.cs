using System.Drawing;

namespace Unvell.Common
{
	public static class GraphicsToolkit
	{
		public enum TriangleDirection
		{
			Left,
			Right,
			Down,
		}

		/// <summary>
		/// Fills a triangle pointing down whose base, size pixels long, is centred on p.
		/// </summary>
		public static void FillTriangle(Graphics g, int size, Point p)
		{
			FillTriangle(g, size, p, TriangleDirection.Down);
		}

		/// <summary>
		/// Fills a triangle whose base, size pixels long, is centred on p, with its tip size / 2
		/// pixels away in the given direction.
		/// </summary>
		public static void FillTriangle(Graphics g, int size, Point p, TriangleDirection direction)
		{
			int half = size / 2;
			Point[] points;

			switch (direction)
			{
				case TriangleDirection.Left:
					points = new Point[] {
						new Point(p.X, p.Y - half), new Point(p.X, p.Y - half + size), new Point(p.X - half, p.Y) };
					break;

				case TriangleDirection.Right:
					points = new Point[] {
						new Point(p.X, p.Y - half), new Point(p.X, p.Y - half + size), new Point(p.X + half, p.Y) };
					break;

				default:
					points = new Point[] {
						new Point(p.X - half, p.Y), new Point(p.X - half + size, p.Y), new Point(p.X, p.Y + half) };
					break;
			}

			g.FillPolygon(Brushes.Black, points);
		}
	}
}
