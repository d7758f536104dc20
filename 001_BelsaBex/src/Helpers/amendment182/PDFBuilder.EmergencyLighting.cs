/*
 * Fills emergency lighting certificate PDF templates with a certificate's data and returns each
 * result, filled or blank, as an in-memory stream. Each builder loads a template into the shared
 * document field, resets the shared text brush, font and PageNo, and then calls section helpers
 * that draw onto whichever document that field holds at the moment, positioned through the shared
 * slo layout values. The four-part certificate runs this cycle once per template, saves each part
 * into a stream and appends it to one combined document, which then gets the final headers,
 * watermark and compression. Blank variants place only section headings at fixed vertical
 * positions.
 */
using Microsoft.Maui.Controls;
using IxsaNia.Enums;
using IxsaNia.Models;
using IxsaNia;
using BelsaBex.Models;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;


namespace BelsaBex.Helpers.amendment182
{
    public partial class PDFBuilder
    {
        #region Emergency Lighting Certification

        /// <summary>
        /// Builds the four-part certificate (completion, design, installation and verification)
        /// from templates EML_1 to EML_4 and returns the merged, compressed PDF. The order of steps
        /// inside each part matters: the sections draw first, then stored continuation text is
        /// flushed, then headers are stamped, and only then is the part saved and appended.
        /// </summary>
        public async Task<MemoryStream> CreateEML(BelsaBex.Models.certificate certificate)
        {
            // Collects the saved parts in order; it becomes the output document only after the
            // fourth part has been appended.
            PdfFixedDocument MainDocument = new();

#region HTP Document
            var file = await TemplateManager.GetFile($"EML_1.pdf");

            // The section helpers write through the shared document field, so assigning it here
            // redirects every following draw call to this template.
            document = new PdfFixedDocument(file);
            file.Dispose();

            // Brush, font and PageNo are reset for every part because they are shared fields that
            // the previous part may have left changed.
            totalPages = document.Pages.Count;
            sao.Brush = brush;
            sao.Font = this.helvetica;
	
            PageNo = 0;

            // Section numbers run on across the parts, 1 to 7 here, then 8 to 13, 14 to 19 and 20
            // to 26, matching the index values passed to the client and installation helpers.
            ELDetailsOfTheClient(certificate, 1);
            ELDetailsOfInstallation(certificate, 2, false, 0, "Extent of the installation covered by this certificate");
            // The first part takes every deviation without filtering, while the later parts keep
            // only the deviations of their own schedule type.
            await ELDeviations("4. Deviations from standards", certificate.deviations.ToList());
            ELRelatedReferenceDocuments(certificate);
            ELNextInspection(certificate);
            ELDeclaration("7. Declaration of conformity".ToUpper(), certificate.eng_inspection1, certificate.inspection1_date, certificate.eng_inspection2, certificate.inspection2_date);

            ELDetailsOfContractor("", certificate.con_inspection, EmergencyLightingScheduleType.Generic);

            // Recounted after the sections are drawn, so the value reflects this part as it stands
            // before its continuation text is written.
            totalPages = document.Pages.Count;

            // Writes each entry that the section helpers stored in StoredAdditionalText to a
            // continuation page, with the dictionary key passed alongside the text.
            foreach (string key in StoredAdditionalText.Keys)
            {
                AddStringToConinuationPage(StoredAdditionalText[key], key);
            }
            // Cleared after every flush so that text stored for this part is not written again
            // into the next part's template.
            StoredAdditionalText.Clear();

            // Headers are stamped after continuation text has been written, so any pages it added
            // also get them.
            PageHeaders("Emergency Lighting Completion Certificate".ToUpper(), "For Large New Installations", certificate.job_no, certificate, customBrush);


            // The part is saved into its own stream and appended to MainDocument; the stream is
            // disposed once AppendFile has consumed it.
            MemoryStream stream1 = new MemoryStream();
            document.Save(stream1);
            MainDocument.AppendFile(stream1);
            stream1.Dispose();





            var memF = await TemplateManager.GetFile($"EML_2.pdf");

            document = new PdfFixedDocument(memF);

            memF.Dispose();
            totalPages = document.Pages.Count;
            sao.Brush = brush;
            sao.Font = this.helvetica;
            PageNo = 0;

            // Design part: its sections are numbered 8 to 13, and only deviations typed Design are
            // passed to it.
            ELDetailsOfTheClient(certificate, 8);
            ELDetailsOfInstallation(certificate, 9, false, -2, "Extent of the installation covered by this design declaration");
            // The numeric arguments are layout values that differ for each checklist, and the
            // boolean flag varies between parts.
            ELChecklist("11. Design declaration of conformity".ToUpper(), certificate.EmergencyLightingDesignSchedule.ToList(), 9.45, 197, 177, true);
            await ELDeviations("12. Deviations from standards".ToUpper(), certificate.deviations.Where(e => e.Type == EmergencyLightingScheduleType.Design).ToList(), 30, true, 305, 294);
            ELDeclaration("13. Declaration for the design".ToUpper(), certificate.eng_design1, certificate.design1_date, certificate.eng_design2, certificate.design2_date, 47);
            // The design, installation and verification parts pass their own contractor and logo
            // bytes, whereas the first part passes none.
            ELDetailsOfContractor("", certificate.con_design1, EmergencyLightingScheduleType.Design, certificate.logo_design1_bytes);

            totalPages = document.Pages.Count;

            foreach (string key in StoredAdditionalText.Keys)
            {
                AddStringToConinuationPage(StoredAdditionalText[key], key);
            }
            StoredAdditionalText.Clear();

            PageHeaders("Emergency Lighting Design Declaration".ToUpper(), "For Large New Installations", certificate.job_no, certificate, customBrush);


            MemoryStream stream2 = new MemoryStream();
            document.Save(stream2);
            MainDocument.AppendFile(stream2);
            stream2.Dispose();



            memF = await TemplateManager.GetFile($"EML_3.pdf");

            document = new PdfFixedDocument(memF);

            memF.Dispose();
            totalPages = document.Pages.Count;
            sao.Brush = brush;
            sao.Font = this.helvetica;
            PageNo = 0;

            // Installation part, sections 14 to 19, with deviations filtered to the Installation
            // type.
            ELDetailsOfTheClient(certificate, 14);
            ELDetailsOfInstallation(certificate, 15, false, -2, "Extent of the installation covered by this installation declaration");
            ELChecklist("17. Installation declaration of conformity".ToUpper(), certificate.EmergencyLightingInstallationSchedule.ToList(), 18.7, 197, 178, false);
            await ELDeviations("18. Deviations from standards".ToUpper(), certificate.deviations.Where(e => e.Type == EmergencyLightingScheduleType.Installation).ToList(), 45, true, 290, 278);
            ELDeclaration("19. Declaration for the installation".ToUpper(), certificate.eng_construction, certificate.construction_date, certificate.eng_construction2, certificate.construction2_date, 47);
            ELDetailsOfContractor("", certificate.con_construction, EmergencyLightingScheduleType.Installation, certificate.logo_construction_bytes);

            totalPages = document.Pages.Count;

            foreach (string key in StoredAdditionalText.Keys)
            {
                AddStringToConinuationPage(StoredAdditionalText[key], key);
            }
            StoredAdditionalText.Clear();

            PageHeaders("Emergency Lighting Installation Declaration".ToUpper(), "For Large New Installations", certificate.job_no, certificate, customBrush);


            MemoryStream stream3 = new MemoryStream();
            document.Save(stream3);
            MainDocument.AppendFile(stream3);
            stream3.Dispose();


            memF = await TemplateManager.GetFile($"EML_4.pdf");

            document = new PdfFixedDocument(memF);

            memF.Dispose();
            totalPages = document.Pages.Count;
            sao.Brush = brush;
            sao.Font = this.helvetica;
            PageNo = 0;

            // Verification part, sections 20 to 26; only this part also draws the test instrument
            // serial numbers and the associated images page.
            ELDetailsOfTheClient(certificate, 20);
            ELDetailsOfInstallation(certificate, 21, false, -2, "Extent of the installation covered by this verification declaration");
            ELChecklist("23. Verification declaration of conformity".ToUpper(), certificate.EmergencyLightingVerificationSchedule.ToList(), 11.5, 196, 172, true);
            DrawSectionHeader("24. TEST INSTRUMENTS (serial numbers)", ELX, 530, ELFullWidth + 1);
            // Both serial numbers share Y 558 and width 227; only X changes between the
            // multifunction value at 74 and the resistance value at 337.
            slo.X = 74;
            slo.Y = 558;
            slo.Width = 227;
            DrawString(certificate.certificate_details.serial_multifunction);
            slo.X = 337;
            DrawString(certificate.certificate_details.serial_resistance);
            await ELDeviations("25. Deviations from standards".ToUpper(), certificate.deviations.Where(e => e.Type == EmergencyLightingScheduleType.Verification).ToList(), 30, true, 304, 294);
            ELDeclaration("26. Declaration for the verification".ToUpper(), certificate.eng_verification1, certificate.verification1_date, certificate.eng_verification2, certificate.verification2_date, 47);
            ELDetailsOfContractor("", certificate.con_verification, EmergencyLightingScheduleType.Verification, certificate.logo_verification_bytes);

            totalPages = document.Pages.Count;

            foreach (string key in StoredAdditionalText.Keys)
            {
                AddStringToConinuationPage(StoredAdditionalText[key], key);
            }
            // The associated images page is drawn here, after continuation text and before the
            // headers, so the headers pass covers it as well.
            await DrawAssociatedImagesPage(0, customBrush, certificate);
            PageHeaders("Emergency Lighting Verification Declaration".ToUpper(), "For Large New Installations", certificate.job_no, certificate, customBrush);


            MemoryStream stream4 = new MemoryStream();
            document.Save(stream4);
            MainDocument.AppendFile(stream4);
            stream4.Dispose();



            // From here on document points at the merged output, so the header, watermark and
            // compression passes below act on every appended page.
            document = MainDocument;
            totalPages = document.Pages.Count;
            // A second header pass over the whole merged document, with empty titles and its own
            // flag set, applied after the per-part headers.
            PageHeaders("", "", "", certificate, customBrush, true, false, true);

            // The comparison is case-insensitive; any watermark text other than "no watermark" is
            // drawn.
            if (Watermark.ToLower() != "no watermark")
            {
                DrawWaterMark(this.Watermark);
            }

            // Every page's graphics are compressed and closed before the final save, which passes
            // true as its second argument.
            for (int x = 0; x < document.Pages.Count(); x++)
            {
                PdfPage page = document.Pages[x];
                page.Graphics.CompressAndClose();
            }

            MemoryStream stream = new MemoryStream();
            document.Save(stream, true);
            return stream;
#endregion
        }

