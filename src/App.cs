using Xamarin.Forms;

namespace GeoSOLVETOR
{
	/// <summary>
	/// Root is a tab page with the map first and the live info second.
	/// </summary>
	public class App : Application
	{
		public App ()
		{
			// The root page of your application
			var content = new TabbedPage ();
            // Creating GeocoderPage starts a location request and a cache download at once.
            content.Children.Add(new GeocoderPage() { Title = "Map" });
            content.Children.Add(new InfoPage() { Title = "Info" });
            MainPage = content;

		}
		

		protected override void OnStart ()
		{
			// Handle when your app starts
		}

		protected override void OnSleep ()
		{
			// Handle when your app sleeps
		}

		protected override void OnResume ()
		{
			// Handle when your app resumes
		}

	}
}
