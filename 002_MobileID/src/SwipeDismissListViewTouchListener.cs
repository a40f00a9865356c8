/*
 * Watches touch events on a list and decides at the Up whether the finger travelled far enough
 * from where it came down to swipe the row away. A Down stores its coordinates and the row under
 * them in fields. The matching Up reads those fields and measures the distance. Up and Cancel
 * clear the stored row, so each gesture starts fresh. Only an Up that leads to a dismissal returns
 * true; every other event, Move included, returns false and stays with the list.
 */
using System;

using Android.Views;
using Android.Widget;

namespace MobileID
{
    //============================================================================================================================
    /// <summary>
    /// Turns a horizontal swipe over a list row into canDismiss(position), then
    /// onDismiss(listView, { position }). The swipe must cover more than a third of the list's
    /// width and be more horizontal than vertical; anything else is left to the list (tap, long
    /// press, scroll).
    /// </summary>
    public class SwipeDismissListViewTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        private ListView m_oListView;
        private IDismissCallbacks m_oCallbacks;
        private float m_fDownX;
        private float m_fDownY;
        /// <summary>
        /// Row under the last Down, or InvalidPosition when no gesture is under way or the Down
        /// landed on no row.
        /// </summary>
        private int m_iDownPosition = AdapterView.InvalidPosition;

        //============================================================================================================================
        public SwipeDismissListViewTouchListener(ListView oListView, IDismissCallbacks oCallbacks)
        {
            m_oListView = oListView;
            m_oCallbacks = oCallbacks;
        }

        //============================================================================================================================
        public bool OnTouch(View v, MotionEvent e)
        {
            float fDeltaX;
            float fDeltaY;
            int iPosition;

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    m_fDownX = e.GetX();
                    m_fDownY = e.GetY();
                    m_iDownPosition = m_oListView.PointToPosition((int)m_fDownX, (int)m_fDownY);
                    return false;

                case MotionEventActions.Up:
                    iPosition = m_iDownPosition;
                    // Cleared before the checks, so a later Up can never reuse this gesture's row.
                    m_iDownPosition = AdapterView.InvalidPosition;
                    if (iPosition == AdapterView.InvalidPosition)
                        return false;

                    fDeltaX = e.GetX() - m_fDownX;
                    fDeltaY = e.GetY() - m_fDownY;
                    // Width / 3 is integer division: on a 1000 px list the limit is 333, so a
                    // swipe needs at least 334 px and less vertical drift than that. canDismiss is
                    // asked last, only once the gesture's shape has passed.
                    if (Math.Abs(fDeltaX) > m_oListView.Width / 3 && Math.Abs(fDeltaX) > Math.Abs(fDeltaY) && m_oCallbacks.canDismiss(iPosition))
                    {
                        m_oCallbacks.onDismiss(m_oListView, new int[] { iPosition });
                        // Returning true ends the list's own handling of this Up.
                        return true;
                    }
                    return false;

                case MotionEventActions.Cancel:
                    m_iDownPosition = AdapterView.InvalidPosition;
                    return false;
            }
            return false;
        }

    }//SwipeDismissListViewTouchListener
}//Namespace
