/*
 * Creates one favourites collection, hands it to the Browse and Liked tabs, then fills it from the
 * JSON list stored under the "favorites" preference.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel; 
using Xamarin.Essentials;
using Newtonsoft.Json;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;

using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;





namespace Dating
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MatchView : Xamarin.Forms.TabbedPage
	{
        public ObservableCollection<TreeProfile> favorites;
		public MatchView(bool women)
		{
			InitializeComponent();

			// Swiping between tabs is turned off on Android, leaving horizontal swipes to the card
			// stack.
			On<Android>().SetIsSwipePagingEnabled(false);
			favorites = new ObservableCollection<TreeProfile>();


	        Title = "Dating";
			Children.Add(new MatchStack(favorites, women));
			Children.Add(new Liked(favorites, women));


            // load previously favorited
			var favoriteJson = Preferences.Get("favorites", null);

			// Both tabs already hold the collection, so loaded items reach them; a missing or
			// empty string means nothing is stored.
			if (favoriteJson != null && !favoriteJson.Equals(""))
			{
				var faves = JsonConvert.DeserializeObject<List<TreeProfile>>(favoriteJson);

				foreach (TreeProfile f in faves)
				{
					favorites.Add(f);
				}
			}
		}
    }
}
