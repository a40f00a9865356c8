// Stands in for Android's android.bluetooth.BluetoothAdapter: the adapter's name is the host's machine name.
namespace Android.Bluetooth
{
    public sealed partial class BluetoothAdapter : Java.Lang.Object
    {
        public static BluetoothAdapter DefaultAdapter { get { return new BluetoothAdapter(); } }
        public string Name { get { return Android.Host.AndroidHost.Settings.MachineName; } }
    }
}
