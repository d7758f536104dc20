/*
 * Describes one row of an emergency lighting schedule stored through SQLite, with a link to one
 * result per certificate. Header rows and rows with HideClause set share one style: bold, grey,
 * one column span and floodfill shown. Other rows show their controls. result stays null until
 * CreateResult or LoadResult runs.
 */
using System;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using BelsaBex.Enums;
using BelsaBex.Helpers;
using SQLite;
using BelsaBex.ViewModels;
using AutoMapper;
using BelsaBex.Models;

namespace IxsaNia.Models
{
    public class EmergencyLightingScheduleItem : base_model
    {
        public bool HideClause { get; set; }

        public string ClauseNumber { get; set; }

        public string Recommendations { get; set; }

        public string EngineerFunction { get; set; }

        public int DisplayOrder { get; set; }

        public CertificateType CertificateType { get; set; }
        
        public IxsaNia.Enums.EmergencyLightingScheduleType EmergencyLightingDeviationType { get; set; }

        public bool IsHeader { get; set; }


        /// <summary>
        /// [Ignore] keeps these computed display values and the result link out of the SQLite
        /// table.
        /// </summary>
        [Ignore]
        public FontAttributes FontAttributes => (IsHeader || HideClause) ? FontAttributes.Bold : FontAttributes.None;

        [Ignore]
        public bool NotHideClause => !HideClause;

        [Ignore]
        public EmergencyLightingScheduleResult result { get; set; }

        [Ignore]
        public bool HideControls => (!IsHeader && !HideClause);

        [Ignore]
        public Color BGColor => (IsHeader || HideClause) ? Color.FromArgb("#C0C0C0") : Color.FromArgb("#E9EEF5");

        [Ignore]
        public int ColSpan => (IsHeader || HideClause) ? 1 : 2;

        [Ignore]
        public bool ShowFloodfill => (IsHeader || HideClause);

        /// <summary>
        /// Builds a blank result with Unknown type and an empty outcome, links it to this item's
        /// id, and saves it at once.
        /// </summary>
        public void CreateResult(int certificate_id)
        {
            result = new EmergencyLightingScheduleResult();
            result.CertificateId = certificate_id;
            result.Outcome = "";
            result.EmergencyLightingScheduleId = id;
            result.Type = Enums.EmergencyLightingScheduleType.Unknown;
            result.Save(true, true);
        }

        public void LoadResult(int certificate_id)
        {
            // If several results match this certificate and item, the last one returned is kept;
            // if none match, result becomes null.
            result = AppSettings.Database.Table<IxsaNia.Models.EmergencyLightingScheduleResult>().Where(e => e.CertificateId == certificate_id && e.EmergencyLightingScheduleId == this.id).LastOrDefault();
        }
    }
}
