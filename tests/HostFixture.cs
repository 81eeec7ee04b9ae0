using System.Diagnostics;

namespace AETwitterWebpart.Tests
{
	// Runs stubs/start, the stand-in web part page host, for the tests and ends its whole process tree after them.
	public class HostFixture : IDisposable
	{
		readonly Process host;
		readonly HttpClient client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };

		public HostFixture()
		{
			client.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0 (Windows NT 10.0; Trident/7.0; rv:11.0)");
			host = Process.Start(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/start"));
			for (int i = 0; i < 120; i++)
			{
				try { if (client.GetAsync("Default.aspx").Result.IsSuccessStatusCode) return; }
				catch (AggregateException) { }
				Thread.Sleep(1000);
			}
			Dispose();
			throw new TimeoutException("the host did not answer on 127.0.0.1:8080");
		}

		public string Get(string query) => client.GetStringAsync("Default.aspx?" + query).Result;

		public void Dispose() => host.Kill(true);
	}
}
