/*
 * WebView subclass that adds a bindable string Uri, which defaults to null and binds one way;
 * nothing in this class reads it or sets the WebView source from it.
 */
namespace BelsaBex.Controls
{
    public class CustomWebView : WebView
    {
        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(
                "Uri",
                typeof(string),
                typeof(CustomWebView),
                default(string),
                BindingMode.OneWay);

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
    }
}
