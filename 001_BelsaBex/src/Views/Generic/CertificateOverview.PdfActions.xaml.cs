/*
 * Handles the certificate overview's PDF actions: deleting documents marked with DeleteMe "Yes"
 * and generating a circuit PDF for one chosen board. Both read the certificate through the shared
 * CertificateShell.Instance view model. Deletion needs a confirmation and the Android storage
 * permission check, then removes each file from disk and from the documents collection and calls
 * its Delete before refreshing the has-documents state. PDF creation is guarded by the CreatingPDF
 * flag, saves the certificate, picks a board by designation and passes it to MakeCircuitPdf.
 */
namespace BelsaBex.Views.Generic;

using BelsaBex;
using BelsaBex.Controls;
using BelsaBex.Models;
using System.Collections.Generic;

public partial class CertificateOverview : ContentView, ISliderView
{
    //=================================================
    async public void DeleteSelectedPDFs()
    {
        var list = CertificateShell.Instance?.ViewModel.Certificate?.documents.Where(x => x.DeleteMe == "Yes").ToList();
        // A null list makes this comparison false, so the method goes on and the null case is
        // handled by the check before the loop.
        if (list?.Count == 0)
        {
            await App.Instance.DisplayAlert("Error", "You must select at least 1 PDF to delete", "OK");
            return;
        }
        if (!await CertificateOverview.CheckAndroidStoragePermission())
            return;
        try
        {
            bool okay = await App.Instance.DisplayAlert("Delete PDFs", "This cannot be undone, are you sure?", "Yes", "Cancel");
            if (okay)
            {
                if (list != null && list.Count > 0)
                {
                    foreach (var doc in list)
                    {
                        // A missing file is skipped, but the document is still removed from the
                        // collection and deleted.
                        if ( System.IO.File.Exists(doc.uri))
                        {
                            System.IO.File.Delete(doc.uri);
                        }
                        if (CertificateShell.Instance != null &&
                            CertificateShell.Instance.ViewModel.Certificate != null &&
                            CertificateShell.Instance.ViewModel.Certificate.documents != null)
                        {
                            CertificateShell.Instance.ViewModel.Certificate.documents.Remove(doc);
                        }
                        doc.Delete(true);
                    }
                    // The marked documents are gone, so the delete button hides again.
                    CertificateShell.Instance?.ViewModel.UpdateHasDocuments();
                }
            }
        }
        catch (Exception ex)
        {
            // An exception stops the loop, so documents deleted before it stay deleted.
            Helpers.LogManager.AddError(ex);
            await App.Instance.DisplayAlert("Error", $"Error deleting PDF files", "OK");
        }
    }

    //=================================================
    public async void CreateCircuitPDF()
    {
        // Blocks a second run while the awaits below are still pending.
        if (CreatingPDF)
            return;
        CreatingPDF = true;
        if ((CertificateShell.Instance?.ViewModel.Certificate?.id ?? 0) != 0)
        {
            CertificateShell.Instance?.SaveCertificate(false);
            var designationList = CertificateShell.Instance?.ViewModel.Certificate?.boards.Select(x => x.designation);
            if (designationList != null)
            {
                List<string> designations = designationList.ToList();
                string action = "";
                // With a single board, for example "DB1", it is used directly and no picker is
                // shown.
                if (designations.Count == 1)
                {
                    action = designations[0];
                }
                else
                {
                    action = await App.Instance.OpenPickerForResponse("Please select a board", designations, true);
                }
                // If several boards share a designation, the first match is used. A response that
                // matches no designation produces no PDF.
                var board = CertificateShell.Instance?.ViewModel.Certificate?.boards.FirstOrDefault(x => x.designation == action);
                if (board != null)
                {
                    await this.MakeCircuitPdf(board);
                }
            }
        }
        CreatingPDF = false;
    }
}
