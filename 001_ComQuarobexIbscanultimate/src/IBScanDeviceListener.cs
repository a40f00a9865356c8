/*
 * Binds two Java listener interfaces from the scanner library so that C# classes can implement
 * them and receive its callbacks. Each member's Register attribute holds three strings: the Java
 * method name, its JNI signature, and a connector naming a static handler getter plus the invoker
 * type and the Binding_ibscan assembly. When Java calls a listener method, the runtime finds the
 * handler through the connector, converts the JNI arguments into the C# types shown, and calls the
 * managed implementation. Any change to a C# parameter list therefore needs a matching change to
 * the signature and the handler name in the same attribute.
 */
using System;
using Android.Runtime;

namespace Com.Quarobex.Ibscanultimate
{
	/// <summary>
	/// Binds the Java interface com/quarobex/ibscanultimate/IBScanDeviceListener. The third
	/// Register argument names the invoker type that wraps a Java-side listener, so renaming the
	/// namespace or the invoker breaks the binding at runtime.
	/// </summary>
	[Register("com/quarobex/ibscanultimate/IBScanDeviceListener", "", "Com.Quarobex.Ibscanultimate.IBScanDeviceListenerInvoker")]
	public interface IBScanDeviceListener : IJavaObject, IDisposable
	{
		/// <summary>
		/// The signature takes two objects and returns void (V), and the $ marks ImageType as a
		/// nested class of IBScanDevice. The text after the colon names the invoker type and the
		/// assembly where the handler getter is resolved.
		/// </summary>
		[Register("deviceAcquisitionBegun", "(Lcom/quarobex/ibscanultimate/IBScanDevice;Lcom/quarobex/ibscanultimate/IBScanDevice$ImageType;)V", "GetDeviceAcquisitionBegun_Lcom_quarobex_ibscanultimate_IBScanDevice_Lcom_quarobex_ibscanultimate_IBScanDevice_ImageType_Handler:Com.Quarobex.Ibscanultimate.IBScanDeviceListenerInvoker, Binding_ibscan")]
		void DeviceAcquisitionBegun(IBScanDevice p0, IBScanDevice.ImageType p1);

		/// <summary>
		/// Same argument shape as DeviceAcquisitionBegun. Only the Java method name and the handler
		/// getter differ, so both strings must stay distinct from the begun callback.
		/// </summary>
		[Register("deviceAcquisitionCompleted", "(Lcom/quarobex/ibscanultimate/IBScanDevice;Lcom/quarobex/ibscanultimate/IBScanDevice$ImageType;)V", "GetDeviceAcquisitionCompleted_Lcom_quarobex_ibscanultimate_IBScanDevice_Lcom_quarobex_ibscanultimate_IBScanDevice_ImageType_Handler:Com.Quarobex.Ibscanultimate.IBScanDeviceListenerInvoker, Binding_ibscan")]
		void DeviceAcquisitionCompleted(IBScanDevice p0, IBScanDevice.ImageType p1);

		/// <summary>
		/// The signature has a single device argument. The handler name encodes just that one
		/// class, with no nested type suffix.
		/// </summary>
		[Register("deviceCommunicationBroken", "(Lcom/quarobex/ibscanultimate/IBScanDevice;)V", "GetDeviceCommunicationBroken_Lcom_quarobex_ibscanultimate_IBScanDevice_Handler:Com.Quarobex.Ibscanultimate.IBScanDeviceListenerInvoker, Binding_ibscan")]
		void DeviceCommunicationBroken(IBScanDevice p0);

		/// <summary>
		/// The second argument is the nested FingerCountState class. The handler name spells the
		/// nested class with an underscore where the signature uses $.
		/// </summary>
		[Register("deviceFingerCountChanged", "(Lcom/quarobex/ibscanultimate/IBScanDevice;Lcom/quarobex/ibscanultimate/IBScanDevice$FingerCountState;)V", "GetDeviceFingerCountChanged_Lcom_quarobex_ibscanultimate_IBScanDevice_Lcom_quarobex_ibscanultimate_IBScanDevice_FingerCountState_Handler:Com.Quarobex.Ibscanultimate.IBScanDeviceListenerInvoker, Binding_ibscan")]
		void DeviceFingerCountChanged(IBScanDevice p0, IBScanDevice.FingerCountState p1);

