/*
 * Declares an empty Events class with only a parameterless constructor.
 */
using SwipeCards.Controls;

namespace Dating
{
    class Events
    {
        public Events()
        {

        }


    }
}
