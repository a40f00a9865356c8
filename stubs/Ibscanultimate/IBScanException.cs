// Stand-in for the fingerprint scanner SDK's IBScanException (com.quarobex.ibscanultimate.IBScanException):
// the error an SDK call or a device callback reports.
using System;

namespace Com.Quarobex.Ibscanultimate
{
    public class IBScanException : Exception
    {
        public IBScanException(string message) : base(message) { }
    }
}