		/// <summary>
		/// The leading [ before the second type marks a Java array, and the handler name writes it
		/// as "array". The C# parameter must stay an array of FingerQualityState for the types to
		/// line up.
		/// </summary>
		[Register("deviceFingerQualityChanged", "(Lcom/quarobex/ibscanultimate/IBScanDevice;[Lcom/quarobex/ibscanultimate/IBScanDevice$FingerQualityState;)V", "GetDeviceFingerQualityChanged_Lcom_quarobex_ibscanultimate_IBScanDevice_arrayLcom_quarobex_ibscanultimate_IBScanDevice_FingerQualityState_Handler:Com.Quarobex.Ibscanultimate.IBScanDeviceListenerInvoker, Binding_ibscan")]
		void DeviceFingerQualityChanged(IBScanDevice p0, IBScanDevice.FingerQualityState[] p1);

		/// <summary>
		/// Takes the device and one nested ImageData object, with no array, unlike the result
		/// callbacks below.
		/// </summary>
		[Register("deviceImagePreviewAvailable", "(Lcom/quarobex/ibscanultimate/IBScanDevice;Lcom/quarobex/ibscanultimate/IBScanDevice$ImageData;)V", "GetDeviceImagePreviewAvailable_Lcom_quarobex_ibscanultimate_IBScanDevice_Lcom_quarobex_ibscanultimate_IBScanDevice_ImageData_Handler:Com.Quarobex.Ibscanultimate.IBScanDeviceListenerInvoker, Binding_ibscan")]
		void DeviceImagePreviewAvailable(IBScanDevice p0, IBScanDevice.ImageData p1);

		/// <summary>
		/// Four arguments, with the last one an array of ImageData marked by [ in the signature.
		/// The C# parameter order must follow the signature order exactly.
		/// </summary>
		[Register("deviceImageResultAvailable", "(Lcom/quarobex/ibscanultimate/IBScanDevice;Lcom/quarobex/ibscanultimate/IBScanDevice$ImageData;Lcom/quarobex/ibscanultimate/IBScanDevice$ImageType;[Lcom/quarobex/ibscanultimate/IBScanDevice$ImageData;)V", "GetDeviceImageResultAvailable_Lcom_quarobex_ibscanultimate_IBScanDevice_Lcom_quarobex_ibscanultimate_IBScanDevice_ImageData_Lcom_quarobex_ibscanultimate_IBScanDevice_ImageType_arrayLcom_quarobex_ibscanultimate_IBScanDevice_ImageData_Handler:Com.Quarobex.Ibscanultimate.IBScanDeviceListenerInvoker, Binding_ibscan")]
		void DeviceImageResultAvailable(IBScanDevice p0, IBScanDevice.ImageData p1, IBScanDevice.ImageType p2, IBScanDevice.ImageData[] p3);

		[Register("deviceImageResultExtendedAvailable", "(Lcom/quarobex/ibscanultimate/IBScanDevice;Lcom/quarobex/ibscanultimate/IBScanException;Lcom/quarobex/ibscanultimate/IBScanDevice$ImageData;Lcom/quarobex/ibscanultimate/IBScanDevice$ImageType;I[Lcom/quarobex/ibscanultimate/IBScanDevice$ImageData;[Lcom/quarobex/ibscanultimate/IBScanDevice$SegmentPosition;)V", "GetDeviceImageResultExtendedAvailable_Lcom_quarobex_ibscanultimate_IBScanDevice_Lcom_quarobex_ibscanultimate_IBScanException_Lcom_quarobex_ibscanultimate_IBScanDevice_ImageData_Lcom_quarobex_ibscanultimate_IBScanDevice_ImageType_IarrayLcom_quarobex_ibscanultimate_IBScanDevice_ImageData_arrayLcom_quarobex_ibscanultimate_IBScanDevice_SegmentPosition_Handler:Com.Quarobex.Ibscanultimate.IBScanDeviceListenerInvoker, Binding_ibscan")]
		void DeviceImageResultExtendedAvailable(IBScanDevice p0, IBScanException p1, IBScanDevice.ImageData p2, IBScanDevice.ImageType p3, int p4, IBScanDevice.ImageData[] p5, IBScanDevice.SegmentPosition[] p6);

