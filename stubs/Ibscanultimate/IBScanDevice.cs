// Stand-in for the fingerprint scanner SDK's IBScanDevice (com.quarobex.ibscanultimate.IBScanDevice), with
// the nested types its listener names. The simulated scanner "captures" the image file(s) that the Android
// host's `finger FILE [FILE]` command puts on the platen (AndroidHost.Platen): one file per finger placed
// left to right, or for a two-finger capture one image cut in two. It then calls the device listener on
// its own thread as a scanner would: platen state, finger count, quality, preview, result with segments.
// The NFIQ-like score (1 best .. 5 worst) is worked out from the grey image's contrast and ridge gradient.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Graphics;
using Android.Host;

namespace Com.Quarobex.Ibscanultimate
{
    public class IBScanDevice : Java.Lang.Object
    {
        public enum ImageType { OneFinger, TwoFingers }
        public enum FingerCountState { FingerCountOk, TooFewFingers, TooManyFingers }
        public enum FingerQualityState { Good, Fair, Poor }
        public enum PlatenState { Clear, HasFingers }

        /// <summary>An 8-bit grey image, row-major, top row first.</summary>
        public class ImageData : Java.Lang.Object
        {
            public ImageData(byte[] buffer, int width, int height) { Buffer = buffer; Width = width; Height = height; }
            public byte[] Buffer { get; }
            public int Width { get; }
            public int Height { get; }
        }

        /// <summary>Where a segment lies in the whole image (inclusive pixel box).</summary>
        public class SegmentPosition : Java.Lang.Object
        {
            public SegmentPosition(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
            public int Left { get; }
            public int Top { get; }
            public int Right { get; }
            public int Bottom { get; }
        }

        readonly object m_oLock = new object();
        IBScanDeviceListener m_oListener;
        ImageType m_eCaptureType;
        bool m_bCapturing;
        bool m_bOpened = true;

        internal IBScanDevice(string serialNumber)
        {
            SerialNumber = serialNumber;
        }

        public string SerialNumber { get; }

        public void SetScanDeviceListener(IBScanDeviceListener listener)
        {
            m_oListener = listener;
        }

        public bool IsCaptureActive
        {
            get { lock (m_oLock) return m_bCapturing; }
        }

        // Waits for a finger: what is on the platen now, or what the host's `finger` command puts there.
        public void BeginCaptureImage(ImageType imageType)
        {
            lock (m_oLock)
            {
                if (!m_bOpened)
                    throw new IBScanException("Device is closed.");
                if (m_bCapturing)
                    throw new IBScanException("Capture already active.");
                m_bCapturing = true;
                m_eCaptureType = imageType;
                AndroidHost.PlatenChanged += OnPlatenChanged;
            }
            IBScanDeviceListener oListener = m_oListener;
            RunOnDeviceThread(() => { if (oListener != null) oListener.DeviceAcquisitionBegun(this, imageType); });
            OnPlatenChanged();
        }

        public void CancelCaptureImage()
        {
            lock (m_oLock)
            {
                m_bCapturing = false;
                AndroidHost.PlatenChanged -= OnPlatenChanged;
            }
        }

        public void Close()
        {
            CancelCaptureImage();
            lock (m_oLock)
                m_bOpened = false;
        }

        public int CalculateNfiqScore(ImageData image)
        {
            double dGrad = 0;
            int w = image.Width, h = image.Height;
            byte[] p = image.Buffer;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    if (x + 1 < w) dGrad += Math.Abs(p[y * w + x + 1] - p[y * w + x]);
                    if (y + 1 < h) dGrad += Math.Abs(p[(y + 1) * w + x] - p[y * w + x]);
                }
            // Contrast and ridge sharpness both count; the weaker of the two decides.
            double dClarity = Math.Min(Deviation(image) / 60.0, dGrad / Math.Max(1, w * h) / 30.0);
            if (dClarity >= 1.0) return 1;
            if (dClarity >= 0.75) return 2;
            if (dClarity >= 0.5) return 3;
            if (dClarity >= 0.25) return 4;
            return 5;
        }

        internal static void RunOnDeviceThread(Action action)
        {
            AndroidHost.BeginWork();
            Thread oThread = new Thread(() =>
            {
                try { action(); }
                finally { AndroidHost.EndWork(); }
            });
            oThread.IsBackground = true;
            oThread.Start();
        }

        void OnPlatenChanged()
        {
            string[] sFiles;
            ImageType eType;
            lock (m_oLock)
            {
                sFiles = AndroidHost.Platen;
                if (!m_bCapturing || sFiles == null)
                    return;
                AndroidHost.Platen = null;
                eType = m_eCaptureType;
            }
            RunOnDeviceThread(() => Acquire(sFiles, eType));
        }

