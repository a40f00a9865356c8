// Stands in for Android's android.widget views (TextView, EditText, Button, CheckBox, ImageView, ProgressBar, layouts) and Toast.
using System;
using Android.Content;
using Android.Graphics;
using Android.Host;
using Android.Views;

namespace Android.Views
{
    public partial class KeyEvent : Java.Lang.Object { }
}

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public enum ToastLength { Short = 0, Long = 1 }

    public partial class TextView : View
    {
        string m_sText = "";
        string m_sError;
        internal bool m_bSizeSet;
        float m_fSize = 14;

        public TextView(Context context) : base(context) { }

        public event EventHandler<EditorActionEventArgs> EditorAction { add { } remove { } }   // no IME here

        public string Text { get { return m_sText; } set { m_sText = value ?? ""; } }
        public string Hint { get; set; }
        public float TextSize { get { return m_fSize; } set { m_fSize = value; m_bSizeSet = true; } }
        public GravityFlags Gravity { get; set; }
        public PaintFlags PaintFlags { get; set; }
        public Android.Text.InputTypes InputType { get; set; }

        // A field error prints once in the next screen output.
        public string Error
        {
            get { return m_sError; }
            set { m_sError = value; if (!string.IsNullOrEmpty(value)) AndroidHost.Event("field error " + HostResources.ViewName(this) + ": " + value); }
        }

        public void SetText(string text, BufferType type) { Text = text; }
        public void SetError(string error, Android.Graphics.Drawables.Drawable icon) { Error = error; }

        internal bool IsPassword
        {
            get
            {
                int i = (int)InputType;
                int iVariation = i & 0xff0;
                return ((i & 0xf) == 1 && (iVariation == 0x80 || iVariation == 0xe0)) || ((i & 0xf) == 2 && iVariation == 0x10);
            }
        }

        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }

        public partial class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public Android.Views.InputMethods.ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public int SelectionStart { get; private set; }
        /// <summary>
        /// The index is stored with no check; Android throws IndexOutOfBoundsException for an index
        /// outside the text.
        /// </summary>
        public void SetSelection(int index) { SelectionStart = index; }
    }

    public partial class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
    }

    public partial class CompoundButton : Button
    {
        bool m_bChecked;
        public CompoundButton(Context context) : base(context) { }

        public bool Checked { get { return m_bChecked; } set { m_bChecked = value; } }
        /// <summary>
        /// Always returns true here, where Android returns whether a click listener handled the
        /// click; the toggle also fires no checked-change event, as Android's setChecked would.
        /// </summary>
        public override bool PerformClick() { m_bChecked = !m_bChecked; base.PerformClick(); return true; }
    }

    public partial class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
    }

    public partial class ImageView : View
    {
        internal Bitmap m_oBitmap;
        internal int m_iResource;

        public ImageView(Context context) : base(context) { }

        public void SetImageBitmap(Bitmap bm) { m_oBitmap = bm; m_iResource = 0; }
        public void SetImageDrawable(Android.Graphics.Drawables.Drawable drawable) { m_oBitmap = null; m_iResource = HostResources.DrawableId(drawable); }
        public void SetScaleType(ScaleType scaleType) { }

        public sealed partial class ScaleType : Java.Lang.Object
        {
            public static readonly ScaleType FitCenter = new ScaleType();
        }
    }

    public partial class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
    }

    public partial class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public Orientation Orientation { get; set; }

        public new partial class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public float Weight { get; set; }
        }
    }

    public partial class ScrollView : ViewGroup
    {
        public ScrollView(Context context) : base(context) { }
    }

    // Toasts print once in the next screen output.
    public partial class Toast : Java.Lang.Object
    {
        readonly string m_sText;
        Toast(string text) { m_sText = text; }

        public static Toast MakeText(Context context, string text, ToastLength duration) { return new Toast(text); }
        public void Show() { AndroidHost.Event("toast: " + m_sText); }
    }
}