        /// <summary>
        /// Produces the same four-part layout as CreateEML but with empty sections: only client and
        /// installation details and the section headings are drawn. No continuation text, image
        /// pages or watermark are added here.
        /// </summary>
        public async Task<MemoryStream> CreateBlankEML(BelsaBex.Models.certificate certificate)
        {
            PdfFixedDocument MainDocument = new();

#region HTP Document
            var file = await TemplateManager.GetFile($"EML_1.pdf");

            document = new PdfFixedDocument(file);
            file.Dispose();

            totalPages = document.Pages.Count;
            sao.Brush = brush;
            sao.Font = this.helvetica;

            PageNo = 0;

            ELDetailsOfTheClient(certificate, 1);
            // Passing true selects the blank form of the installation details section, which the
            // filled builder calls with false.
            ELDetailsOfInstallation(certificate, 2, true, 0, "Extent of the installation covered by this certificate");
            // Each heading's Y value is fixed for its template; the small width additions vary
            // from heading to heading.
            DrawSectionHeader("4. Deviations from standards".ToUpper(), ELX, 277, ELFullWidth+0.5);
            DrawSectionHeader("5. Related reference documents".ToUpper(), ELX, 400, ELFullWidth);
            DrawSectionHeader("6. Next inspection".ToUpper(), ELX, 556, ELFullWidth);
            DrawSectionHeader("7. Declaration of conformity".ToUpper(), ELX, 602, ELFullWidth);


            PageHeaders("Emergency Lighting Completion Certificate".ToUpper(), "For Large New Installations", certificate.job_no, certificate, customBrush);


            MemoryStream stream1 = new MemoryStream();
            document.Save(stream1);
            MainDocument.AppendFile(stream1);
            stream1.Dispose();
            var memF = await TemplateManager.GetFile($"EML_2.pdf");

            document = new PdfFixedDocument(memF);

            memF.Dispose();
            totalPages = document.Pages.Count;
            sao.Brush = brush;
            sao.Font = this.helvetica;
            PageNo = 0;

            ELDetailsOfTheClient(certificate, 8);
            // Unlike the filled design part, which passes -2 for this argument, the blank parts
            // pass 0.
            ELDetailsOfInstallation(certificate, 9, true, 0, "Extent of the installation covered by this design declaration");
            DrawSectionHeader("11. Design declaration of conformity".ToUpper(), ELX, 273, ELFullWidth + 1);
            DrawSectionHeader("12. Deviations from standards".ToUpper(), ELX, 582, ELFullWidth + 0.5);
            DrawSectionHeader("13. Declaration for the design".ToUpper(), ELX, 649, ELFullWidth);


            PageHeaders("Emergency Lighting Design Declaration".ToUpper(), "For Large New Installations", certificate.job_no, certificate, customBrush);


            MemoryStream stream2 = new MemoryStream();
            document.Save(stream2);
            MainDocument.AppendFile(stream2);
            stream2.Dispose();



            memF = await TemplateManager.GetFile($"EML_3.pdf");

            document = new PdfFixedDocument(memF);

            memF.Dispose();
            totalPages = document.Pages.Count;
            sao.Brush = brush;
            sao.Font = this.helvetica;
            PageNo = 0;

            ELDetailsOfTheClient(certificate, 14);
            ELDetailsOfInstallation(certificate, 15, true, 0, "Extent of the installation covered by this installation declaration");
            DrawSectionHeader("17. Installation declaration of conformity".ToUpper(), ELX, 273, ELFullWidth + 1);
            DrawSectionHeader("18. Deviations from standards".ToUpper(), ELX, 567, ELFullWidth + 0.5);
            DrawSectionHeader("19. Declaration for the installation".ToUpper(), ELX, 649, ELFullWidth);


            PageHeaders("Emergency Lighting Installation Declaration".ToUpper(), "For Large New Installations", certificate.job_no, certificate, customBrush);


            MemoryStream stream3 = new MemoryStream();
            document.Save(stream3);
            MainDocument.AppendFile(stream3);
            stream3.Dispose();


            memF = await TemplateManager.GetFile($"EML_4.pdf");

            document = new PdfFixedDocument(memF);

            memF.Dispose();
            totalPages = document.Pages.Count;
            sao.Brush = brush;
            sao.Font = this.helvetica;
            PageNo = 0;

            ELDetailsOfTheClient(certificate, 20);
            ELDetailsOfInstallation(certificate, 21, true, 0, "Extent of the installation covered by this verification declaration");
            DrawSectionHeader("23. Verification declaration of conformity".ToUpper(), ELX, 272, ELFullWidth + 1);
            DrawSectionHeader("24. TEST INSTRUMENTS (serial numbers)", ELX, 530, ELFullWidth + 1);
            DrawSectionHeader("25. Deviations from standards".ToUpper(), ELX, 581, ELFullWidth + 0.5);
            DrawSectionHeader("26. Declaration for the verification".ToUpper(), ELX, 649, ELFullWidth);
            totalPages = document.Pages.Count;

            PageHeaders("Emergency Lighting Verification Declaration".ToUpper(), "For Large New Installations", certificate.job_no, certificate, customBrush);


            MemoryStream stream4 = new MemoryStream();
            document.Save(stream4);
            MainDocument.AppendFile(stream4);
            stream4.Dispose();



            // The merged document replaces the shared field just before compression, exactly as in
            // the filled builder, but with no merged header pass.
            document = MainDocument;
            totalPages = document.Pages.Count;


            for (int x = 0; x < document.Pages.Count(); x++)
            {
                PdfPage page = document.Pages[x];
                page.Graphics.CompressAndClose();
            }

            MemoryStream stream = new MemoryStream();
            document.Save(stream, true);
            return stream;
#endregion
        }

