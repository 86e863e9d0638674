/*
 * Paints triangles into a small transparent bitmap and samples pixels on either side of the centre
 * point, checking that each tip points the stated way from a base centred on that point.
 */
using System;
using System.Drawing;
using System.Linq;
using Unvell.Common;
using Xunit;

public class GraphicsToolkitTests
{
	/// <summary>
	/// Reports, for each point, whether painting left a pixel with nonzero alpha.
	/// </summary>
	static bool[] Filled(Action<Graphics> paint, params Point[] points)
	{
		using (var image = new Bitmap(20, 20))
		{
			using (var g = Graphics.FromImage(image)) paint(g);
			return points.Select(p => image.GetPixel(p.X, p.Y).A != 0).ToArray();
		}
	}

	/// <summary>
	/// Size 10 at (10, 10) gives half 5. The Left tip is at (5, 10), so (7, 10) is filled and (13,
	/// 10) is not. Pointing down, the base runs along y = 10 and the tip is at (10, 15), so (10, 7)
	/// and (10, 17) stay empty.
	/// </summary>
	[Fact]
	public void TriangleTipPointsAwayFromBaseCentredOnPoint()
	{
		var p = new Point(10, 10);
		Assert.Equal(new[] { true, false }, Filled(g => GraphicsToolkit.FillTriangle(g, 10, p,
			GraphicsToolkit.TriangleDirection.Left), new Point(7, 10), new Point(13, 10)));
		Assert.Equal(new[] { true, false }, Filled(g => GraphicsToolkit.FillTriangle(g, 10, p,
			GraphicsToolkit.TriangleDirection.Right), new Point(13, 10), new Point(7, 10)));
		Assert.Equal(new[] { true, true, false, false }, Filled(g => GraphicsToolkit.FillTriangle(g, 10, p),
			new Point(6, 10), new Point(10, 13), new Point(10, 7), new Point(10, 17)));
	}
}
