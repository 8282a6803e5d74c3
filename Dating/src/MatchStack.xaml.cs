/*
 * Builds the Browse page from bundled sample pictures for the chosen gender, with random ages, and
 * shows them as a CardStackView deck. Each card's template binds the picture, name, description,
 * age and the Status flag. While a card is dragged its Status is set, which shows the like and
 * nope overlays. A right swipe adds the profile to the shared favourites collection and appends it
 * to the JSON list stored under the "favorites" preference. When the card with the last Id is
 * swiped, the stack's Setup is called. ParseFeed reads RSS items and pulls fields out of each
 * item's description with regular expressions, and IntToString turns the bound age into label
 * text.
 */
using System;
using System.Collections.Generic; 
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml;

using Microsoft.Azure.Documents;
using Microsoft.Azure.Documents.Client;
using Microsoft.Azure.Documents.Linq;
using Xamarin.Essentials;
using Newtonsoft.Json;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SwipeCards.Controls;
using SwipeCards.Controls.Arguments;


using System.Net.Http;


namespace Dating
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MatchStack : ContentPage
	{
        /// <summary>
        /// The collection the constructor receives from its caller; profiles added on a right swipe
        /// show up for every holder of the same instance.
        /// </summary>
        private ObservableCollection<TreeProfile> favorites;	
		private List<TreeProfile> trees;
		private CardStackView stack;
		/// <summary>
		/// Size of the current deck, set by getPhotos; processSwipe treats the card whose Id is
		/// cardCount - 1 as the last one.
		/// </summary>
		private int cardCount;



		/// <summary>
		/// Runs on a worker task and yields one TreeProfile per "item" element. A field stays unset
		/// when its pattern does not match. An exception while reading an item still adds the
		/// partly filled profile. Age keeps at most the first three characters of its capture, so
		/// both "25" and "25 years" give 25.
		/// </summary>
		private async Task<List<TreeProfile>> ParseFeed(string url)
		{

			return await Task.Run(() =>
			{
			XmlReader.Create(url).Dispose();
			XDocument doc = XDocument.Load(url);

			string desc, temp;
			Regex rgx;


			List<TreeProfile> list = new List<TreeProfile>();
			TreeProfile tree;
			foreach (var node in doc.Descendants("item"))
			{
					tree = new TreeProfile();

					try
					{
						desc = node.Element("description").Value;

						// The greedy .* and .+ make each capture reach the last occurrence of its
						// closing text in the description.
						rgx = new Regex(".*src=\"(.+)\" border");
						if (rgx.IsMatch(desc))
						{
							tree.ProfilePic = rgx.Match(desc).Groups[1].Value;
						}

						rgx = new Regex(".*alt=\"(.+)\"><");
						if (rgx.IsMatch(desc))
						{
							tree.Name = rgx.Match(desc).Groups[1].Value;
						}

						rgx = new Regex(".*Description:(.+)<br");
						if (rgx.IsMatch(desc))
						{
							tree.Description = rgx.Match(desc).Groups[1].Value;
						}

						rgx = new Regex(".*Age: (.+) <br.+");
						if (rgx.IsMatch(desc))
						{
							temp = rgx.Match(desc).Groups[1].Value;
							tree.Age = int.Parse(temp.Substring(0, Math.Min(3, temp.Length)));
						}

						list.Add(tree);
					}
					catch (Exception e)
					{
						list.Add(tree);
					}
				}


				return list;
			});
		}


        /// <summary>
        /// Chooses the picture set in getPhotos; the constructor overwrites the default.
        /// </summary>
        private bool woman = true;

        /// <summary>
        /// women selects the background and the feed URL. woman must be assigned before
        /// populateFeed runs, because getPhotos reads it.
        /// </summary>
        public MatchStack(ObservableCollection<TreeProfile> faves, bool women)
		{
			InitializeComponent();
			Title = "Browse";
			if (women)
			{
				BackgroundImageSource = "back_pink.jpg";
			}
			else
			{
				BackgroundImageSource = "back_blue.jpg";
			}

            favorites = faves;

            woman = women;

            string url = "http://www.rankmyphotos.com/rss/rss4_women.xml";
            if (!women)
            {
                url = "http://www.rankmyphotos.com/rss/rss4_men.xml";
            }
            populateFeed(url);
		}



        /// <summary>
        /// Makes one profile per picture, with Id equal to its index. Age is 18 + Next(0, 12), so
        /// it lies between 18 and 29. The name at the same index comes from womenNames (14 entries)
        /// for the 12 women pictures, or from menNames (15 entries) for the 10 men pictures. For
        /// women this gives Ids 0 to 11 and a cardCount of 12.
        /// </summary>
        private List<TreeProfile> getPhotos()
        {
			Random rand = new Random();
			List<TreeProfile> list = new List<TreeProfile>();


            string[] menPics = { "b1.jpg", "b2.jpg", "b3.jpeg", "b4.jpg", "b5.jpg",
                "b6.jpg", "b8.jpg", "b9.jpg", "b10.jpg", "b11.jpg" };
            string[] womenPics = { "g1.jpg", "g2.jpeg", "g3.png", "g3.jpg", "g4.png",
                "g5.jpeg", "g6.jpg", "g7.jpg", "g8.jpg", "g9.jpg", "g10.jpg", "g11.jpg" };
			string[] womenNames = { "Emmy", "Hannah", "Jess", "Meg", "Lucy", "Chloe", "Saffi", "Charlotte",
			"Lauren", "Becca", "Kaysa", "Amy", "Ann", "Sasha"};
			string[] menNames = { "Chace", "Drake", "Matthias", "Reid", "Aarav", "Donte", "Kenneth", "Joel",
			"Colton", "Karter", "Rogelio", "Darwin", "Paul", "Charlie", "Jose"};


            if (woman)
            {
				// Matching the array length makes the last Id equal to cardCount - 1.
				cardCount = womenPics.Length;
                for (int i = 0; i < womenPics.Length; i++)
                {
                    TreeProfile p = new TreeProfile();
                    p.Id = i;
					p.Age = 18 + rand.Next(0, 12);
					p.Name = womenNames[i];
                    p.ProfilePic = womenPics[i];
					list.Add(p);
                }
            }
            else
            {
				cardCount = menPics.Length;
                for (int i = 0; i < menPics.Length; i++)
                {
                    TreeProfile p = new TreeProfile();
                    p.Id = i;
					p.Age = 18 + rand.Next(0, 12);
					p.Name = menNames[i];
                    p.ProfilePic = menPics[i];
					list.Add(p);
                }
            }

			return list;
        }



        private void populateFeed(string url)
        {
			trees = getPhotos();

			// With no cards the page keeps the activity indicator from its XAML.
			if (trees.Count == 0)
			{
				return;
			}

			stack = new CardStackView();
			stack.VerticalOptions = LayoutOptions.FillAndExpand;




			// The template is run for each card, and the bindings read that card's TreeProfile.
			stack.ItemTemplate = new DataTemplate(() =>
			{
				var card = new Frame
				{
					Content = new RelativeLayout()
				};
				card.CornerRadius = 15;
				card.Padding = 0;
                
				var image = new FileImageSource();

				 // ProfilePic holds a bundled file name, which is bound into a FileImageSource.
				 image.SetBinding(FileImageSource.FileProperty, "ProfilePic");
				var name = new Label { FontAttributes = FontAttributes.Bold, FontSize = 24, TextColor = Color.White };
				name.SetBinding(Label.TextProperty, "Name");
				var description = new Label { FontSize = 18, TextColor = Color.GhostWhite };
				description.SetBinding(Label.TextProperty, "Description");
				var age = new Label { FontSize = 24, TextColor = Color.White };
				age.SetBinding(Label.TextProperty, "Age", converter: new IntToString());

                var pic = new Image{ Aspect = Aspect.AspectFill };
				pic.Source = image;
				var likeImg = new Image { Aspect = Aspect.AspectFit };
				likeImg.Source = ImageSource.FromResource("Dating.like.png");
                // Both overlays bind to the same Status, so they appear and hide together. The
                // like overlay sits at 10% of the width and the nope overlay at 60%.
                likeImg.SetBinding(VisualElement.IsVisibleProperty, "Status");
				var nopeImg = new Image { Aspect = Aspect.AspectFit };
				nopeImg.Source = ImageSource.FromResource("Dating.nope.png");
				nopeImg.SetBinding(VisualElement.IsVisibleProperty, "Status");



				var layout = (RelativeLayout)card.Content;



				layout.Children.Add
					(
						pic, 
						Constraint.Constant(0), 
						Constraint.Constant(0), 
						Constraint.RelativeToParent ((parent) => {return parent.Width; }),
						Constraint.RelativeToParent ((parent) => { return parent.Height; })
					);
				// The description sits 15% of the card height above the bottom edge. The name is
				// placed 5 units above it, and the age 10 units to the right of the name, so both
				// follow the description's measured size.
				layout.Children.Add
					(
						description, 
						Constraint.RelativeToParent ((parent) => { return parent.X + 10; }),
						Constraint.RelativeToParent ((parent) => { return parent.Y + parent.Height - parent.Height * .15; })
					);


				layout.Children.Add
					(
						name, 
						Constraint.RelativeToView (description, (parent, sibling) => { return sibling.X; }),
						Constraint.RelativeToView (description, (parent, sibling) => { return sibling.Y - sibling.Height - 5; }) 
					);
				layout.Children.Add
				(
					age, 
					Constraint.RelativeToView (name, (parent, sibling) => { return sibling.X + sibling.Width + 10; }),
					Constraint.RelativeToView (name, (parent, sibling) => { return sibling.Y; })
				); 

				layout.Children.Add
					(
						nopeImg, 
						Constraint.RelativeToParent ((parent) => { return parent.Width * .6; }),
						Constraint.RelativeToParent ((parent) => { return parent.Height * .1;}),
						Constraint.RelativeToParent ((parent) => { return parent.Width * .4; }),
						Constraint.RelativeToParent ((parent) => { return parent.Height * .5; })

					);


				layout.Children.Add
					(
						likeImg, 
						Constraint.RelativeToParent ((parent) => { return parent.Width * .1; }),
						Constraint.RelativeToParent ((parent) => { return parent.Height * .1;}),
						Constraint.RelativeToParent ((parent) => { return parent.Width * .4; }),
						Constraint.RelativeToParent ((parent) => { return parent.Height * .5; })

					);

				return card;
			});

			stack.ItemsSource = trees;
			stack.Swiped += processSwipe;
			stack.StartedDragging += processDragStart;
			stack.FinishedDragging += processDragEnd;

			// The page content is replaced on the main thread.
			Device.BeginInvokeOnMainThread(() =>
			{
				Content = stack;


			});
		}
        

       
		/// <summary>
		/// Deck items come from trees, so the cast yields a TreeProfile; Status turns on here and
		/// off in processDragEnd.
		/// </summary>
		void processDragStart(object sender, DraggingEventArgs args)
		{
			var tree = args.Item as TreeProfile;
			tree.Status = true;
		}
		void processDragEnd(object sender, DraggingEventArgs args)
		{
			var tree = args.Item as TreeProfile;
			tree.Status = false;
		}

		/// <summary>
		/// Held while a right swipe reads, extends and writes the stored list, so that two quick
		/// likes both stay in it.
		/// </summary>
		private static readonly object favoritesLock = new object();

		/// <summary>
		/// The in-memory collection is updated first. The stored list is then read, extended and
		/// written back on a worker task, and a missing or empty preference starts a new list.
		/// Repeated likes of the same profile are appended again.
		/// </summary>
		async void processSwipe(object sender, SwipeCards.Controls.Arguments.SwipedEventArgs e)
		{
			var tree = e.Item as TreeProfile;
            if (e.Direction == SwipeCards.Controls.Arguments.SwipeDirection.Right)
            {
                // LIKE
                favorites.Add(tree);

				var assembly = typeof(App).GetTypeInfo().Assembly;
				Stream audioStream = assembly.GetManifestResourceStream("Dating.twig.wav");

				await Task.Run(() =>
				{
					lock (favoritesLock)
					{
						var favoriteJson = Preferences.Get("favorites", null);

						List<TreeProfile> listFave;
						if (favoriteJson == null || favoriteJson.Equals(""))
						{
							listFave = new List<TreeProfile>();
						}
						else
						{
							listFave = JsonConvert.DeserializeObject<List<TreeProfile>>(favoriteJson);
						}

						listFave.Add(tree);
						favoriteJson = JsonConvert.SerializeObject(listFave);
						Preferences.Set("favorites", favoriteJson);
					}
				});

            }
			else
			{
				var assembly = typeof(App).GetTypeInfo().Assembly;
				Stream audioStream = assembly.GetManifestResourceStream("Dating.gasp.wav");
			}
			 
			// Ids run from 0 to cardCount - 1 in deck order; with 12 cards, swiping the card with
			// Id 11 triggers Setup.
			if (tree.Id == cardCount - 1)
			{
				stack.Setup();
			}
		}

    }





	class IntToString : IValueConverter
	{
		/// <summary>
		/// Any value that is not an int becomes an empty string; 27 becomes "27".
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			int? val = value as int?;
			var result = string.Empty;
			if (val.HasValue)
			{
				result = val.Value.ToString();
			}
			return result;
		}

		/// <summary>
		/// "27" gives 27; unparseable or null text gives null.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string val = value as string;
			int number;
			int? result = null;
			if (int.TryParse(val, out number))
			{
				result = number;
			}
			return result;
		}
	}


}