        #endregion
        #region Emergency Lighting Installation Inspection Test

        /// <summary>
        /// Builds the single-template existing site certificate from EMEX.pdf: sections 1 to 7 on
        /// the first page, then the compliance checklist and recommended actions after PageNo is
        /// advanced.
        /// </summary>
        public async Task<MemoryStream> CreateEMEX(BelsaBex.Models.certificate certificate)
        {

#region HTP Document
            var memFile = await TemplateManager.GetFile($"EMEX.pdf");

            document = new PdfFixedDocument(memFile);
            memFile.Dispose();
            totalPages = document.Pages.Count;
            sao.Brush = brush;
            sao.Font = this.helvetica;

            PageNo = 0;

            ELDetailsOfTheClient(certificate, 1);
            ELDetailsOfInstallation(certificate, 2);
            // The trailing true is passed only by the single-template builders, together with a
            // different size value and zero layout offsets.
            await ELDeviations("4. Deviations from standards", certificate.deviations.ToList(), 72, false, 0, 0, true);
            // The two extra offsets shift the related reference documents section for this
            // template; CreateEMPIR passes different values.
            ELRelatedReferenceDocuments(certificate, -10, -5);
            ELNextInspection(certificate);
            ELDeclaration("7. Declaration of conformity".ToUpper(), certificate.eng_inspection1, certificate.inspection1_date, certificate.eng_inspection2, certificate.inspection2_date);
            ELDetailsOfContractor("", certificate.con_inspection, EmergencyLightingScheduleType.Generic);

            // Incremented between sections, so the checklist and recommended actions are drawn
            // after the counter moves to the next page.
            PageNo++;

            ELChecklist("8. Compliance checklist".ToUpper(), certificate.EmergencyLightingSchedule.ToList(), 16.8);
            // The free-text comments field of the certificate details supplies the recommended
            // action text.
            ELActionRecommended(certificate.certificate_details.comments);

            totalPages = document.Pages.Count;


            foreach (string key in StoredAdditionalText.Keys)
            {
                AddStringToConinuationPage(StoredAdditionalText[key], key);
            }
            await DrawAssociatedImagesPage(0, customBrush, certificate);

            // The extra title passed last adds a second title line to the header of every page of
            // this certificate.
            PageHeaders("Emergency Lighting Existing Site".ToUpper(), "For Verification of Existing Installations", certificate.job_no, certificate, customBrush, true, true, true, "Compliance Certificate".ToUpper());


            // Recounted after continuation and image pages have been added, so the watermark and
            // compression steps see the final page count.
            totalPages = document.Pages.Count;


            if (Watermark.ToLower() != "no watermark")
            {
                DrawWaterMark(this.Watermark);
            }


            for (int x = 0; x < document.Pages.Count(); x++)
            {
                PdfPage page = document.Pages[x];
                page.Graphics.CompressAndClose();
            }
            MemoryStream stream = new MemoryStream();
            document.Save(stream, true);
            return stream;
#endregion
        }

