/*
 * Maps a schedule item's result to one of the base64 PDF templates and decodes it into a readable
 * memory stream.
 */
using BelsaBex.Models;
using System;

namespace BelsaBex.Helpers
{
    /// <summary>
    /// Custom class to help with PDF functions
    /// </summary>
    public class PdfHelp
    {
        /// <summary>
        /// Takes in a schedule item and converts the base 64 template matching its result to a PDF stream
        /// </summary>
        public MemoryStream ScheduleResultSolver(schedule_item schedule)
        {
            // Stays null when the result value matches none of the branches below, which leads to
            // the null return.
            byte[] memory = null;

            // A missing result object is handled the same way as NotApplicable; both of these and
            // the NA value decode PDFTemplates.NA. X and Note are the only results read from
            // PDFTemplates_18_2.
            if (schedule.result == null || schedule.result.result == ScheduleResult.NotApplicable)
                memory = Convert.FromBase64String(PDFTemplates.NA);
            else if (schedule.result.result == ScheduleResult.C1)
                memory = Convert.FromBase64String(PDFTemplates.C1);
            else if (schedule.result.result == ScheduleResult.C2)
                memory = Convert.FromBase64String(PDFTemplates.C2);
            else if (schedule.result.result == ScheduleResult.C3)
                memory = Convert.FromBase64String(PDFTemplates.C3);
            else if (schedule.result.result == ScheduleResult.Fail)
                memory = Convert.FromBase64String(PDFTemplates.Fail);
            else if (schedule.result.result == ScheduleResult.FI)
                memory = Convert.FromBase64String(PDFTemplates.FI);
            else if (schedule.result.result == ScheduleResult.LIM)
                memory = Convert.FromBase64String(PDFTemplates.LIM);
            else if (schedule.result.result == ScheduleResult.NA)
                memory = Convert.FromBase64String(PDFTemplates.NA);
            else if (schedule.result.result == ScheduleResult.NV)
                memory = Convert.FromBase64String(PDFTemplates.NV);
            else if (schedule.result.result == ScheduleResult.Pass)
                memory = Convert.FromBase64String(PDFTemplates.Pass);
            else if (schedule.result.result == ScheduleResult.X)
                memory = Convert.FromBase64String(PDFTemplates_18_2.X);
            else if (schedule.result.result == ScheduleResult.Note)
                memory = Convert.FromBase64String(PDFTemplates_18_2.Note);

            // Callers get null rather than an empty stream when no template matched, so they must
            // check before reading.
            if (memory == null)
                return null;

            // The stream wraps the decoded bytes at position 0, ready to be read.
            return new MemoryStream(memory);
        }
    }
}
