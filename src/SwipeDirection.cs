// The game's swipe directions, as the card views read a drag between two touch points.
public enum SwipeDirection
{
    SWIPE_INVALID,
    SWIPE_LEFT,
    SWIPE_RIGHT,
    SWIPE_TOP,
    SWIPE_BOTTOM,
    SWIPE_LEFT_TOP,
    SWIPE_RIGHT_TOP,
    SWIPE_LEFT_BOTTOM,
    SWIPE_RIGHT_BOTTOM
}
