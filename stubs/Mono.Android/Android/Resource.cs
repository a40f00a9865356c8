// Stands in for Android's framework resource ids (android.R) that the app names.
namespace Android
{
    public sealed partial class Resource
    {
        public sealed partial class Id { public const int Home = 16908332; public const int List = 16908298; }
        public sealed partial class Layout { public const int SimpleSpinnerItem = 17367048; public const int SimpleSpinnerDropDownItem = 17367049; }
        public sealed partial class Integer { public const int ConfigShortAnimTime = 17694720; }
    }
}

namespace Android.Runtime
{
    // Calls the app's Resource.UpdateIdValues once, as Xamarin does for library resource ids.
    public static partial class ResourceIdManager
    {
        static bool s_bDone;

        public static void UpdateIdValues()
        {
            System.Type t = Android.Host.HostResources.AppResourceType;
            if (s_bDone || t == null) return;
            s_bDone = true;
            System.Reflection.MethodInfo m = t.GetMethod("UpdateIdValues", System.Type.EmptyTypes);
            if (m != null) m.Invoke(null, null);
        }
    }
}
