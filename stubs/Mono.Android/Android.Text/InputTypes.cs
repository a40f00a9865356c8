// Stands in for Android's android.text.InputType constants, as Xamarin.Android's InputTypes enum.
namespace Android.Text
{
    [System.Flags]
    public enum InputTypes { ClassText = 1, TextVariationPassword = 128, TextVariationVisiblePassword = 144 }
}
