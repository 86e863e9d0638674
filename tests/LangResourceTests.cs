/*
 * Checks the resource class: the count of its string properties, that none is empty, its neutral
 * text and its manifest resource name. A culture with no strings of its own must fall back to the
 * neutral text.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using Unvell.VisualTouch.Resource.Lang;
using Xunit;

public class LangResourceTests
{
	[Fact]
	public void EveryStringIsThere()
	{
		var properties = typeof(LangResource).GetProperties(BindingFlags.Public | BindingFlags.Static)
			.Where(p => p.PropertyType == typeof(string)).ToList();

		// This count changes whenever a string is added or removed.
		Assert.Equal(417, properties.Count);
		Assert.All(properties, p => Assert.False(string.IsNullOrEmpty((string)p.GetValue(null)), p.Name));
		Assert.Equal("About", LangResource.about_menu);
		Assert.Contains("Unvell.VisualTouch.Resource.Lang.LangResource.resources",
			typeof(LangResource).Assembly.GetManifestResourceNames());
	}

	[Fact]
	public void OtherCultureFallsBackToNeutralText()
	{
		LangResource.Culture = new CultureInfo("ja-JP");
		try
		{
			Assert.Equal("Zoom in", LangResource.zoom_in_menu);
		}
		finally
		{
			// Setting the culture back to null keeps it from leaking into other tests.
			LangResource.Culture = null;
		}
	}
}