        /// <summary>
        /// Blank EMEX form: it draws the same headings as CreateEMEX at fixed positions across the
        /// two template pages, with no watermark and no continuation pages.
        /// </summary>
        public async Task<MemoryStream> CreateBlankEMEX(BelsaBex.Models.certificate certificate)
        {

#region HTP Document
            var memFile = await TemplateManager.GetFile($"EMEX.pdf");

            document = new PdfFixedDocument(memFile);
            memFile.Dispose();
            totalPages = document.Pages.Count;
            sao.Brush = brush;
            sao.Font = this.helvetica;


            PageNo = 0;

            ELDetailsOfTheClient(certificate, 1);

            // The optional arguments keep their defaults here, while the blank flag is set to
            // true.
            ELDetailsOfInstallation(certificate, 2, true);

            DrawSectionHeader("4. Deviations from standards".ToUpper(), ELX, 277, ELFullWidth + 0.5);
            DrawSectionHeader("5. Related reference documents".ToUpper(), ELX, 390, ELFullWidth);
            DrawSectionHeader("6. Next inspection".ToUpper(), ELX, 556, ELFullWidth);
            DrawSectionHeader("7. Declaration of conformity".ToUpper(), ELX, 602, ELFullWidth);
           
            // Advanced at the same place as in CreateEMEX, so the second-page headings land on the
            // same page as the filled sections.
            PageNo++;


            DrawSectionHeader("8. Compliance checklist".ToUpper(), ELX, 76, ELFullWidth + 1);
            DrawSectionHeader("9. Action recommended or deviation to be reported".ToUpper(), ELX, 722, ELFullWidth);
           


            PageHeaders("Emergency Lighting Existing Site".ToUpper(), "For Verification of Existing Installations", certificate.job_no, certificate, customBrush, true, true, true, "Compliance Certificate".ToUpper());



            // Pages are compressed even though no watermark pass or recount of totalPages precedes
            // this loop.
            for (int x = 0; x < document.Pages.Count(); x++)
            {
                PdfPage page = document.Pages[x];
                page.Graphics.CompressAndClose();
            }
            MemoryStream stream1 = new MemoryStream();
            document.Save(stream1, true);
            return stream1;
#endregion
        }

