using System.Collections.Generic;
using Castle;
using Castle.Generics;
using Castle.Units;
using Xunit;

namespace Game.Tests
{
	// The foundation types that every window, styler and view stands on (issue 2).
	public class FoundationTests
	{
		[Fact]
		public void EventsReachTheirHandlersAndTheBaseOnFireUntilUnsubscribed()
		{
			ObservableEvent<string> e = new ObservableEvent<string>();
			List<string> got = new List<string>();
			int baseFired = 0;
			SenderDelegate<string> handler = s => got.Add(s);
			e += handler;
			e.onFire += b => baseFired++;
			e.fire("a");
			e -= handler;
			e.fire("b");
			Assert.Equal(new[] { "a" }, got);
			Assert.Equal(2, baseFired);

			ObservableEvent<string, bool> two = null;
			bool result = false;
			two += (s, r) => result = r;		// += on a null event makes it, as the views' properties rely on
			two.fire("x", true);
			Assert.True(result);
		}

		[Fact]
		public void VectorsCompareByValueAndNullSafely()
		{
			Vector2i a = new Vector2i(3, 4);
			Vector2i nothing = null;
			Assert.True(a == new Vector2i(3, 4));
			Assert.True(a != null);
			Assert.True(nothing == null);
			Assert.False(a == nothing);
			Assert.Equal(new Vector2i(4, 6), a + new Vector2i(1, 2));
			Assert.Equal(new Vector2i(6, 8), a * 2);
			Assert.Equal(new Vector2i(1, 2), new Vector2i(3, 5) / 2.5f);	// Vector2i / float stays a Vector2i
			Assert.Equal(new Vector2f(1.5f, 2f), (Vector2f)a * new Vector2f(0.5f, 0.5f));
		}

		[Fact]
		public void WindowPathConvertsFromAndToStringsAndComparesByPath()
		{
			WindowPath p = "Top:Menu:Button";
			string s = p;
			Assert.Equal("Top:Menu:Button", s);
			Assert.True(p == new WindowPath("Top:Menu:Button"));
			Assert.True(p != "Top:Menu");
			Assert.False(p == null);
			Assert.False(p.IsResolved);
		}

		[Fact]
		public void WindowRegionCopiesDoNotShareTheirVectors()
		{
			WindowRegion original = new WindowRegion();
			original.Pos = new Vector2i(10, 20);
			WindowRegion copy = new WindowRegion(original);
			copy.Pos.x = 99;
			Assert.Equal(10, original.Pos.x);
			Assert.Equal(20, copy.Pos.y);
		}
	}
}
