// Stands in for Android's android.animation Animator and its listener (animations end at once here).
namespace Android.Animation
{
    public partial class Animator : Java.Lang.Object
    {
        public partial interface IAnimatorListener : Android.Runtime.IJavaObject
        {
            void OnAnimationStart(Animator animation);
            void OnAnimationEnd(Animator animation);
            void OnAnimationCancel(Animator animation);
            void OnAnimationRepeat(Animator animation);
        }
    }
}