        #endregion
        #region Emergency Lighting Periodic Inspection & Test

        /// <summary>
        /// Builds the periodic inspection certificate from EMPIR.pdf over three pages: sections 1
        /// to 7, then the system and checklist sections, then general comments.
        /// </summary>
        public async Task<MemoryStream> CreateEMPIR(BelsaBex.Models.certificate certificate)
        {

#region HTP Document
            var memFile = await TemplateManager.GetFile($"EMPIR.pdf");

            document = new PdfFixedDocument(memFile);
            memFile.Dispose();
            totalPages = document.Pages.Count;
            sao.Brush = brush;
            sao.Font = this.helvetica;

            PageNo = 0;

            ELDetailsOfTheClient(certificate, 1); 
            ELDetailsOfInstallation(certificate, 2);
            // This template allows a larger value for the deviations section than EMEX, which
            // passes 72.
            await ELDeviations("4. Deviations from standards", certificate.deviations.ToList(), 150, false, 0, 0, true);
            // The offsets 75 and -3 move the related reference documents section to suit this
            // template's layout.
            ELRelatedReferenceDocuments(certificate,75, -3);
            ELNextInspection(certificate);
            ELDeclaration("7. Certification".ToUpper(), certificate.eng_inspection1, certificate.inspection1_date, certificate.eng_inspection2, certificate.inspection2_date);
            ELDetailsOfContractor("",certificate.con_inspection, EmergencyLightingScheduleType.Generic);

            // Second page holds the system description and the inspection checklist, numbered 8 to
            // 11 in the blank form.
            PageNo++;

            ELSystem(certificate);
            ELChecklist("11. Emergency lighting inspection checklist".ToUpper(), certificate.EmergencyLightingSchedule.ToList(), 18.4, 176, 157, false);

            // Third page is used only for the general comments, which reuse the certificate
            // details comments field.
            PageNo++;

            ELGeneralComments(certificate.certificate_details.comments);

     
            totalPages = document.Pages.Count;


            // Continuation text is written here without the dictionary being cleared afterwards,
            // and the images page follows it.
            foreach (string key in StoredAdditionalText.Keys)
            {
                AddStringToConinuationPage(StoredAdditionalText[key],key);
            }
            await DrawAssociatedImagesPage(0, customBrush, certificate);

            // Headers are drawn after the images page so that they appear on it as well.
            PageHeaders("Emergency Lighting Periodic Inspection".ToUpper(), "For Periodic Inspecting and Testing of Existing Installations", certificate.job_no, certificate, customBrush, true, true, true, "and Testing Certificate".ToUpper());

#endregion
          

            totalPages = document.Pages.Count;


            if (Watermark.ToLower() != "no watermark")
            {
                DrawWaterMark(this.Watermark);
            }


            for (int x = 0; x < document.Pages.Count(); x++)
            {
                PdfPage page = document.Pages[x];
                page.Graphics.CompressAndClose();
            }
            MemoryStream stream = new MemoryStream();
            document.Save(stream, true);
            return stream;
        }

