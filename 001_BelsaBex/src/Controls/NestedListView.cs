/*
 * ListView subclass adding a bindable bool IsNestedScroll, false by default and bound one way; no
 * code in this class reads the value, so it only carries it for others.
 */
namespace BelsaBex.Controls
{
    public class NestedListView : ListView
    {
        public static readonly BindableProperty IsNestedScrollProperty =
            BindableProperty.Create(
                "IsNestedScroll",
                typeof(bool),
                typeof(NestedListView),
                default(bool),
                BindingMode.OneWay);

        public bool IsNestedScroll
        {
            get { return (bool)GetValue(IsNestedScrollProperty); }
            set { SetValue(IsNestedScrollProperty, value); }
        }
    }
}
