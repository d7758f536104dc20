using System.ComponentModel;

namespace BelsaBex.Controls
{
    /// <summary>
    /// One tab of the certificate editor: the view it shows, the title in the page header and the
    /// side list, the shorter navigation title, and the small indicator image of the bottom
    /// navigation. Board pages (IsBoard) carry the add, settings and delete icons in the list.
    /// </summary>
    public class SliderPage : INotifyPropertyChanged
    {
        private string pageTitle;
        private string navTitle;
        private ImageSource imageSource;

        public event PropertyChangedEventHandler PropertyChanged;

        public SliderPage(View view, string title, string navTitle)
        {
            View = view;
            pageTitle = title;
            this.navTitle = navTitle;
        }

        public View View { get; }

        public string PageTitle
        {
            get => pageTitle;
            set
            {
                if (pageTitle != value)
                {
                    pageTitle = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PageTitle)));
                }
            }
        }

        public string NavTitle
        {
            get => navTitle;
            set
            {
                if (navTitle != value)
                {
                    navTitle = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NavTitle)));
                }
            }
        }

        public bool IsBoard => View is Views.Certificates.Boards.DistributionBoard || View is Views.Certificates.Boards.DistributionBoard_18_2;

        public ImageSource ImageSource
        {
            get => imageSource;
            set
            {
                if (imageSource != value)
                {
                    imageSource = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ImageSource)));
                }
            }
        }
    }
}