        /// <summary>
        /// Blank EMPIR form: its headings are spread over three pages, matching the PageNo steps
        /// taken by CreateEMPIR.
        /// </summary>
        public async Task<MemoryStream> CreateBlankEMPIR(BelsaBex.Models.certificate certificate)
        {

#region HTP Document
            var memFile = await TemplateManager.GetFile($"EMPIR.pdf");

            document = new PdfFixedDocument(memFile);
            memFile.Dispose();
            totalPages = document.Pages.Count;
            sao.Brush = brush;
            sao.Font = this.helvetica;


            PageNo = 0;

            ELDetailsOfTheClient(certificate, 1);

            ELDetailsOfInstallation(certificate, 2, true);

            DrawSectionHeader("4. Deviations from standards".ToUpper(), ELX, 277, ELFullWidth + 0.5);
            DrawSectionHeader("5. Related reference documents".ToUpper(), ELX, 475, ELFullWidth);
            DrawSectionHeader("6. Next inspection".ToUpper(), ELX, 556, ELFullWidth);
            DrawSectionHeader("7. Certification".ToUpper(), ELX, 602, ELFullWidth);

            PageNo++;

            DrawSectionHeader("8. Purpose of Emergency Lighting".ToUpper(), ELX, 75, ELFullWidth + 1);
            DrawSectionHeader("9. Arrangement of emergency lighting".ToUpper(), ELX, 142, ELFullWidth + 1);
            // This heading is passed as written, without ToUpper, unlike most other headings in
            // this builder.
            DrawSectionHeader("10. CLASSIFICATION OF EMERGENCY LIGHTING (as defined in Annex F of BS 5266-1)", ELX, 189, ELFullWidth + 1);
            DrawSectionHeader("11. Emergency lighting inspection checklist".ToUpper(), ELX, 252, ELFullWidth + 1);
            DrawSectionHeader("12. TEST INSTRUMENTS (serial numbers)", ELX, 756, ELFullWidth + 1);


            // The third page carries only the general comments heading.
            PageNo++;
            DrawSectionHeader("13. General Comments".ToUpper(), ELX, 75, ELFullWidth + 1);



            PageHeaders("Emergency Lighting Periodic Inspection".ToUpper(), "For Periodic Inspecting and Testing of Existing Installations", certificate.job_no, certificate, customBrush, true, true, true, " and Testing Certificate".ToUpper());



            for (int x = 0; x < document.Pages.Count(); x++)
            {
                PdfPage page = document.Pages[x];
                page.Graphics.CompressAndClose();
            }
            MemoryStream stream1 = new MemoryStream();
            document.Save(stream1, true);
            return stream1;
#endregion
        }

