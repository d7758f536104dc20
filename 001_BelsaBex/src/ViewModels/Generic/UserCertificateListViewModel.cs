/*
 * Holds a bindable list of other users' certificates, plus a title, a loading flag, a selection, a
 * sort key and a search text. OriginalUserCertificates is the full source that each search filters
 * from. UserCertificates is the list the view shows, and every sort or search replaces it instead
 * of editing it. The caller must fill both collections before setting OrderBy or Search, because
 * those setters read them directly. A search rebuilds the list in the original order, so an
 * earlier sort is lost.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
using Microsoft.Maui.Dispatching;
using BelsaBex.Helpers;
using BelsaBex.TransferModels;
namespace BelsaBex.ViewModels.Generic
{
    public class UserCertificateListViewModel : INotifyPropertyChanged
	{

        #region Properties and Fields

        /// <summary>
        /// OrderBy and Search replace this list as a whole. Its own setter raises no notification,
        /// so those setters announce the change themselves.
        /// </summary>
        public ObservableCollection<OtherUserCertificate> UserCertificates { get; set; }
		public ObservableCollection<OtherUserCertificate> OriginalUserCertificates { get; set; }

		public string Title { get; set; }

		private bool _loading { get; set; }

		public bool Loading
		{
			get
			{
				return _loading;
			}

			set
			{
				// Only a real change raises Loading, so assigning the same value twice does not
				// notify the view.
				if (value != _loading)
				{
					_loading = value;
					if (PropertyChanged != null)
						PropertyChanged(this, new PropertyChangedEventArgs("Loading"));
				}
			}
		}

		public List<string> OrderByValues { get; set; }

		private string _orderby { get; set; }
		public string OrderBy
		{
			get
			{
				return _orderby;
			}

			set
			{
				if (value != _orderby)
				{
					_orderby = value;
					// A key that matches no case leaves the list unchanged, but both notifications
					// below are still raised.
					switch (_orderby)
					{
						case "Client":
							UserCertificates = new ObservableCollection<OtherUserCertificate>(UserCertificates.OrderBy(e => e.Client));
							break;

						case "Installation":
							UserCertificates = new ObservableCollection<OtherUserCertificate>(UserCertificates.OrderBy(e => e.Installation));
							break;

						case "Type":
							UserCertificates = new ObservableCollection<OtherUserCertificate>(UserCertificates.OrderBy(e => e.CertType));
							break;

						case "Certificate Reference":
							UserCertificates = new ObservableCollection<OtherUserCertificate>(UserCertificates.OrderBy(e => e.CertificateReference));
							break;

						case "User":
							UserCertificates = new ObservableCollection<OtherUserCertificate>(UserCertificates.OrderBy(e => e.CurrentUserName));
							break;

						case "Status":
							UserCertificates = new ObservableCollection<OtherUserCertificate>(UserCertificates.OrderBy(e => e.StatusStr));
							break;

						case "UID":
							UserCertificates = new ObservableCollection<OtherUserCertificate>(UserCertificates.OrderBy(e => e.LastFourID));
							break;

						case "Last Updated":
							// Each LastUpdated string is parsed as a date and sorted newest first,
							// while every other key sorts ascending.
							UserCertificates = new ObservableCollection<OtherUserCertificate>(UserCertificates.OrderByDescending(e => DateTime.Parse(e.LastUpdated)));
							break;
					}
					if (PropertyChanged != null)
                    {
						PropertyChanged(this, new PropertyChangedEventArgs("OrderBy"));
						PropertyChanged(this, new PropertyChangedEventArgs("UserCertificates"));
					}
				}
			}
		}

		private string _search { get; set; }

        public string Search
        {
            get { return _search; }
            set
            {
                // The stored text is lowercased, so typing "ABC" after "abc" still counts as a
                // change and filters again.
                if (value != _search)
                {
					// Changed to lower case so the search always works.
                    _search = value.ToLower();
                    // Filtering starts from OriginalUserCertificates rather than the shown list,
                    // so shortening the search brings back entries a narrower search had hidden. A
                    // certificate is kept if any one of the tested fields matches.
                    this.UserCertificates = new ObservableCollection<OtherUserCertificate>((OriginalUserCertificates.Where(e =>
                    ((e.Client != null && e.Client.ToLower().ContainsAnyCase(_search))
                    || (e.Installation != null && e.Installation.ToLower().ContainsAnyCase(_search))
                    || (e.CurrentUserName != null && e.CurrentUserName.ToLower().Contains(_search))
                    || e.ExternalReference.ContainsAnyCase(_search)
                    || e.StatusStr.ContainsAnyCase(_search)
                    || (e.CertificateReference != null && e.CertificateReference.ToLower().ContainsAnyCase(_search)))
                    )).ToList());
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Search"));
                        PropertyChanged(this, new PropertyChangedEventArgs("UserCertificates"));
                    }
                }
            }
        }

        private OtherUserCertificate _selected { get; set; }

        public OtherUserCertificate Selected
        {
            get { return _selected; }
            set
            {
                if (_selected != value)
                {
                    _selected = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Selected"));
                }
            }
        }
        #endregion

        #region Constructors & Init

        /// <summary>
        /// Each setter above raises this with the property name as a string.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

		#endregion


	}
}
