/*
 * Lists the caller's liked profiles by name, description and picture, and removes an entry when
 * its Delete context action fires.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Dating
{
    public partial class Liked : ContentPage
    {

        private ObservableCollection<TreeProfile> favorites = null;
        public Liked(ObservableCollection<TreeProfile> faves, bool women = true)
        {
             InitializeComponent();

            this.Title = "Liked";

            // The caller's collection is shared by reference, so removals here also show in it.
            favorites = faves;
                

            FavList.ItemsSource = favorites;

            // A pink background is used for women (the default), and blue otherwise.
            if(women)
                this.BackgroundImageSource = "back_pink.jpg";
            else 
                this.BackgroundImageSource = "back_blue.jpg";
               
        }

        void OnDelete(object sender, EventArgs e)
        {
            var menuItem = (MenuItem)sender;
            // CommandParameter is bound to the row's own profile.
            favorites.Remove((TreeProfile)menuItem.CommandParameter);
        }

        void OnMore(object sender, EventArgs e)
        {
            var menuItem = (MenuItem)sender;
            favorites.Remove((TreeProfile)menuItem.CommandParameter);
        }

    }
}
