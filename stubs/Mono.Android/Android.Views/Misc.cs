// Stands in for Android's android.view touch events, ViewPropertyAnimator, LayoutInflater and the IME action codes.
using System;
using Android.Animation;
using Android.Content;
using Android.Host;

namespace Android.Views
{
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    public partial class MotionEvent : Java.Lang.Object
    {
        readonly float m_fX, m_fY;

        internal MotionEvent(MotionEventActions action, float x, float y) { Action = action; m_fX = x; m_fY = y; }

        public MotionEventActions Action { get; }
        public float GetX() { return m_fX; }
        public float GetY() { return m_fY; }
    }

    // Animations end at once: the values are applied and the listener told on the UI thread.
    public partial class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View m_oView;
        Animator.IAnimatorListener m_oListener;
        float? m_fAlpha;

        internal ViewPropertyAnimator(View view)
        {
            m_oView = view;
            AndroidHost.Post(Start);
        }

        public ViewPropertyAnimator SetDuration(long duration) { return this; }
        public ViewPropertyAnimator Alpha(float value) { m_fAlpha = value; return this; }
        public ViewPropertyAnimator SetListener(Animator.IAnimatorListener listener) { m_oListener = listener; return this; }

        void Start()
        {
            Animator oAnim = new Animator();
            if (m_oListener != null) m_oListener.OnAnimationStart(oAnim);
            if (m_fAlpha.HasValue) m_oView.Alpha = m_fAlpha.Value;
            if (m_oListener != null) m_oListener.OnAnimationEnd(oAnim);
        }
    }

    public partial class LayoutInflater : Java.Lang.Object
    {
        readonly Context m_oContext;
        internal LayoutInflater(Context context) { m_oContext = context; }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View v = HostResources.InflateLayout(m_oContext, resource);
            // When attachToRoot is false the root is ignored here, while Android uses it to give
            // the view layout parameters.
            if (root != null && attachToRoot) { root.AddView(v); return root; }
            return v;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7 }
}
