/*
 * Identifies device models by name, and code elsewhere can compare against these names. No member
 * has an explicit number except the final alias, so values run 0, 1, 2 and so on in declaration
 * order. The trailing alias shares the value of NautizX8. A value of 1 therefore stands for both
 * names, so converting it back to a name can yield either one.
 */
using System;

using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Views.InputMethods;
using Android.Media;
using Android.Support.V4.App;
using Android.Text;
using Android.Widget;

using MIRITIA.Core;
using MIRITIA.CoreAndroid;
using Uri = Android.Net.Uri;

namespace MIRITIA.CoreAndroid
{
    public enum ControllerModel
    {
        /// <summary>
        /// First member, so it is 0 and is the value of a default or uninitialized ControllerModel.
        /// </summary>
        AndroidDevie,
        NautizX8,
        GeoTabPro,
        AlgizRT7,
        Getac_Z700,
        Samsung_TabActive1,
        Mesa2,
        ZeniusX,
        Panasonic_FZB2D,
        Zenius800,
        HowayGIS_HC1,
        Mesa3,
        Panasonic_FZA2A,
        Spot20,
        Allegro3,
        NautizX6,
        // Models other parts test for; new members keep the numbers above unchanged.
        G7,
        G9,
        G10,
        NMGroup,
        TDS_NMGroup,
        TDS_RMGroup,
        ZCADGroup,
        Allegro,
        NetPad,
        PowerPad,
        ControllerModelMC40,
        ControllerModelMC65,
        RockS80,
        Huxin8,
        Wet360C,
        Supavo,
        PowerSoak115C,
        F5DLT,
        Cenon,
        SmallScreen,
        /// <summary>
        /// Last implicitly numbered member, 36. The alias after it neither takes nor shifts a
        /// number.
        /// </summary>
        SmallScreenRugged,
        // The Nautiz X8 carrying the long-range Bluetooth radio in its expansion slot.
        NautizX8BTLR = NautizX8,
    };
}
