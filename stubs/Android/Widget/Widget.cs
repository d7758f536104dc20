// Stand-in for Android.Widget of Mono.Android: EditText (MainActivity hides the keyboard when one has focus) and the
// frame layout a window's content sits in.
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; } = "";
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }
}
