/*
 * Represents a deviation recorded on an emergency lighting certificate. A deviation is either
 * standalone or tied to a schedule checklist item through EmergencyLightingScheduleResultId, where
 * zero means it is not tied. The ignored properties are view helpers: a tied deviation keeps its
 * clause fixed and cannot be deleted. Its selectable types come from the linked schedule item's
 * EngineerFunction letters rather than the full ListHelper.DeviationTypes list. TypeStr converts
 * between the enum and the strings shown in the picker.
 */
using BelsaBex.Controls;
using IxsaNia.Enums;
using BelsaBex.Models;
using System.ComponentModel;
using BelsaBex.Helpers;
using System.Text.Json.Serialization;
using AutoMapper.Configuration.Annotations;
using BelsaBex.Views.Generic;

namespace IxsaNia.Models;

public class EmergencyLightingDeviation : base_model, INotifyPropertyChanged
{
    public EmergencyLightingScheduleType Type { get; set; }
    public string ClauseNumber { get; set; }
    public string Details { get; set; }
    public int CertificateId { get; set; }
    public int EmergencyLightingScheduleResultId { get; set; }

    [Ignore]
    public bool ShowDelete {
        get
        {
            return EmergencyLightingScheduleResultId == 0;
        }
    }

    [Ignore]

    public string TypeStr
    {
        get {
          // The None value is shown as an empty string so the picker starts with no selection.
          if(Type == EmergencyLightingScheduleType.None)
            {
                return "";
            }
            return Type.ToString();
        }
        set
        {
            if (value != TypeStr)
            {
                // Strings other than the three names leave Type unchanged, but the change
                // notification below is still raised.
                if(value == "Design")
                {
                    Type = EmergencyLightingScheduleType.Design;
                }
                else if (value == "Installation")
                {
                    Type = EmergencyLightingScheduleType.Installation;
                }
                else if (value == "Verification")
                {
                    Type = EmergencyLightingScheduleType.Verification;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TypeStr"));
            }
        }
    }

    [Ignore]
    public bool ClauseEnabled
    {
        get
        {
            return EmergencyLightingScheduleResultId == 0;
        }
    }

    [Ignore]
    public bool ClauseReadonly
    {
        get
        {
            return EmergencyLightingScheduleResultId != 0;
        }
    }

    /// <summary>
    /// Redeclared with new, and the class relists INotifyPropertyChanged, so bindings that go
    /// through the interface receive the events raised here.
    /// </summary>
    public new event PropertyChangedEventHandler PropertyChanged;

    [Ignore]
    public List<string> TypeList
    {
        get
        {
            // Here EmergencyLightingScheduleResultId is matched against schedule item ids; e.g.
            // EngineerFunction "DV" yields Design and Verification, while "I" yields only
            // Installation, which makes NoOptions true.
            if(EmergencyLightingScheduleResultId > 0)
            {
                var scheduleItem = CertificateShell.Instance.ViewModel.Certificate.EmergencyLightingSchedule.Where(e => e.id == EmergencyLightingScheduleResultId).FirstOrDefault();
                var list = new List<string>();
                if (scheduleItem.EngineerFunction.Contains("D"))
                {
                    list.Add("Design");
                }
                if (scheduleItem.EngineerFunction.Contains("I"))
                {
                    list.Add("Installation");
                }
                if (scheduleItem.EngineerFunction.Contains("V"))
                {
                    list.Add("Verification");
                }
                return list;
            }
            else
            {
                return ListHelper.DeviationTypes;

            }
        }
    }
    [Ignore]
    public bool NoOptions
    {
        get
        {
            return TypeList.Count == 1;
        }
    }
}
