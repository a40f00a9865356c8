// Stands in for Xamarin's Java.Interop.ExportAttribute: names a method that a layout's android:onClick calls.
using System;

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public partial class ExportAttribute : Attribute
    {
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; set; }
    }
}
