/*
 * Info tab showing the latest GPS fix. A 15-second timer repeatedly calls now, which awaits a fix,
 * stores it in the static position read by GeocoderPage, and writes its time, coordinates and
 * speed to the label. The first update therefore comes 15 seconds after the page is built.
 */
using System;

using Xamarin.Forms;
using Plugin.Geolocator.Abstractions;

namespace GeoSOLVETOR
{
	public class InfoPage : ContentPage
	{
		Label positionLabel;
        /// <summary>
        /// Static and written by both pages, so it holds whichever fix arrived last.
        /// </summary>
        public static Position position;

        public InfoPage()
		{
			positionLabel = new Label { Text = "Čekejte, data budou načtena..." };
			var layout = new StackLayout { Children = { positionLabel } };
			Content = layout;

            //Časovač na 15 vteřin
            Device.StartTimer(new TimeSpan(0, 0, 15), onTimer);


            
        }
        public async void now()
        {
            try
            {
                var locator = Plugin.Geolocator.CrossGeolocator.Current;
                locator.DesiredAccuracy = 50;
                var position = await locator.GetPositionAsync(10000);
                InfoPage.position = position;
                positionLabel.Text = "Timestamp:\n" + position.Timestamp + "\nLatitude:\n" + position.Latitude + "\nLongitude:\n" + position.Longitude + "\nSpeed:\n" + position.Speed;
            }
            catch (Exception exc)
            {
                await this.DisplayAlert("Error Message", exc.Message, "OK");
            }
        }
        private bool onTimer()
        {
            try
            {
                // now is async void, so exceptions after its first await are caught inside now,
                // not here.
                now();
            }
            catch (Exception e)
            {
                DisplayAlert("Error", e.Message, "OK");
            }
           
            // Returning true keeps the timer firing every 15 seconds.
            return true;
        }
    }
}
