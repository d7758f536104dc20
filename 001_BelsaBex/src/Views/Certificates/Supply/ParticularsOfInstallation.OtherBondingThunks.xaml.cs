/*
 * Static helpers read and write a SupplyCharacteristicsViewModel's Supply text values OtherSpecify
 * and OtherResistance. Each setter does nothing when the view model or its Supply is null, and
 * other helpers return the view model or its Supply as an object.
 */
#pragma warning disable
namespace BelsaBex.Views.Certificates.Supply;

using CommunityToolkit.Maui.Behaviors;
using BelsaBex.ViewModels.Certificate;
using BelsaBex.Controls;

public partial class ParticularsOfInstallation : ContentView, ISliderView
{
	static void dxd(global::BelsaBex.ViewModels.Certificate.SupplyCharacteristicsViewModel arg0,global::System.String arg1)
	{
		var supply = arg0?.Supply;
		if (supply != null)
		{
			supply.OtherSpecify = arg1;
		}
	}
	static global::System.Object dxe(global::BelsaBex.ViewModels.Certificate.SupplyCharacteristicsViewModel arg0)
	{
		return arg0;
	}
	static global::System.Object dxf(global::BelsaBex.ViewModels.Certificate.SupplyCharacteristicsViewModel arg0)
	{
		// arg0 must be non-null here, since it is read without a null check; the returned Supply
		// may still be null.
		return arg0.Supply;
	}
	static (global::System.String, global::System.Boolean) dxg(global::BelsaBex.ViewModels.Certificate.SupplyCharacteristicsViewModel arg0)
	{
		var supply = arg0?.Supply;
		if (supply != null)
		{
			return (supply.OtherResistance, true);
		}
		// With no Supply, the default tuple (null, false) reports that no value was read.
		return default;
	}
	static void dxh(global::BelsaBex.ViewModels.Certificate.SupplyCharacteristicsViewModel arg0,global::System.String arg1)
	{
		var supply = arg0?.Supply;
		if (supply != null)
		{
			supply.OtherResistance = arg1;
		}
	}
	static global::System.Object dxi(global::BelsaBex.ViewModels.Certificate.SupplyCharacteristicsViewModel arg0)
	{
		return arg0;
	}
	static global::System.Object dxj(global::BelsaBex.ViewModels.Certificate.SupplyCharacteristicsViewModel arg0)
	{
		return arg0.Supply;
	}
}