        void Acquire(string[] sFiles, ImageType eType)
        {
            IBScanDeviceListener oListener = m_oListener;
            if (oListener == null)
                return;
            List<ImageData> oPrints = new List<ImageData>();
            foreach (string sFile in sFiles)
            {
                ImageData oPrint = ReadImage(sFile);
                if (oPrint == null)
                {
                    oListener.DeviceWarningReceived(this, new IBScanException("Cannot read image " + sFile + "."));
                    return;
                }
                oPrints.Add(oPrint);
            }
            int iWanted = eType == ImageType.TwoFingers ? 2 : 1;
            ImageData oImage;
            ImageData[] oSegments;
            SegmentPosition[] oPositions;
            if (oPrints.Count == 1)
            {
                oImage = oPrints[0];
                int w = oImage.Width, h = oImage.Height, iHalf = w / 2;
                if (iWanted == 2)
                {
                    oSegments = new[] { Crop(oImage, 0, iHalf), Crop(oImage, iHalf, w - iHalf) };
                    oPositions = new[] { new SegmentPosition(0, 0, iHalf - 1, h - 1), new SegmentPosition(iHalf, 0, w - 1, h - 1) };
                }
                else
                {
                    oSegments = new[] { oImage };
                    oPositions = new[] { new SegmentPosition(0, 0, w - 1, h - 1) };
                }
            }
            else
            {
                oImage = SideBySide(oPrints, out oPositions);
                oSegments = oPrints.ToArray();
            }

            // A segment without contrast is empty glass, not a finger.
            int iFingers = 0;
            foreach (ImageData oSegment in oSegments)
                if (Deviation(oSegment) >= 4)
                    iFingers++;
            FingerCountState eCount = iFingers > iWanted ? FingerCountState.TooManyFingers :
                iFingers < iWanted ? FingerCountState.TooFewFingers : FingerCountState.FingerCountOk;

            oListener.DevicePlatenStateChanged(this, PlatenState.HasFingers);
            oListener.DeviceFingerCountChanged(this, eCount);
            if (eCount != FingerCountState.FingerCountOk)
            {
                // Still capturing: the finger(s) must be placed again.
                oListener.DevicePlatenStateChanged(this, PlatenState.Clear);
                return;
            }
            FingerQualityState[] eQualities = new FingerQualityState[oSegments.Length];
            for (int i = 0; i < oSegments.Length; i++)
            {
                int iScore = CalculateNfiqScore(oSegments[i]);
                eQualities[i] = iScore <= 2 ? FingerQualityState.Good : iScore == 3 ? FingerQualityState.Fair : FingerQualityState.Poor;
            }
            oListener.DeviceFingerQualityChanged(this, eQualities);
            oListener.DeviceImagePreviewAvailable(this, oImage);
            lock (m_oLock)
            {
                if (!m_bCapturing)
                    return;
                m_bCapturing = false;
                AndroidHost.PlatenChanged -= OnPlatenChanged;
            }
            oListener.DeviceAcquisitionCompleted(this, eType);
            oListener.DeviceImageResultExtendedAvailable(this, null, oImage, eType, oSegments.Length, oSegments, oPositions);
            oListener.DevicePlatenStateChanged(this, PlatenState.Clear);
        }

        static ImageData ReadImage(string sFile)
        {
            Bitmap oBitmap = System.IO.File.Exists(sFile) ? BitmapFactory.DecodeFile(sFile) : null;
            if (oBitmap == null)
                return null;
            int w = oBitmap.Width, h = oBitmap.Height;
            int[] iPixels = new int[w * h];
            oBitmap.GetPixels(iPixels, 0, w, 0, 0, w, h);
            oBitmap.Dispose();
            byte[] bGrey = new byte[w * h];
            for (int i = 0; i < iPixels.Length; i++)
                bGrey[i] = (byte)((((iPixels[i] >> 16) & 0xff) * 299 + ((iPixels[i] >> 8) & 0xff) * 587 + (iPixels[i] & 0xff) * 114) / 1000);
            return new ImageData(bGrey, w, h);
        }

        static ImageData Crop(ImageData oImage, int iLeft, int iWidth)
        {
            byte[] bGrey = new byte[iWidth * oImage.Height];
            for (int y = 0; y < oImage.Height; y++)
                Array.Copy(oImage.Buffer, y * oImage.Width + iLeft, bGrey, y * iWidth, iWidth);
            return new ImageData(bGrey, iWidth, oImage.Height);
        }

        static ImageData SideBySide(List<ImageData> oPrints, out SegmentPosition[] oPositions)
        {
            int w = 0, h = 0;
            foreach (ImageData oPrint in oPrints) { w += oPrint.Width; h = Math.Max(h, oPrint.Height); }
            byte[] bGrey = new byte[w * h];
            Array.Fill(bGrey, (byte)255);
            oPositions = new SegmentPosition[oPrints.Count];
            int iLeft = 0;
            for (int i = 0; i < oPrints.Count; i++)
            {
                ImageData oPrint = oPrints[i];
                for (int y = 0; y < oPrint.Height; y++)
                    Array.Copy(oPrint.Buffer, y * oPrint.Width, bGrey, y * w + iLeft, oPrint.Width);
                oPositions[i] = new SegmentPosition(iLeft, 0, iLeft + oPrint.Width - 1, oPrint.Height - 1);
                iLeft += oPrint.Width;
            }
            return new ImageData(bGrey, w, h);
        }

        static double Deviation(ImageData oImage)
        {
            double dSum = 0, dSumSq = 0;
            foreach (byte b in oImage.Buffer) { dSum += b; dSumSq += (double)b * b; }
            int n = Math.Max(1, oImage.Buffer.Length);
            return Math.Sqrt(Math.Max(0, dSumSq / n - (dSum / n) * (dSum / n)));
        }
    }
}
