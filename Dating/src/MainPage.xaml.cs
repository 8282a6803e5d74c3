/*
 * Start page with Men and Women buttons; each pushes a MatchView, passing true for women and false
 * for men.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Net.Http;
using SwipeCards.Controls;

namespace Dating
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();

            this.Title = "Dating";

        }

        void Handle_Men(object sender, System.EventArgs e) {
            // PushAsync needs this page to sit inside a NavigationPage, as App sets up.
            Navigation.PushAsync(new MatchView(false));
        }
        
        void Handle_Women(object sender, System.EventArgs e) {
            Navigation.PushAsync(new MatchView(true));
        }

    }
}
