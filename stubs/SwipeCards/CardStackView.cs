// Stand-in for the SwipeCards deck control: it shows the top item's card, which the finger drags
// and, past a fixed distance, swipes away to the left or right.
using System;
using System.Collections;
using Xamarin.Forms;
using SwipeCards.Controls.Arguments;

namespace SwipeCards.Controls.Arguments
{
    public enum SwipeDirection { Left, Right }

    public class SwipedEventArgs : EventArgs
    {
        public SwipedEventArgs(object item, SwipeDirection direction)
        {
            Item = item;
            Direction = direction;
        }

        public object Item { get; }
        public SwipeDirection Direction { get; }
    }

    public class DraggingEventArgs : EventArgs
    {
        public DraggingEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }
}

namespace SwipeCards.Controls
{
    public class CardStackView : ContentView
    {
        const double SwipeDistance = 100;
        IList itemsSource;
        int index;

        public event EventHandler<Arguments.SwipedEventArgs> Swiped;
        public event EventHandler<DraggingEventArgs> StartedDragging;
        public event EventHandler<DraggingEventArgs> FinishedDragging;

        public DataTemplate ItemTemplate { get; set; }

        public IList ItemsSource
        {
            get { return itemsSource; }
            set
            {
                itemsSource = value;
                Setup();
            }
        }

        public void Setup()
        {
            index = 0;
            ShowCard();
        }

        void ShowCard()
        {
            if (itemsSource == null || index >= itemsSource.Count)
            {
                Content = null;
                return;
            }
            var item = itemsSource[index];
            var card = (View)ItemTemplate.CreateContent();
            card.BindingContext = item;
            var pan = new PanGestureRecognizer();
            pan.PanUpdated += (sender, e) => OnPan(card, item, e);
            card.GestureRecognizers.Add(pan);
            Content = card;
        }

        void OnPan(View card, object item, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    StartedDragging?.Invoke(this, new DraggingEventArgs(item));
                    break;
                case GestureStatus.Running:
                    card.TranslationX = e.TotalX;
                    card.TranslationY = e.TotalY;
                    break;
                case GestureStatus.Completed:
                    FinishedDragging?.Invoke(this, new DraggingEventArgs(item));
                    if (Math.Abs(card.TranslationX) < SwipeDistance)
                    {
                        card.TranslationX = card.TranslationY = 0;
                        break;
                    }
                    var direction = card.TranslationX > 0 ? Arguments.SwipeDirection.Right : Arguments.SwipeDirection.Left;
                    index++;
                    ShowCard();
                    Swiped?.Invoke(this, new Arguments.SwipedEventArgs(item, direction));
                    break;
            }
        }
    }
}
