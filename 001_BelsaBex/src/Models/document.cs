/*
 * Persists a generated document row (type, email and print status, owning certificate id, uri)
 * through SQLite, and exposes ignored, bindable properties derived from those columns for display.
 * The stored columns are the lower-case auto-properties. The [SQLite.Ignore] properties either
 * compute text, flags and colours from type, dates and uri, or wrap emailed and printed so that
 * changes raise PropertyChanged. Setting DeleteMe also tells the current CertificateShell view
 * model to recompute whether documents exist.
 */
using System;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Views;
using System.ComponentModel;
using BelsaBex.Views.Generic;

namespace BelsaBex.Models
{
    public class document : base_model, INotifyPropertyChanged
    {
        public DocumentType type { get; set; }
        public bool emailed { get; set; }
        public DateTime last_email_date { get; set; }
        public bool printed { get; set; }
        public DateTime last_print_date { get; set; }
        public int certificate_id { get; set; }
        public string uri { get; set; }
        public string master_number { get; set; }
        public string wMark { get; set; }
        /// <summary>
        /// Not stored. On a real change it first asks the shell's view model to run
        /// UpdateHasDocuments and then notifies bindings, so the shell is refreshed even when no
        /// listener is attached.
        /// </summary>
        [SQLite.Ignore]
        public string DeleteMe
        {
            get { return _deleteMe; }
            set
            {
                if (value != _deleteMe)
                {
                    _deleteMe = value;
                    if (CertificateShell.Instance != null) CertificateShell.Instance.ViewModel.UpdateHasDocuments();
                    if (PropertyChanged != null) PropertyChanged.Invoke(this, new PropertyChangedEventArgs("DeleteMe"));
                }
            }
        }
        private string _deleteMe = string.Empty;
        [SQLite.Ignore]
        public string FileName
        {
            get
            {
                // Takes the text after the last slash, so "a/b/c.pdf" gives "c.pdf". With no
                // slash, LastIndexOf returns -1, the start index becomes 0, and the whole uri is
                // returned.
                if (!string.IsNullOrEmpty(uri)) return uri.Substring(uri.LastIndexOf("/") + 1);
                return "";
            }
            // The empty setter discards writes, so the name is always taken from uri.
            set { }
        }
        [SQLite.Ignore]
        public string MasterNo
        {
            get 
            {
                if (this.type == DocumentType.Draft) return ("N/A");
                // Pads the row id to seven digits, so id 42 shows as "0000042"; drafts show "N/A"
                // instead.
                return id.ToString("0000000"); 
            }
            set { }
        }
        [SQLite.Ignore]
        public bool IsMaster { get { return this.type == DocumentType.Master; } set { } }
        [SQLite.Ignore]
        public bool IsDraft { get { return this.type == DocumentType.Draft; } set { } }
        [SQLite.Ignore]
        public bool IsCircuits { get { return this.type == DocumentType.Circuits; } set { } }
        [SQLite.Ignore]
        public bool IsCustom { get { return this.type == DocumentType.Custom; } set { } }
        [SQLite.Ignore]
        public string IswMark 
        {
            get 
            {
                // Only Custom documents show their own wMark text; Circuits falls through to
                // "N/A".
                if (this.type == DocumentType.Custom) return this.wMark;
                if (this.type == DocumentType.Master) return ("Master");
                if (this.type == DocumentType.Draft) return ("Draft");
                return ("N/A"); 
            }
            set { } 
        }
        [SQLite.Ignore]
        public string TypeStr { get { return this.type == DocumentType.Circuits ? "DB Schedule" : "Certificate"; } set { } }
        [SQLite.Ignore]
        public Color TypeColor { get { return this.type == DocumentType.Circuits ? Colors.SteelBlue : Color.FromArgb("#7FA621"); } set { } }
        [SQLite.Ignore]
        public string LastEmailDate { get { return this.last_email_date.ToString("dd/MM/yyyy HH:mm"); } set { } }
        [SQLite.Ignore]
        public string LastPrintDate { get { return this.last_print_date.ToString("dd/MM/yyyy HH:mm"); } set { } }
        /// <summary>
        /// Wraps the stored emailed column and raises PropertyChanged only when the value actually
        /// changes; Printed below does the same for printed.
        /// </summary>
        [SQLite.Ignore]
        public bool Emailed { 
            get { return this.emailed; } 
            set 
            {
                if (value != this.emailed) 
                {
                    this.emailed = value;
                    if (PropertyChanged != null) PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Emailed"));
                }
            } 
        }
        [SQLite.Ignore]
        public bool Printed { get { return this.printed; } set { if (value != this.printed) { this.printed = value; if (PropertyChanged != null) PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Printed")); } } }        
        /// <summary>
        /// Defaults to a Draft with certificate id 0, an empty uri and DateTime.MinValue dates,
        /// which LastEmailDate and LastPrintDate then format as they are.
        /// </summary>
        public document()
        {
            this.type = DocumentType.Draft;
            this.emailed = false;
            this.printed = false;
            this.last_email_date = DateTime.MinValue;
            this.last_print_date = DateTime.MinValue;
            this.certificate_id = 0;
            this.uri = "";            
        }
        public document(DocumentType t)
        {
            this.type = t;
            this.emailed = false;
            this.printed = false;
            this.last_email_date = DateTime.MinValue;
            this.last_print_date = DateTime.MinValue;
            this.certificate_id = 0;
            this.uri = "";
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
