/*
 * Adds a settable Designation string to the DistributionBoard view, as one part of a partial class
 * that implements ISliderView.
 */
using AutoMapper.Configuration.Annotations;
using Microsoft.Maui.Controls.Shapes;
using BelsaBex.Controls;
using BelsaBex.Models;
using static BelsaBex.Resources.Languages.Resources;
using static BelsaBex.Utils.Enums.BoardEnums;

namespace BelsaBex.Views.Certificates.Boards;


public partial class DistributionBoard : ContentView, ISliderView
{



    public string Designation { get; set; }



}
