/*
 * Lets a list ask which rows may be dismissed, then report them.
 */
using Android.Util;
using Android.Views;
using Android.Widget;

namespace MobileID
{
    public interface IDismissCallbacks
    {
        bool canDismiss(int position);
        void onDismiss(ListView listView, int[] reverseSortedPositions);
    }

}
