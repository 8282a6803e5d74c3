/*
 * Drives the interest-choice screens in process after each constructor has launched MainActivity
 * with no extras, which leaves the navigation page on MainPage. The helpers reach controls by
 * their position in the page tree, so reordering children of MatchView, MatchStack or the card
 * layout breaks them. Clicks and drags are replayed through the controller interfaces of Button
 * and PanGestureRecognizer. Saved likes are read back as the JSON list under the "favorites"
 * preference, polled with WaitFor instead of being read at once.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SwipeCards.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Dating.Tests
{
    public class ScreenTests : PhoneTest
    {
        public ScreenTests()
        {
            Launch();
        }

        static NavigationPage Navigation => (NavigationPage)Application.Current.MainPage;

        static MatchView Choose(string interest)
        {
            // Single throws unless exactly one button carries the interest's text. The cast after
            // the click expects the pushed MatchView to be the current page as soon as SendClicked
            // returns.
            var buttons = ((StackLayout)((MainPage)Navigation.CurrentPage).Content).Children.OfType<Button>();
            ((IButtonController)buttons.Single(button => button.Text == interest)).SendClicked();
            return (MatchView)Navigation.CurrentPage;
        }

        static CardStackView Deck(MatchView view) => (CardStackView)((MatchStack)view.Children[0]).Content;

        static ListView LikedList(MatchView view) => (ListView)((Liked)view.Children[1]).Content;

        /// <summary>
        /// Once the deck has no card left its Content is null, and this throws.
        /// </summary>
        static TreeProfile Top(CardStackView deck) => (TreeProfile)deck.Content.BindingContext;

        static IPanGestureController Pan(View card) => (IPanGestureController)card.GestureRecognizers.Single();

        static void Swipe(CardStackView deck, double x)
        {
            var card = deck.Content;
            Pan(card).SendPanStarted(card, 1);
            Pan(card).SendPan(card, x, 0, 1);
            Pan(card).SendPanCompleted(card, 1);
        }

        /// <summary>Swipes left until the deck starts again, and returns the cards it showed.</summary>
        static List<TreeProfile> SwipeThrough(CardStackView deck)
        {
            var cards = new List<TreeProfile>();
            // The do-while always records the first card, even one with Id 0, and stops only when
            // Id 0 is on top again. A deck that never shows Id 0 again makes this loop until Top
            // throws.
            do
            {
                cards.Add(Top(deck));
                Swipe(deck, -150);
            } while (Top(deck).Id != 0);
            return cards;
        }

        [Fact]
        public void InterestButtonsOpenTheirDeck()
        {
            var women = Choose("Women");

            Assert.Equal(new[] { "Browse", "Liked" }, women.Children.Select(page => page.Title));
            Assert.False(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage.GetIsSwipePagingEnabled(women));
            Assert.Equal("Emmy", Top(Deck(women)).Name);
            // The pop is not awaited, so the next Choose relies on MainPage being current again as
            // soon as PopAsync returns.
            Navigation.PopAsync();
            var men = SwipeThrough(Deck(Choose("Men")));
            // The Men deck is Ids 0 through 9, ten cards, with Chace first.
            Assert.Equal(Enumerable.Range(0, 10), men.Select(card => card.Id));
            Assert.Equal("Chace", men[0].Name);
        }

        [Fact]
        public void DeckDragsLikesAndStartsAgain()
        {
            var view = Choose("Women");
            var deck = Deck(view);
            var card = deck.Content;
            var emmy = Top(deck);
            var layout = (RelativeLayout)((Frame)card).Content;
            Assert.Equal(emmy.ProfilePic, ((FileImageSource)((Image)layout.Children[0]).Source).File);
            Assert.Equal(new[] { emmy.Description, emmy.Name, emmy.Age.ToString() }, layout.Children.OfType<Label>().Select(label => label.Text));

            Pan(card).SendPanStarted(card, 1);
            Assert.True(emmy.Status);
            Assert.All(layout.Children.OfType<Image>().Skip(1), overlay => Assert.True(overlay.IsVisible));
            Pan(card).SendPanCompleted(card, 1);
            Assert.False(emmy.Status);

            // The right swipe likes Emmy and the left one passes on the next card, so Emmy alone
            // ends up in the Liked tab.
            Swipe(deck, 150);
            Swipe(deck, -150);
            Assert.Equal(new[] { emmy }, LikedList(view).ItemsSource.Cast<TreeProfile>());
            WaitFor(() => Preferences.Get("favorites", "") != "");
            Assert.Equal("Emmy", Assert.Single(JsonConvert.DeserializeObject<List<TreeProfile>>(Preferences.Get("favorites", ""))).Name);

            var cards = SwipeThrough(deck);
            // Ids 0 and 1 were already swiped away, so Range(2, 10) expects Ids 2 through 11
            // before Id 0 returns.
            Assert.Equal(Enumerable.Range(2, 10), cards.Select(profile => profile.Id));
            Assert.All(cards, profile => Assert.InRange(profile.Age, 18, 29));
        }

        [Fact]
        public void LikedListDeletesItsOwnRow()
        {
            var view = Choose("Women");
            Swipe(Deck(view), 150);
            Swipe(Deck(view), 150);
            WaitFor(() => Preferences.Get("favorites", "").Contains("Hannah"));
            var list = LikedList(view);

            // Row 1 is Hannah, liked second after Emmy. Activating its only context action must
            // remove that row and leave Emmy.
            var row = (ImageCell)list.TemplatedItems[1];
            Assert.Equal("Hannah", row.Text);
            ((IMenuItemController)row.ContextActions.Single()).Activate();

            Assert.Equal(new[] { "Emmy" }, list.ItemsSource.Cast<TreeProfile>().Select(profile => profile.Name));
        }

        [Fact]
        public void StoredFavouritesFillBothTabs()
        {
            // A missing preference and an empty string both give an empty favourites list. The Meg
            // entry stored next must appear in the Men view and precede the card liked there.
            Assert.Empty(Choose("Women").favorites);
            Navigation.PopAsync();
            Preferences.Set("favorites", "");
            Assert.Empty(Choose("Women").favorites);
            Navigation.PopAsync();
            Preferences.Set("favorites", JsonConvert.SerializeObject(new[] { new TreeProfile { Id = 3, Name = "Meg" } }));

            var view = Choose("Men");

            Assert.Equal("Meg", Assert.Single(LikedList(view).ItemsSource.Cast<TreeProfile>()).Name);
            Swipe(Deck(view), 150);
            Assert.Equal(new[] { "Meg", "Chace" }, view.favorites.Select(profile => profile.Name));
            WaitFor(() => Preferences.Get("favorites", "").Contains("Chace"));
        }

        [Fact]
        public void AgeLabelConvertsBothWays()
        {
            var converter = new IntToString();

            // A non-int value converts to "", and text that is not a number, or null, converts
            // back to null.
            Assert.Equal(new object[] { "27", "" }, new[] { converter.Convert(27, null, null, null), converter.Convert("27", null, null, null) });
            Assert.Equal(new object[] { 27, null, null }, new[] { "27", "x", null }.Select(text => converter.ConvertBack(text, null, null, null)));
        }
    }
}