		/// <summary>
		/// Second argument is the nested PlatenState class, and the pattern is otherwise the same
		/// as the other two-argument callbacks.
		/// </summary>
		[Register("devicePlatenStateChanged", "(Lcom/quarobex/ibscanultimate/IBScanDevice;Lcom/quarobex/ibscanultimate/IBScanDevice$PlatenState;)V", "GetDevicePlatenStateChanged_Lcom_quarobex_ibscanultimate_IBScanDevice_Lcom_quarobex_ibscanultimate_IBScanDevice_PlatenState_Handler:Com.Quarobex.Ibscanultimate.IBScanDeviceListenerInvoker, Binding_ibscan")]
		void DevicePlatenStateChanged(IBScanDevice p0, IBScanDevice.PlatenState p1);

		[Register("devicePressedKeyButtons", "(Lcom/quarobex/ibscanultimate/IBScanDevice;I)V", "GetDevicePressedKeyButtons_Lcom_quarobex_ibscanultimate_IBScanDevice_IHandler:Com.Quarobex.Ibscanultimate.IBScanDeviceListenerInvoker, Binding_ibscan")]
		void DevicePressedKeyButtons(IBScanDevice p0, int p1);

		/// <summary>
		/// Takes the device and an IBScanException as a plain object argument, not a nested type,
		/// so no $ appears for it.
		/// </summary>
		[Register("deviceWarningReceived", "(Lcom/quarobex/ibscanultimate/IBScanDevice;Lcom/quarobex/ibscanultimate/IBScanException;)V", "GetDeviceWarningReceived_Lcom_quarobex_ibscanultimate_IBScanDevice_Lcom_quarobex_ibscanultimate_IBScanException_Handler:Com.Quarobex.Ibscanultimate.IBScanDeviceListenerInvoker, Binding_ibscan")]
		void DeviceWarningReceived(IBScanDevice p0, IBScanException p1);
	}

	/// <summary>
	/// Binds com/quarobex/ibscanultimate/IBScanListener. Unlike the device listener, its callbacks
	/// take int values in place of a device object, except ScanDeviceOpenComplete.
	/// </summary>
	[Register("com/quarobex/ibscanultimate/IBScanListener", "", "Com.Quarobex.Ibscanultimate.IBScanListenerInvoker")]
	public interface IBScanListener : IJavaObject, IDisposable
	{
		/// <summary>
		/// "(I)V" means one int argument and a void return. No device object crosses the boundary
		/// here.
		/// </summary>
		[Register("scanDeviceAttached", "(I)V", "GetScanDeviceAttached_IHandler:Com.Quarobex.Ibscanultimate.IBScanListenerInvoker, Binding_ibscan")]
		void ScanDeviceAttached(int p0);

		[Register("scanDeviceCountChanged", "(I)V", "GetScanDeviceCountChanged_IHandler:Com.Quarobex.Ibscanultimate.IBScanListenerInvoker, Binding_ibscan")]
		void ScanDeviceCountChanged(int p0);

		[Register("scanDeviceDetached", "(I)V", "GetScanDeviceDetached_IHandler:Com.Quarobex.Ibscanultimate.IBScanListenerInvoker, Binding_ibscan")]
		void ScanDeviceDetached(int p0);

		/// <summary>
		/// "(II)V" carries two ints, and the handler name ends in "_IIHandler" to match.
		/// </summary>
		[Register("scanDeviceInitProgress", "(II)V", "GetScanDeviceInitProgress_IIHandler:Com.Quarobex.Ibscanultimate.IBScanListenerInvoker, Binding_ibscan")]
		void ScanDeviceInitProgress(int p0, int p1);

		/// <summary>
		/// This is the one callback on this listener that passes objects: an int followed by a
		/// device and an exception, in that order.
		/// </summary>
		[Register("scanDeviceOpenComplete", "(ILcom/quarobex/ibscanultimate/IBScanDevice;Lcom/quarobex/ibscanultimate/IBScanException;)V", "GetScanDeviceOpenComplete_ILcom_quarobex_ibscanultimate_IBScanDevice_Lcom_quarobex_ibscanultimate_IBScanException_Handler:Com.Quarobex.Ibscanultimate.IBScanListenerInvoker, Binding_ibscan")]
		void ScanDeviceOpenComplete(int p0, IBScanDevice p1, IBScanException p2);

		/// <summary>
		/// Z is the JNI code for a Java boolean, which maps to bool p1. The handler name ends in
		/// "_IZHandler".
		/// </summary>
		[Register("scanDevicePermissionGranted", "(IZ)V", "GetScanDevicePermissionGranted_IZHandler:Com.Quarobex.Ibscanultimate.IBScanListenerInvoker, Binding_ibscan")]
		void ScanDevicePermissionGranted(int p0, bool p1);
	}
}
