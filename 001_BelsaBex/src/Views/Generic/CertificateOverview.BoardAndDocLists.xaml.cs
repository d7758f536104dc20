/*
 * Handles the certificate overview's board picker, document list and action buttons, all acting on
 * the CertificateShellViewModel set as BindingContext and on the shared lists in
 * GlobalSettings.Instance. The picker holds board designations sorted by designation, and picking
 * one adds the matching board to the certificate, then copies BoardList_CSV into BoardListCSV. The
 * two generate buttons create a certificate through Helper, add it to the global certificate list
 * when no certificate with the same JobNo is there, and send ShowOverview. The delete handlers
 * remove files or list entries after the user confirms, then refresh the document list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxsaNia.ViewModels.Generic;
using BelsaBex.Controls;
using BelsaBex.Models;
using BelsaBex.ViewModels.Generic;

namespace BelsaBex.Views.Generic;
[global::Microsoft.Maui.Controls.Xaml.XamlCompilation(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
[global::Microsoft.Maui.Controls.Xaml.XamlFilePath("Views\\Generic\\CertificateOverview.xaml")]
public partial class CertificateOverview : global::Microsoft.Maui.Controls.ContentView, BelsaBex.Controls.ISliderView
{
    public CertificateOverview()
    {
        // InitializeComponent must run first so that BoardList exists before its binding and items
        // are set.
        InitializeComponent();
        // Binding to "." displays each item itself, so the plain designation strings become the
        // picker text.
        BoardList.ItemDisplayBinding = new Binding(".");
        // The source holds strings, not board objects, so the selection handler maps a string back
        // to a board by designation; with duplicate designations it resolves to the first match.
        BoardList.ItemsSource = GlobalSettings.Instance.Boards.OrderBy(x => x.designation).Select(x => x.designation).ToList();
    }
    
	void BoardList_OnSelectedIndexChanged(object? sender, EventArgs e)
	{
		// The range check skips SelectedIndex -1, which means nothing is selected, and any index
		// outside the current source.
		if (BindingContext is CertificateShellViewModel vm && BoardList.SelectedIndex > -1 && BoardList.SelectedIndex < BoardList.ItemsSource.Count)
		{
			var board = GlobalSettings.Instance.Boards.Where(x => x.designation == (string)BoardList.ItemsSource[BoardList.SelectedIndex]).FirstOrDefault();

			// BoardContainsBoard stops a board from being added twice, so picking a board that is
			// already listed changes nothing.
			if (board != null && !vm.Certificate.BoardContainsBoard(board))
			{
                vm.Certificate.BoardList.Add(board);
				// The certificate takes the board's RefStroke only in create mode, so editing an
				// existing certificate keeps its own value.
				if (vm.CreateMode)
				{
                    vm.Certificate.RefStroke = board.RefStroke;
                }

				// We do this to hijack the base_model bindable variables to keep them in sync with BoardList.
                vm.Certificate.BoardListCSV = vm.Certificate.BoardList_CSV;
			
				// An empty JobNo is filled from the board's RefStroke, so RefStroke 1234 gives
				// JobNo "1234"; boards added later leave an existing JobNo alone.
				if(string.IsNullOrEmpty(vm.Certificate.JobNo))
				{
                    vm.Certificate.JobNo = board.RefStroke.ToString();
                }
            }
		}
	}

    async public void ProductionButton_clicked(object sender, EventArgs e)
    {
        if(BindingContext is CertificateShellViewModel vm)
        {

            var action = await BelsaBex.Utilities.Helper.GenerateProductionCertificate(vm.Certificate);

            // When generation returns false, nothing is stored and no message is sent.
            if (action)
            {
                // JobNo is the duplicate key: a certificate whose JobNo is already in the global
                // list is not added again, but ShowOverview is still sent.
                var cert = GlobalSettings.Instance.Certificates.Where(x => x.JobNo == vm.Certificate.JobNo).FirstOrDefault();

                if (cert == null)
                {
                    // In sync mode the global list gets the object returned by WebApi, not
                    // vm.Certificate, and nothing is added if the call returns null; otherwise the
                    // certificate gets a new GUID id if it has none.
                    if (GlobalSettings.Instance.SyncMode)
                    {
                        var result = await WebApi.CreateCertificateAsync(vm.Certificate);
                        if (result != null)
                            GlobalSettings.Instance.Certificates.Add(result);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(vm.Certificate.id))
                            vm.Certificate.id = Guid.NewGuid().ToString();

                        GlobalSettings.Instance.Certificates.Add(vm.Certificate);
                    }
                }

                MessagingCenter.Send(this, MessageTypes.ShowOverview, vm.Certificate);
            }
        }
    }

    async public void ButtonClicked_ShowOverview(object sender, EventArgs e)
    {
        if (BindingContext is CertificateShellViewModel vm)
        {

            var action = await BelsaBex.Utilities.Helper.GenerateCertificate(vm.Certificate);

            if (action)
            {
                var cert = GlobalSettings.Instance.Certificates.Where(x => x.JobNo == vm.Certificate.JobNo).FirstOrDefault();

                if (cert == null)
                {
                    if (string.IsNullOrEmpty(vm.Certificate.id))
                        vm.Certificate.id = Guid.NewGuid().ToString();

                    // Unlike the production path, this path marks the certificate for sync and
                    // saves it through the view model before adding it to the global list, with no
                    // WebApi call.
                    vm.Certificate.MarkForSync();

                    await vm.SaveOrUpdateAsync();

                    GlobalSettings.Instance.Certificates.Add(vm.Certificate);
                }

                MessagingCenter.Send(this, MessageTypes.ShowOverview, vm.Certificate);
            }
        }
    }

    async public void ButtonClicked_DeleteCertificate(object sender, EventArgs e)
    {
        if (BindingContext is CertificateShellViewModel vm)
        {
           
            var files = await Helper.FindFileAsync(vm.Certificate);

            // The user is asked only when files are found, and declining keeps them; either way
            // OpenDocOverview is sent and the view moves to the CertificateView route.
            if (files.Count > 0 &&
                await Shell.Current.DisplayAlert("Dokumente löschen!", $"Sollen die " + files.Count + " Dokumente gelöscht werden?",
                "Ja!", "Nein"))
            {
                foreach (var file in files)
                    FileSystem.Current.DeleteFile(file);
            }

            MessagingCenter.Send(this, MessageTypes.OpenDocOverview, vm.Certificate);

            await Shell.Current.GoToAsync("//CertificateView");
        }
    }

    async public void ButtonChanged_Delete(object sender, EventArgs e)
    {
        // One handler serves two kinds of button: a document parameter removes that document, and
        // a string parameter names a board designation to remove.
        if (sender is Button button && button.CommandParameter is document doc)
        {
            if (BindingContext is CertificateShellViewModel vm)
            {
                vm.Certificate.documents.Remove(doc);

                // The document list is saved before the file lookup, so the removal persists even
                // if the user keeps the file.
                await vm.SaveOrUpdateAsync();

                var files = await Helper.FindFileAsync(vm.Certificate, doc);

                // A file is offered for deletion only when exactly one matching file is found.
                if (files.Count == 1 &&
                    await Shell.Current.DisplayAlert("Dokumente löschen!", $"Soll die " + files[0].Identifier + " gelöscht werden?",
                    "Ja!", "Nein"))
                {
                    FileSystem.Current.DeleteFile(files[0].Identifier);
                }

                DisplayDocumentsInDeletion(vm.Certificate.documents);
            }
        }
        else if (sender is Button _button && _button.CommandParameter is string action)
        {
            if (BindingContext is CertificateShellViewModel vm && BoardList.ItemsSource is List<string> boardList)
            {
                var obj = vm.Certificate.BoardList.Where(x => x.designation == action).FirstOrDefault();
                if (obj != null)
                {
                    vm.Certificate.BoardList.Remove(obj);;
                }
                // BoardListCSV is refreshed whether or not a board matched, which keeps it in step
                // with BoardList.
                vm.Certificate.BoardListCSV = vm.Certificate.BoardList_CSV;
            }
        }
    }

    void DocList_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (BindingContext is CertificateShellViewModel vm && DocList.SelectedItem is document doc)
        {
            // Only preview with the first selected item
            var stream = Helper.GetDocument(vm.Certificate, doc);

            if(stream != null)
                Pdfpreview.Source = Pdfpreview.CreatePdfPreviewSource(((MemoryStream)stream).ToArray());

            // Clearing the selection lets a second tap on the same document raise the event again;
            // the resulting null selection fails the document check above.
            DocList.SelectedItem = null;
        }
    }

    void DisplayDocumentsInDeletion(List<BelsaBex.Models.document> documents)
    {
        // Replaces the untouched list with DocList, which then shows only documents whose DeleteMe
        // is "Yes".
        DocListUntouched.IsVisible = false;
        DocList.IsVisible = true;
        DocList.ItemsSource = documents.Where(x => x.DeleteMe == "Yes").ToList();
    }
}
