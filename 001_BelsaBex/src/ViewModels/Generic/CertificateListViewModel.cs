/*
 * Backs a paged, searchable, sortable list of the current user's certificates for a bound view.
 * Changing Search, OrderBy, Asc or CurrentPage, directly or through the page methods, calls
 * UpdateList. UpdateList queries AppSettings.Database, counts all matches into Total, sorts them
 * in memory with OrderCerts and keeps one page of PerPage rows. Assigning that page to
 * Certificates raises notifications for the list and for every computed paging label and flag,
 * since those have none of their own. Loading and IsEditing likewise notify the properties derived
 * from them.
 */
using System;
using System.ComponentModel;
using BelsaBex.Helpers;
using BelsaBex.Models;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;
using System.Collections.ObjectModel;
using BelsaBex.Enums;

namespace BelsaBex.ViewModels.Generic
{
    public class CertificateListViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Leaves OrderBy and Search null and PerPage 0, so PerPage must be set above zero before a
        /// reload returns any rows; with 0, Take(0) yields an empty page.
        /// </summary>
        public CertificateListViewModel()
        {
            lockout_active = false;
            lockout_warning = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Private auto-properties serve as the backing stores for LockoutWarning and
        /// LockoutActive; nothing else in the class reads them.
        /// </summary>
        private bool lockout_warning { get; set; }
        private bool lockout_active { get; set; }

        public string TitleLabel { get; set; }
        /// <summary>
        /// Like LockoutActive, this raises PropertyChanged only when the value actually changes, so
        /// assigning the same flag again does not refresh bindings.
        /// </summary>
        public bool LockoutWarning
        {
            get
            {
                return lockout_warning;
            }
            set
            {
                if (value == lockout_warning)
                    return;
                lockout_warning = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LockoutWarning)));
            }
        }
        public bool LockoutActive
        {
            get
            {
                return lockout_active;
            }
            set
            {
                if (value == lockout_active)
                    return;
                lockout_active = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LockoutActive)));
            }
        }

        /// <summary>
        /// Rows per page. A value of zero or less makes TotalPages 0 and makes UpdateList take no
        /// rows.
        /// </summary>
        public int PerPage { get; set; }
        /// <summary>
        /// Zero-based page index; the string labels add one to show one-based page numbers.
        /// </summary>
        private int currentPage = 0;
        public int CurrentPage
        {
            get
            {
                return currentPage;
            }
            set
            {
                // The comparison uses the requested value before clamping. Asking for the page
                // after the last one, as NextPage does on the last page, still passes, is clamped
                // back and reloads the same page. Clamping uses TotalPages from the last reload's
                // Total. When PerPage is 0, the upper clamp gives -1 and the lower clamp lifts it
                // to 0.
                if (value != currentPage)
                {
                    currentPage = value;
                    if (currentPage > TotalPages - 1)
                        currentPage = TotalPages - 1;
                    if (currentPage < 0)
                        currentPage = 0;
                    UpdateList();
                }
            }
        }
        /// <summary>
        /// Count of matching certificates across all pages, set by UpdateList before paging; it
        /// raises no notification itself, and bindings see it through TotalStr and ShowingStr when
        /// Certificates changes.
        /// </summary>
        public int Total { get; set; } = 0;

        public int TotalPages
        {
            get
            {
                if (PerPage <= 0)
                    return 0;
                // Rounded up, with at least one page. For example, Total 45 with PerPage 20 gives
                // 3 pages, numbered 0 to 2, and Total 40 gives 2.
                return ((Total - 1) / PerPage) + 1;
            }
        }

        /// <summary>
        /// The five page labels give one-based numbers around the current page, with an empty
        /// string for a slot before the first or after the last page. For example, currentPage 4
        /// with TotalPages 7 gives "3", "4", "5", "6", "7"; with TotalPages 6, Page2After is empty
        /// because 4 &gt;= 6 - 2.
        /// </summary>
        public string Page2Before
        {
            get
            {
                if (currentPage + 1 <= 2)
                    return "";
                return (currentPage - 1).ToString();
            }
        }

        public string Page1Before
        {
            get
            {
                if (currentPage + 1 <= 1)
                    return "";
                return (currentPage).ToString(); ;
            }
        }

        public string CurrentPageStr
        {
            get
            {
                return (currentPage + 1).ToString();
            }
        }

        public string Page1After
        {
            get
            {
                if (currentPage >= TotalPages - 1)
                    return "";
                return (currentPage + 2).ToString();
            }
        }

        public string Page2After
        {
            get
            {
                if (currentPage >= TotalPages - 2)
                    return "";
                return (currentPage + 3).ToString();
            }
        }

        public string ShowingStr
        {
            get
            {
                // With Total 0 and PerPage 20, TotalPages is 1, so this reads "Showing Page 1 of 1
                // ".
                return "Showing Page " + (CurrentPage + 1).ToString() + " of " + TotalPages.ToString() + " ";
            }
        }

        public string TotalStr
        {
            get
            {
                // Compares the row count on the current page with Total, the match count over all
                // pages.
                return "Displaying " + Certificates.Count.ToString() + " of " + Total.ToString();
            }
        }

        public bool ShowPrev
        {
            get
            {
                return CurrentPage > 0;
            }
        }
        public bool ShowNext
        {
            get
            {
                return CurrentPage < TotalPages - 1;
            }
        }

        public void NextPage()
        {
            // These methods go through the CurrentPage setter, which clamps and reloads; PrevPage
            // on page 0 asks for -1, which is clamped back to 0.
            CurrentPage = currentPage + 1;
        }
        public void PrevPage()
        {
            CurrentPage = currentPage - 1;
        }
        public void FirstPage()
        {
            CurrentPage = 0;
        }
        public void LastPage()
        {
            CurrentPage = TotalPages - 1;
        }

        public void UpdateList()
        {
            // Client and installation queries are built first because OrderCerts needs their rows
            // for the Client and Installation sort keys.
            SQLite.TableQuery<certificate> cert_query = null;

            SQLite.TableQuery<client> c_q = AppSettings.Database.Table<client>();
            SQLite.TableQuery<installation> i_q = AppSettings.Database.Table<installation>();

            // Only the Client sort takes its final order from c_q; for Installation, OrderCerts
            // computes its own address key, so ordering i_q and c_q here does not decide the
            // result.
            if (OrderBy == "Client")
            {
                if (asc)
                    c_q = c_q.OrderBy(e => e.name);
                else
                    c_q = c_q.OrderByDescending(e => e.name);
            }
            else if (OrderBy == "Installation")
            {
                if (asc)
                {
                    i_q = i_q.OrderBy(e => e.address1);
                    c_q = c_q.OrderBy(e => e.address1);
                }
                else
                {
                    i_q = i_q.OrderByDescending(e => e.address1);
                    c_q = c_q.OrderByDescending(e => e.address1);
                }
            }

            // Search is stored lowercased by its setter, and each column is lowercased in the
            // query, so matching is a case-insensitive substring test.
            if (!string.IsNullOrEmpty(_search))
            {
                // Client and installation matches are reduced to id arrays so the certificate
                // query can test membership with Contains.
                var c_found = c_q.Where(e => e.name.ToLower().Contains(_search));
                var clientIds = c_found.Select(e => e.id).ToArray();
                var i_found = i_q.Where(e => e.occupiers.ToLower().Contains(_search) ||
                    e.address1.ToLower().Contains(_search) ||
                    e.address2.ToLower().Contains(_search) ||
                    e.address3.ToLower().Contains(_search) ||
                    e.town.ToLower().Contains(_search) ||
                    e.county.ToLower().Contains(_search) ||
                    e.postcode.ToLower().Contains(_search)
                    );
                var installationIds = i_found.Select(e => e.id).ToArray();
                // Whitespace is stripped before matching status names, so a search of "ab c" is
                // compared as "abc" against each lowercased CertificateStatus name.
                var searchNoSpace = new string(_search.Where(e => !char.IsWhiteSpace(e)).ToArray());
                var statuses = Enum.GetValues(typeof(CertificateStatus)).Cast<CertificateStatus>().Where(e => e.ToString().ToLower().Contains(searchNoSpace)).ToArray();
                // A search keeps a certificate whose client, installation, job number, external
                // reference or status matched, and, as without a search, only certificates whose
                // LocalUserId equals Globals.UserProfile.id.
                cert_query = AppSettings.Database.Table<certificate>().Where(e => e.LocalUserId == Globals.UserProfile.id &&
                (clientIds.Contains(e.client_id) ||
                installationIds.Contains(e.installation_id) ||
                e.job_no.ToLower().Contains(_search) ||
                e.ExternalReference.ToLower().Contains(_search) ||
                statuses.Contains(e.status)
                ));
            }
            else
            {
                cert_query = AppSettings.Database.Table<certificate>().Where(e => e.LocalUserId == Globals.UserProfile.id);
            }

            // Total counts every match before paging, so TotalPages and TotalStr reflect the whole
            // result set.
            Total = cert_query.Count();

            // All matches, plus every client and installation row (not narrowed by the search),
            // are read into memory, sorted by OrderCerts and then paged: CurrentPage 2 with
            // PerPage 20 skips 40 rows and keeps up to 20.
            List<certificate> certs = OrderCerts(cert_query.ToList(), c_q.ToList(), i_q.ToList()).ToList().Skip(CurrentPage * PerPage).Take(PerPage).ToList();
            foreach (certificate cert in certs)
            {
                // Details are loaded only for the rows on the page. A certificate with no
                // installation gets a placeholder whose address is a dash, and an installation
                // with neither address1 nor postcode gets the dash too, so no row shows a blank
                // address.
                cert.LoadDetails(true, false);
                cert.RowHeight = RowHeight;
                if (cert.installation == null)
                    cert.installation = new installation() { address1 = "—" };
                if (cert.installation != null)
                {
                    if (string.IsNullOrEmpty(cert.installation.address1) && string.IsNullOrEmpty(cert.installation.postcode))
                        cert.installation.address1 = "—";
                }
            }
            // Assigning a new collection goes through the Certificates setter, which raises the
            // notifications for the list and the paging labels.
            Certificates = new ObservableCollection<certificate>(certs);
        }

        /// <summary>
        /// Builds the in-memory sort from _orderby and asc; the client and installation lists are
        /// used only for the Client and Installation keys.
        /// </summary>
        public IOrderedEnumerable<certificate> OrderCerts(List<certificate> certs, List<client> clients, List<installation> installations)
        {
            switch (_orderby)
            {
                case "Sync":
                    if (asc)
                        return certs.OrderBy(e => e.SyncStatus);
                    else
                        return certs.OrderByDescending(e => e.SyncStatus);
                case "Ref":
                    if (asc)
                        return certs.OrderBy(e => e.job_no);
                    else
                        return certs.OrderByDescending(e => e.job_no);
                case "UID":
                    if (asc)
                        return certs.OrderBy(e => e.LastFourID);
                    else
                        return certs.OrderByDescending(e => e.LastFourID);
                case "Client":
                    // The position of each certificate's client id in the client list that
                    // UpdateList has already ordered is the sort key, so this case follows that
                    // list's order. A client id missing from the list gets -1 and sorts first.
                    // That happens for a certificate with no client. The search filters only the
                    // ids it matches on, not this list, so a certificate that matched on another
                    // field still sorts by its client.
                    return certs.OrderBy(e => clients.Select(b => b.id).ToList().IndexOf(e.client_id));
                case "Installation":
                    // Sorts by the address1 of the certificate's installation, or of its client
                    // when ClientIsInstallationBool is set. A missing record gives an empty key,
                    // which comes first when ascending and last when descending.
                    if (asc)
                        return certs.OrderBy(e => 
                        {
                            if (!e.ClientIsInstallationBool)
                            {
                                installation inst = installations.FirstOrDefault(f => f.id == e.installation_id);
                                return inst == null ? "" : inst.address1;
                            }
                            else
                            {
                                client cli = clients.FirstOrDefault(f => f.id == e.client_id);
                                return cli == null ? "" : cli.address1;
                            }
                        });
                    else
                        return certs.OrderByDescending(e => 
                        {
                            if (!e.ClientIsInstallationBool)
                            {
                                installation inst = installations.FirstOrDefault(f => f.id == e.installation_id);
                                return inst == null ? "" : inst.address1;
                            }
                            else
                            {
                                client cli = clients.FirstOrDefault(f => f.id == e.client_id);
                                return cli == null ? "" : cli.address1;
                            }
                        });
                case "Created":
                    if (asc)
                        return certs.OrderBy(e => e.created);
                    else
                        return certs.OrderByDescending(e => e.created);
                case "Type":
                    if (asc)
                        return certs.OrderBy(e => e.type);
                    else
                        return certs.OrderByDescending(e => e.type);
                case "Status":
                    if (asc)
                        return certs.OrderBy(e => e.status);
                    else
                        return certs.OrderByDescending(e => e.status);
                case "Updated":
                    if (asc)
                        return certs.OrderBy(e => e.modified);
                    else
                        return certs.OrderByDescending(e => e.modified);
                case "NextDue":
                    if (asc)
                        return certs.OrderBy(e => e.NextDueDate);
                    else
                        return certs.OrderByDescending(e => e.NextDueDate);
            }
            // A null or unrecognised OrderBy, which is the state after construction, falls back to
            // most recently modified first whatever Asc is.
            return certs.OrderByDescending(e => e.modified);
        }

        public bool Loading
        {
            get { return is_loading; }
            // Changing Loading also notifies NotLoading, ShowList and ShowEmpty, whose getters
            // read it.
            set
            {
                if (is_loading != value)
                {
                    is_loading = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Loading)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NotLoading)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowList)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowEmpty)));
                }
            }
        }

        /// <summary>
        /// While not loading, ShowList and ShowEmpty are exclusive; while loading, both are false,
        /// so neither the list nor the empty message shows during a load.
        /// </summary>
        public bool ShowList
        {
            get
            {
                return !Loading && Certificates.Count > 0;
            }
        }

        public bool ShowEmpty
        {
            get
            {
                return !Loading && Certificates.Count == 0;
            }
        }
        public bool NotLoading
        {
            get
            {
                return !Loading;
            }
        }
        private bool is_loading = false;
        private bool _is_editing = false;

        public bool IsEditing
        {
            get { return _is_editing; }
            set
            {
                // Editing mode sets DeleteWidth to 100, or back to 0, and raises DeleteWidth and
                // Certificates here because DeleteWidth's own setter raises nothing.
                if (IsEditing != value)
                {
                    _is_editing = value;

                    if (IsEditing)
                        DeleteWidth = 100;
                    else
                        DeleteWidth = 0;

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsEditing)));
                        PropertyChanged(this, new PropertyChangedEventArgs(nameof(DeleteWidth)));
                        PropertyChanged(this, new PropertyChangedEventArgs(nameof(Certificates)));
                    }
                }
            }
        }

        private int _delete_width = 0;
        public int DeleteWidth
        {
            get { return _delete_width; }
            set
            {
                _delete_width = value;
            }
        }
        public List<string> OrderByValues
        {
            get; set;
        }
        private string _orderby;
        public string OrderBy
        {
            get { return _orderby; }
            // Changing the sort key reloads before notifying and keeps CurrentPage, so the same
            // page index is shown under the new order.
            set
            {
                if (value != _orderby)
                {
                    _orderby = value;
                    UpdateList();
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs(nameof(OrderBy)));
                }
            }
        }

        private bool asc = false;
        public bool Asc
        {
            get { return asc; }
            // Flipping the direction reloads the same page index in the opposite order.
            set
            {
                if (asc != value)
                {
                    asc = value;
                    UpdateList();
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs(nameof(OrderBy)));
                }
            }
        }

        private string _search;
        public string Search
        {
            get { return _search; }
            // The term is lowercased when stored, so the getter returns lowercased text rather
            // than what was typed. The page resets to 0 so a new search starts on its first page.
            set
            {
                if (value != _search)
                {
                    _search = value.ToLower();
                    CurrentPage = 0;
                    UpdateList();
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Search)));
                }
            }
        }

        public List<certificate> OriginalCertificates
        {
            get; set;
        }
        /// <summary>
        /// Starts as an empty collection so ShowList, ShowEmpty and TotalStr can read Count before
        /// the first reload.
        /// </summary>
        public ObservableCollection<certificate> certificates = new ObservableCollection<BelsaBex.Models.certificate>();

        public ObservableCollection<certificate> Certificates
        {
            get { return certificates; }
            set
            {
                if (value != certificates)
                {
                    certificates = value;
                    // The paging labels, ShowList and ShowEmpty are computed getters with no
                    // notifications of their own, so they are refreshed here. Because UpdateList
                    // always assigns a new collection, this runs after every reload.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Certificates)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowList)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowEmpty)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentPage)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowingStr)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TotalStr)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowPrev)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowNext)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Page2Before)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Page1Before)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentPageStr)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Page1After)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Page2After)));
                }
            }
        }
        /// <summary>
        /// Copied onto each certificate on the page during UpdateList, so a change affects rows
        /// only after the next reload.
        /// </summary>
        public double RowHeight { get; set; } = 40;

        public string SyncStatus { get; set; }
        /// <summary>
        /// Green only when SyncStatus is exactly "ON"; any other value, including null, gives red.
        /// SyncStatus raises no notification, so neither does this.
        /// </summary>
        public Microsoft.Maui.Graphics.Color SyncColor { get { return SyncStatus == "ON" ? Microsoft.Maui.Graphics.Colors.Green : Microsoft.Maui.Graphics.Colors.Red; } }
    }
}