        #endregion
        #region Emergency Lighting Certificate Details



        /// <summary>
        /// Draws the numbered client details heading and, when a client is attached, the name plus
        /// up to three address lines at fixed coordinates. The index parameter sets the heading
        /// number, such as 8 for the design part.
        /// </summary>
        void ELDetailsOfTheClient(BelsaBex.Models.certificate certificate, int index = 1)
        {
            // The heading is drawn even when the client is null, so blank forms still show the
            // section.
            DrawSectionHeader($"{index}. Client details".ToUpper(), ELX, 75 , 273.2);

            if (certificate.client != null)
            {

                // Width 225 is set once and remains in force for every later line in this method,
                // because only X and Y change afterwards.
                slo.X = 64;
                slo.Y = 104;
                slo.Width = 225;
                DrawString(certificate.client.name);


                // The address lines start at X 37, to the left of the name at 64, and each
                // following line is placed 10 units lower.
                slo.X = 37;
                slo.Y = 138;
                DrawString(certificate.client.address1);

                slo.Y += 10;

                // The address is reduced to two lines: location holds address2 and address3, txt
                // holds town, county and postcode.
                string location = "";
                string txt = "";
                if (!string.IsNullOrEmpty(certificate.client.address2))
                {
                    location = certificate.client.address2;
                }
                // When address2 is empty the join leaves a leading ", " which is then removed; for
                // example, address2 "" with address3 "Mill Lane" gives ", Mill Lane" and then
                // "Mill Lane".
                if (!string.IsNullOrEmpty(certificate.client.address3))
                {
                    location += ", " + certificate.client.address3;
                    if (location.StartsWith(", "))
                    {
                        location = location.Substring(2);
                    }
                }
                // A null town contributes nothing to the concatenation, so with postcode "AB1" and
                // no county txt becomes ", AB1".
                txt = certificate.client.town;
                if (!string.IsNullOrEmpty(certificate.client.county))
                {
                    txt += ", " + certificate.client.county;
                }
                // The postcode is always appended with its separator, so with town "Leeds" and an
                // empty county the result is "Leeds, AB1".
                txt += ", " + certificate.client.postcode;
                if (string.IsNullOrEmpty(txt))
                {
                    txt = " ";
                }


                // With no address2 or address3 the town line moves up into the location slot, and
                // a single space is drawn in its place; for example, town "Leeds" and postcode
                // "AB1" draw "Leeds, AB1" then " ".
                if (string.IsNullOrEmpty(location))
                {
                    location = txt;
                    txt = " ";
                }


                DrawString(location);
                slo.Y += 10;
                DrawString(txt);
            }
        }

        #endregion
    }
}
