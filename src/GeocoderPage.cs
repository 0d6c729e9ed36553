/*
 * Map tab: shows a map with a button, and puts a pin on the map for each cache near the current
 * GPS fix. The constructor starts now, which awaits a fix and stores it in InfoPage.position,
 * shared with the info tab. now then centres the map and calls fillMap, which fetches caches
 * through APICom and adds the pins. The button shows the stored coordinates.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

namespace GeoSOLVETOR
{
    public class GeocoderPage : ContentPage
    {
        /// <summary>
        /// Created once in the static constructor, so every GeocoderPage shares this map, and pins
        /// added by each fillMap call stay on it.
        /// </summary>
        public static Map map;
        List<Cach> cachs;
        APICom apiconnector;

        static GeocoderPage()
        {
            map = new Map()
            {
                IsShowingUser = true,
                HeightRequest = 100,
                WidthRequest = 960,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
        }

        public GeocoderPage()
        {
            cachs = new List<Cach>();
            apiconnector = new APICom();
            Button Now = new Button { Text = "Kde jsem???" };
            StackLayout layout = new StackLayout { Children = { map, Now } };
            Content = layout;
            try
            {
                // now is async void, so this catch only sees exceptions thrown before its first
                // await. Later failures are handled inside now.
                now();
            }
            catch (Exception e)
            {
                DisplayAlert("Message Received", e.Message, "OK");
            }

            Now.Clicked += (object sender, EventArgs e) =>
            {
                try
                {
                    // Until a fix has been stored, InfoPage.position is unset, and the resulting
                    // exception is shown by the catch below.
                    DisplayAlert("Naše adresa je", InfoPage.position.Latitude + "/" + InfoPage.position.Longitude, "OK");

                }
                catch (Exception exc)
                {
                    DisplayAlert("Error Message", exc.Message, "OK");
                }
            };
        
        }


        public async void now()
        {
            try
            {
                var locator = CrossGeolocator.Current;
                // Asks for 50 m accuracy and waits at most 10000 ms for a fix.
                locator.DesiredAccuracy = 50;
                InfoPage.position = await locator.GetPositionAsync(10000);
                // The region spans 0.01 degrees in both latitude and longitude around the fix.
                map.MoveToRegion(new MapSpan(new Xamarin.Forms.Maps.Position(InfoPage.position.Latitude, InfoPage.position.Longitude), 0.01, 0.01));
                // Runs only after the position is stored, because getCachs reads it.
                fillMap();
            }
            catch (Exception e)
            {
                await DisplayAlert("Message Received", e.Message, "OK");
            }
        }

        public void fillMap()
        {
            try
            {
                // If the request or parsing fails, cachs keeps its previous list (empty at first),
                // and the loop below pins that list.
                cachs = apiconnector.getCachs(InfoPage.position);
            }
            catch (Exception e)
            {
                DisplayAlert("Error Messagee", e.Message, "OK");
            }

            for (int i = 0; i < cachs.Count; i++)
            {
                // BindingContext carries the description to the click handler, which reads it back
                // from the sender.
                var pin = new Pin
                {
                    Position = new Xamarin.Forms.Maps.Position(cachs[i].lat, cachs[i].lon),
                    Label = cachs[i].name,
                    BindingContext = cachs[i].desc
                   
                };
                
                pin.Clicked += (object sender, EventArgs e) =>
                {
                    try
                    {
                        string des = ((Pin)sender).BindingContext.ToString();
                        // Only an empty description is replaced by the fallback text.
                        if (String.IsNullOrEmpty(des))
                            des = "Popis není k dispozici";
                        DisplayAlert(((Pin)sender).Label, des, "OK");

                    }
                    catch (Exception exc)
                    {
                        DisplayAlert("Error Messagee", exc.Message, "OK");
                    }
                };
                map.Pins.Add(pin);

            }
           
        }

        /// <summary>
        /// Does the same as the lambda attached to the button in the constructor.
        /// </summary>
        void nowClicked(object sender, EventArgs e)
        {
            try
            {
                DisplayAlert("Naše adresa je", InfoPage.position.Latitude + "/" + InfoPage.position.Longitude, "OK");

            }
            catch (Exception exc)
            {
                DisplayAlert("Error Message", exc.Message, "OK");
            }
        }
    }
}
