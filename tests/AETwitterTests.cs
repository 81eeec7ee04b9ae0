/*
 * Checks the web part's rendered HTML by asking HostFixture for the page with different query
 * strings and matching exact fragments, so spacing and attribute order in the output matter. xUnit
 * starts the host once for the whole class.
 */
using Xunit;

namespace AETwitterWebpart.Tests
{
	// Each job of the web part, as the page that places it (stubs/Default.aspx) shows it.
	public class AETwitterTests : IClassFixture<HostFixture>
	{
		/// <summary>
		/// Shared by every test in the class; xUnit creates it before the first test and disposes
		/// it after the last.
		/// </summary>
		readonly HostFixture host;

		public AETwitterTests(HostFixture host) { this.host = host; }

		[Fact]
		public void PastedEmbedCodeGetsTitleAndOptions()
		{
			Assert.Contains("NASA on Twitter<br/><a data-height='400' data-width='300' data-theme='light' data-link-color='#0033cc' data-tweet-limit='3'  data-chrome='noborders'class='twitter-timeline' href='https://twitter.com/nasa'>Tweets by NASA</a>", host.Get(""));
		}

		[Fact]
		public void ConnectedFieldBecomesTheHandle()
		{
			Assert.Contains("href='https://twitter.com/nasa?ref_src=twsrc%5Etfw'>Tweets</a><script async src='https://platform.twitter.com/widgets.js'", host.Get("field=nasa"));
		}

		[Fact]
		public void IframeModeHidesChromeAndResizesItsFrame()
		{
			string page = host.Get("ifr=7&handle=esa");
			Assert.Contains("data-chrome='transparent noborders nofooter noheader'class='twitter-timeline' href='https://twitter.com/esa?ref_src=twsrc%5Etfw'", page);
			Assert.Contains("window.parent.document.getElementById('AEIF_7')", page);
			// With an iframe id but no handle, the part still renders and shows the not-configured
			// message.
			Assert.Contains("'AETW AEWebpart'>Web Part not yet configured!</div>", host.Get("ifr=7"));
		}

		[Fact]
		public void UrlOverridesThemeTweetLimitAndBackground()
		{
			string page = host.Get("dark=1&max=50");
			Assert.Contains("data-theme='dark'", page);
			// A limit of 50 is expected to be capped at 20, 0 to drop the attribute, and a
			// non-number to fall back to 3.
			Assert.Contains("data-tweet-limit='20'", page);
			Assert.DoesNotContain("data-tweet-limit", host.Get("max=0"));
			Assert.Contains("data-tweet-limit='3'", host.Get("max=abc"));
			Assert.Contains("<style>#MyWebpart {background-color:red}</style>", host.Get("bgc=red"));
			// A value containing ';' and '{' must produce no style block at all.
			Assert.DoesNotContain("<style>", host.Get("bgc=red;x%7B"));
		}

		[Fact]
		public void DisabledPartIsEmptyAndTraceListsItsSteps()
		{
			string page = host.Get("AEdisabled=1");
			Assert.Contains("'AETW AEWebpart'></div>", page);
			// A disabled part also leaves out the compatibility meta tag.
			Assert.DoesNotContain("X-UA-Compatible", page);
			Assert.Contains("<li><b>OnInit</b>", host.Get("aetrace=1"));
		}

		[Fact]
		public void EdgeModeMetaIsLeftOutForChrome()
		{
			Assert.Contains("<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\"/>", host.Get(""));
			// The fixture's client sends an Internet Explorer user agent, so the default page
			// carries the tag; the useragent query value is expected to remove it.
			Assert.DoesNotContain("X-UA-Compatible", host.Get("useragent=chrome/99"));
		}

		[Fact]
		public void EditModeShowsTheEditorPart()
		{
			Assert.Contains("Version 2.0.8", host.Get("edit=1"));
		}
	}
}
