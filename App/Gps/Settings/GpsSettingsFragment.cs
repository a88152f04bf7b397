/*
 * Shows a GNSS receiver's settings as a read-only list of headers and title/value rows inside a
 * fragment. OnCreateView inflates the layout, creates the ColorItemAdapter and connects it to the
 * list view and the empty label. BuildSettingsList reads the receiver, its profile and RTK
 * settings, and builds an ArrayList of InfoItem entries; the finished list is then passed to the
 * UI thread. There, ClearItems and the Items setter swap the list into the adapter and switch
 * between showing the list and the empty label. Small helpers turn numeric radio codes and the RTK
 * message type into display text. BuildSettingsList needs the activity, which is set either by the
 * MainActivity constructor or by OnCreateView.
 */
using System;
using System.Collections;
using Android.Content;
using Android.OS;
using Android.Locations;
using Android.Support.V4.App;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Support.V4.Widget;
using Android.Views;
using Android.App;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views.Animations;
using MIRITIA;
using MIRITIA.Core;
using Zenith_Manager_Android;
using Zenith_Manager_Android.GPS;
using Android.Media;
using Java.Interop;
using Handler = Android.OS.Handler;
using MIRITIA.Instruments.GPS;

namespace App.Gps.Settings {
  /// <summary>
  /// Keeps the views and the adapter from OnCreateView for later calls to BuildSettingsList. The
  /// rows themselves are held only by the adapter.
  /// </summary>
  internal class GpsSettingsFragment : Android.Support.V4.App.Fragment {
    public const string AccentColor = "#509E2F";
    /// <summary>
    /// Holds the layout inflated in OnCreateView and is null until that runs.
    /// </summary>
    public Android.Views.View rootView;
    /// <summary>
    /// Used to build the adapter and to post the finished list to the UI thread. After the
    /// parameterless constructor it stays null until OnCreateView copies in the host activity.
    /// </summary>
    private Android.App.Activity activity;
    private Android.Widget.ListView listView;
    private Android.Widget.TextView emptyLabel;
    /// <summary>
    /// The Items property reads and writes through this adapter, so the property is null-safe
    /// before OnCreateView has created it.
    /// </summary>
    private ColorItemAdapter adapter;

    /// <summary>
    /// Android recreates fragments through a public parameterless constructor; on that path the
    /// activity is filled in later by OnCreateView.
    /// </summary>
    public GpsSettingsFragment() {
    }

    /// <summary>
    /// Stores the host activity so it is available even before the fragment is attached.
    /// </summary>
    public GpsSettingsFragment(Zenith_Manager_Android.MainActivity activity) {
      this.activity = activity;
    }

    /// <summary>
    /// The getter returns null until OnCreateView has created the adapter.
    /// </summary>
    private System.Collections.ArrayList Items {
      get {
        if (this.adapter != null) {
          return this.adapter.Items;
        }
        return null;
      }
      // Assigning null or an empty list hides the list view and shows the empty label; a list with
      // at least one item does the reverse. Before OnCreateView the adapter and the views are
      // null, so the setter does nothing.
      set {
        if (this.adapter != null) {
          this.adapter.Items = value;
          // Makes the attached list view redraw with the new rows.
          this.adapter.NotifyDataSetChanged();
        }
        bool h;
        // Emptiness is judged from the adapter's list after the assignment, so a missing adapter
        // counts as empty.
        if (this.adapter != null && this.adapter.Items != null) {
          h = this.adapter.Items.Count > 0;
        } else {
          h = false;
        }
        var e = h;
        // If either view is missing from the layout, visibility is left as it is.
        if (this.listView != null 
          && this.emptyLabel != null) {
          if (e) {
            this.listView.Visibility = Android.Views.ViewStates.Visible;
            this.emptyLabel.Visibility = Android.Views.ViewStates.Gone;
          }
          else {
            this.listView.Visibility = Android.Views.ViewStates.Gone;
            this.emptyLabel.Visibility = Android.Views.ViewStates.Visible;
          }
        }
      }
    }

    public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container,
      Android.OS.Bundle savedInstanceState) {
      // Covers the parameterless constructor path, where the host activity is only known once the
      // fragment is attached.
      if (this.activity == null) {
        this.activity = this.Activity;
      }
      // The activity is passed as both of the first two arguments. A new adapter is created each
      // time the view is created, and it replaces any earlier one.
      this.adapter = new ColorItemAdapter(
        this.activity, this.activity, 
        ColorItemAdapter.ColorKind.Secondary
      );
      // The view is inflated without being attached to the container, because the fragment manager
      // adds the returned view itself.
      this.rootView = inflater.Inflate(Resource.Layout.Content_Precision, container, false);

      this.listView = this.rootView.FindViewById<Android.Widget.ListView>(Resource.Id.lvRecordPrecision);
      this.emptyLabel = this.rootView.FindViewById<Android.Widget.TextView>(Resource.Id.lblRecordPrecisionEmpty);
      // Both lookups are null-checked here, and the Items setter checks them the same way.
      if (this.listView != null) {
        this.listView.Adapter = this.adapter;
      }
      if (this.emptyLabel != null) {
        // The label's color and text both come from resource strings. The color string is
        // converted with Color.ParseColor.
        this.emptyLabel.SetTextColor(Android.Graphics.Color.ParseColor(ResourceStrings.ReadPrefixedString(2145)));
        this.emptyLabel.Text = ResourceStrings.ReadPrefixedString(2160);
      }
      return this.rootView;
    }

    /// <summary>
    /// Empties the current list in place, then assigns null so that the adapter refreshes and the
    /// empty label appears. BuildSettingsList calls this on the UI thread just before it assigns
    /// the new list.
    /// </summary>
    public void ClearItems() {
      if (this.Items != null) {
        this.Items.Clear();
      }
      this.Items = null;
    }

    /// <summary>
    /// Builds every row in a new local list, in the order the rows are added, and touches the
    /// adapter only at the end, on the UI thread. The list has three parts: a first section with
    /// the rover role, a correction-link section with the link kind and its details, and a receiver
    /// settings section. this.activity must be set before this is called.
    /// </summary>
    public void BuildSettingsList(Zenith_Manager_Android.GPS.GPSReceiver receiver) {
      var arraylistData = new System.Collections.ArrayList();
      var hash_data = new InfoItem {
        Title = ResourceStrings.ReadPrefixedString(2251),
        IsHeader = true
      };
      var added_header = arraylistData.Add(hash_data);

      // Null means the rover role is unknown. The value is kept because the call-sign rows further
      // down check it again.
      var system_gnss_as_rover = receiver.SystemGNSSAsRover;

      hash_data = new InfoItem();
      hash_data.Title = ResourceStrings.ReadPrefixedString(2290);
      // Each of the three states, unknown, true and false, maps to its own resource string.
      if (!system_gnss_as_rover.HasValue) {
        hash_data.Value = ResourceStrings.ReadPrefixedString(2301);
      }
      else if (system_gnss_as_rover.Value) {
        hash_data.Value = ResourceStrings.ReadPrefixedString(13);
      }
      else {
        hash_data.Value = ResourceStrings.ReadPrefixedString(24);
      }
      var added_rover = arraylistData.Add(hash_data);
      // The link kind stays at none for the ZalnolixZenith06 model, so the correction-link detail
      // switch below adds nothing for it even when RTK settings exist.
      var device_kind = Zenith_manager_Android.Profile.RTKDevice.rtkNone;

      // The base header and the link-kind row are added for every model except ZalnolixZenith06.
      if (receiver.ModelID != Zenith_Manager_Android.GPS.GNSSModel.ZalnolixZenith06) {
        hash_data = new InfoItem();
        hash_data.Title = ResourceStrings.ReadPrefixedString(2312);
        hash_data.IsHeader = true;
        var added_base = arraylistData.Add(hash_data);

        hash_data = new InfoItem();
        hash_data.Title = ResourceStrings.ReadPrefixedString(2333);
        // device_kind is read from the receiver only here, and it drives the detail switch below.
        device_kind = receiver.RTKDevice;
        // A link kind outside these five cases leaves the row's value unset, but the row is still
        // added.
        switch (device_kind) {
          case Zenith_manager_Android.Profile.RTKDevice.rtkNone:
            hash_data.Value = ResourceStrings.ReadPrefixedString(2348);
            break;
          case Zenith_manager_Android.Profile.RTKDevice.rtkGPRSInternal:
            hash_data.Value = ResourceStrings.ReadPrefixedString(2357);
            break;
          case Zenith_manager_Android.Profile.RTKDevice.rtkGPRSExternal:
            hash_data.Value = ResourceStrings.ReadPrefixedString(2384);
            break;
          case Zenith_manager_Android.Profile.RTKDevice.rtkRadioInternal:
            hash_data.Value = ResourceStrings.ReadPrefixedString(2411);
            break;
          case Zenith_manager_Android.Profile.RTKDevice.rtkRadioExternal:
            hash_data.Value = ResourceStrings.ReadPrefixedString(2440);
            break;
        }
        var added_device = arraylistData.Add(hash_data);
      }


      // The detail rows need both the profile and its RTK settings. Without them no detail rows
      // are added, although the link-kind row above still is.
      if (receiver.profileGPS != null && receiver.profileGPS.RTKSettings != null) {

        // rtkNone has no case here, so no detail rows follow it.
        switch (device_kind) {
          // The internal GPRS link lists the provider, NTRIP server, mountpoint, network type and
          // message type, plus the optional GPUID pair. The provider and server rows are added
          // even when those objects are null; their value is then left unset.
          case Zenith_manager_Android.Profile.RTKDevice.rtkGPRSInternal:

            if (device_kind == Zenith_manager_Android.Profile.RTKDevice.rtkGPRSInternal) {
              hash_data = new InfoItem();
              hash_data.Title = ResourceStrings.ReadPrefixedString(2469);
              if (receiver.profileGPS.RTKSettings.Provider != null) {
                hash_data.Value = receiver.profileGPS.RTKSettings.Provider.Name;
              }
              arraylistData.Add(hash_data);
            }

            hash_data = new InfoItem();
            hash_data.Title = ResourceStrings.ReadPrefixedString(2488);
            if (receiver.profileGPS.RTKSettings.NTRIPServer != null) {
              hash_data.Value = receiver.profileGPS.RTKSettings.NTRIPServer.Name;
            }
            arraylistData.Add(hash_data);

            hash_data = new InfoItem();
            hash_data.Title = ResourceStrings.ReadPrefixedString(2503);
            hash_data.Value = receiver.profileGPS.RTKSettings.CurrentMountpoint;
            var added_mount = arraylistData.Add(hash_data);

            hash_data = new InfoItem();
            hash_data.Title = ResourceStrings.ReadPrefixedString(2542);
            hash_data.Value = receiver.profileGPS.RTKSettings.NetworkType.ToString();
            var added_network = arraylistData.Add(hash_data);

            hash_data = new InfoItem();
            hash_data.Title = ResourceStrings.ReadPrefixedString(2569);
            hash_data.Value = this.GetMessageTypeText(receiver.profileGPS.RTKSettings.MessageType);
            var added_message = arraylistData.Add(hash_data);

            // The job and user id rows are added only when SendGPUID is set.
            if (receiver.profileGPS.RTKSettings.SendGPUID) {
              hash_data = new InfoItem();
              hash_data.Title = ResourceStrings.ReadPrefixedString(2606);
              hash_data.Value = receiver.profileGPS.RTKSettings.GPUIDJobID;
              var added_jobid = arraylistData.Add(hash_data);

              hash_data = new InfoItem();
              hash_data.Title = ResourceStrings.ReadPrefixedString(2621);
              hash_data.Value = receiver.profileGPS.RTKSettings.GPUIDUserID;
              var added_userid = arraylistData.Add(hash_data);
            }
            break;
          // The external GPRS link shows only the message type and the optional GPUID rows.
          // Provider, server, mountpoint and network type are not listed for it.
          case Zenith_manager_Android.Profile.RTKDevice.rtkGPRSExternal:

            hash_data = new InfoItem();
            hash_data.Title = ResourceStrings.ReadPrefixedString(2569);
            hash_data.Value = this.GetMessageTypeText(receiver.profileGPS.RTKSettings.MessageType);
            var added_message2 = arraylistData.Add(hash_data);

            if (receiver.profileGPS.RTKSettings.SendGPUID) {
              hash_data = new InfoItem();
              hash_data.Title = ResourceStrings.ReadPrefixedString(2606);
              hash_data.Value = receiver.profileGPS.RTKSettings.GPUIDJobID;
              var added_jobid2 = arraylistData.Add(hash_data);

              hash_data = new InfoItem();
              hash_data.Title = ResourceStrings.ReadPrefixedString(2621);
              hash_data.Value = receiver.profileGPS.RTKSettings.GPUIDUserID;
              arraylistData.Add(hash_data);
            }
            break;
          // Both radio kinds share this branch, and the checks inside decide which rows each kind
          // and model gets.
          case Zenith_manager_Android.Profile.RTKDevice.rtkRadioInternal:
          case Zenith_manager_Android.Profile.RTKDevice.rtkRadioExternal:

            // The channel row is shown for the internal radio on any model. For the external radio
            // it is shown only on the ZalnolixZenith15, ZalnolixZenith25 and ZalnolixZenith25PRO
            // models.
            if (device_kind == Zenith_manager_Android.Profile.RTKDevice.rtkRadioInternal
            || (receiver.ModelID == Zenith_Manager_Android.GPS.GNSSModel.ZalnolixZenith15
                || receiver.ModelID == Zenith_Manager_Android.GPS.GNSSModel.ZalnolixZenith25
                || receiver.ModelID == Zenith_Manager_Android.GPS.GNSSModel.ZalnolixZenith25PRO)) {

              // The channel is turned into text first so that a frequency suffix can be appended
              // to it.
              var radio_channel = receiver.profileGPS.RTKSettings.RadioChannel.ToString();
              // Only the ZalnolixZenith16 and ZalnolixZenith40 models append a frequency to the
              // channel. The channel number is used as an index into the '|'-separated list. For
              // example, channel 2 with "a|b|c" picks "c". A channel at or past the list length,
              // or an empty entry, leaves just the number. A null list throws here, and a negative
              // channel throws on the index.
              if (receiver.ModelID == Zenith_Manager_Android.GPS.GNSSModel.ZalnolixZenith16
              || receiver.ModelID == Zenith_Manager_Android.GPS.GNSSModel.ZalnolixZenith40) {

                var list = receiver.profileGPS.RTKSettings.RadioFrequenceList;
                var ll = list;
                var aa = ll.Split(new[] { '|' });

                if (receiver.profileGPS.RTKSettings.RadioChannel < aa.Length) {
                  var frequence = aa[receiver.profileGPS.RTKSettings.RadioChannel];
                  if (frequence.Length > 0) {
                    // The entry is parsed with the StringToDouble helper and written back with a
                    // format string from resources in the invariant culture. This keeps the
                    // decimal separator the same whatever the device's locale.
                    var double_value = MIRITIA.Core.StringConverter.StringToDouble(frequence);
                    radio_channel += ResourceStrings.ReadPrefixedString(158) + double_value.ToString(ResourceStrings.ReadPrefixedString(2638), System.Globalization.CultureInfo.InvariantCulture) + ResourceStrings.ReadPrefixedString(2653);
                  }
                }
              }

              // Added after the frequency step, so the row holds the combined channel and
              // frequency text.
              hash_data = new InfoItem();
              hash_data.Title = ResourceStrings.ReadPrefixedString(2662);
              hash_data.Value = radio_channel;
              var added_channel = arraylistData.Add(hash_data);
            }

            // Mode, spacing, power and FEC rows appear only for the internal radio on the
            // ZalnolixZenith16 and ZalnolixZenith40 models.
            if (device_kind == Zenith_manager_Android.Profile.RTKDevice.rtkRadioInternal) {
              if (receiver.ModelID == Zenith_Manager_Android.GPS.GNSSModel.ZalnolixZenith16
              || receiver.ModelID == Zenith_Manager_Android.GPS.GNSSModel.ZalnolixZenith40) {

                hash_data = new InfoItem();
                hash_data.Title = ResourceStrings.ReadPrefixedString(2679);
                hash_data.Value = this.GetRadioModeText(receiver.profileGPS.RTKSettings.RadioMode);
                var added_mode = arraylistData.Add(hash_data);

                hash_data = new InfoItem();
                hash_data.Title = ResourceStrings.ReadPrefixedString(2698);
                hash_data.Value = this.GetRadioSpacingText(receiver.profileGPS.RTKSettings.RadioSpacing);
                var added_spacing = arraylistData.Add(hash_data);

                hash_data = new InfoItem();
                hash_data.Title = ResourceStrings.ReadPrefixedString(2731);
                hash_data.Value = this.GetRadioPowerText(receiver.profileGPS.RTKSettings.RadioPower);
                var added_power = arraylistData.Add(hash_data);

                hash_data = new InfoItem();
                hash_data.Title = ResourceStrings.ReadPrefixedString(2766);
                if (receiver.profileGPS.RTKSettings.RadioFEC) {
                  hash_data.Value = ResourceStrings.ReadPrefixedString(2775);
                }
                else {
                  hash_data.Value = ResourceStrings.ReadPrefixedString(2782);
                }
                var added_fec = arraylistData.Add(hash_data);
              }
            }

            // The message type and the base-ID switch rows are shown for both radio kinds on every
            // model.
            hash_data = new InfoItem();
            hash_data.Title = ResourceStrings.ReadPrefixedString(2569);
            hash_data.Value = this.GetMessageTypeText(receiver.profileGPS.RTKSettings.MessageType);
            var added_message3 = arraylistData.Add(hash_data);

            hash_data = new InfoItem();
            hash_data.Title = ResourceStrings.ReadPrefixedString(2787);
            if (receiver.profileGPS.RTKSettings.UseBaseID) {
              hash_data.Value = ResourceStrings.ReadPrefixedString(2775);
            }
            else {
              hash_data.Value = ResourceStrings.ReadPrefixedString(2782);
            }
            var added_use_base = arraylistData.Add(hash_data);

            // The base ID value itself is listed only when UseBaseID is on.
            if (receiver.profileGPS.RTKSettings.UseBaseID) {
              hash_data = new InfoItem();
              hash_data.Title = ResourceStrings.ReadPrefixedString(2812);
              hash_data.Value = receiver.profileGPS.RTKSettings.BaseID;
              var added_base_id = arraylistData.Add(hash_data);
            }

            if (receiver.ModelID != Zenith_Manager_Android.GPS.GNSSModel.ZalnolixZenith06) {

              // The firmware string is parsed as a number and compared with 5.1. The call-sign
              // options appear only when the rover role is known and is not rover, and only on the
              // ZalnolixZenith16 and ZalnolixZenith40 models.
              if (MIRITIA.Core.StringConverter.StringToDouble(receiver.Firmware) >= 5.1
              && system_gnss_as_rover.HasValue) {

                if (!system_gnss_as_rover.Value) {

                  if (receiver.ModelID == Zenith_Manager_Android.GPS.GNSSModel.ZalnolixZenith16
                  || receiver.ModelID == Zenith_Manager_Android.GPS.GNSSModel.ZalnolixZenith40) {

                    hash_data = new InfoItem();
                    hash_data.Title = ResourceStrings.ReadPrefixedString(2829);
                    if (receiver.profileGPS.RTKSettings.FCCUse) {
                      hash_data.Value = ResourceStrings.ReadPrefixedString(2775);
                    }
                    else {
                      hash_data.Value = ResourceStrings.ReadPrefixedString(2782);
                    }
                    var added_fcc_use = arraylistData.Add(hash_data);

                    // The interval and call-sign id rows follow only when FCC use is switched on.
                    if (receiver.profileGPS.RTKSettings.FCCUse) {

                      hash_data = new InfoItem();
                      hash_data.Title = ResourceStrings.ReadPrefixedString(2829);
                      hash_data.Value = receiver.profileGPS.RTKSettings.FCCCallSignInterval.ToString();
                      var added_fcc_interval = arraylistData.Add(hash_data);

                      hash_data = new InfoItem();
                      hash_data.Title = ResourceStrings.ReadPrefixedString(2868);
                      hash_data.Value = receiver.profileGPS.RTKSettings.FCCCallSignID;
                      var added_fcc_callsign = arraylistData.Add(hash_data);
                    }
                  }
                }
              }
            }
            break;
        }
      }

      #region Settings GPS
      // This section depends only on the profile being present and does not depend on the RTK
      // settings check above.
      if (receiver.profileGPS != null) {
        hash_data = new InfoItem();
        hash_data.Title = ResourceStrings.ReadPrefixedString(2903);
        hash_data.IsHeader = true;
        arraylistData.Add(hash_data);

        // On ZalnolixZenith06 this section holds only the header and the SBAS row; the cut-off
        // angle, constellation, L2C and update-rate rows are skipped.
        if (receiver.ModelID != Zenith_Manager_Android.GPS.GNSSModel.ZalnolixZenith06) {

          hash_data = new InfoItem();
          hash_data.Title = ResourceStrings.ReadPrefixedString(2940);
          hash_data.Value = receiver.profileGPS.GPSSettings.CutOffAngle.ToString();
          arraylistData.Add(hash_data);
        }

        if (receiver.ModelID != Zenith_Manager_Android.GPS.GNSSModel.ZalnolixZenith06) {
          hash_data = new InfoItem();
          hash_data.Title = ResourceStrings.ReadPrefixedString(2997);
          if (receiver.profileGPS.GPSSettings.UseGlonass) {
            hash_data.Value = ResourceStrings.ReadPrefixedString(2775);
          }
          else {
            hash_data.Value = ResourceStrings.ReadPrefixedString(2782);
          }
          arraylistData.Add(hash_data);
        }

        if (receiver.ModelID != Zenith_Manager_Android.GPS.GNSSModel.ZalnolixZenith06) {
          hash_data = new InfoItem();
          hash_data.Title = ResourceStrings.ReadPrefixedString(3022);
          if (receiver.profileGPS.GPSSettings.UseBeiDou) {
            hash_data.Value = ResourceStrings.ReadPrefixedString(2775);
          }
          else {
            hash_data.Value = ResourceStrings.ReadPrefixedString(2782);
          }
          arraylistData.Add(hash_data);
        }

        if (receiver.ModelID != Zenith_Manager_Android.GPS.GNSSModel.ZalnolixZenith06) {
          hash_data = new InfoItem();
          hash_data.Title = ResourceStrings.ReadPrefixedString(3045);
          if (receiver.profileGPS.GPSSettings.UseGalileo) {
            hash_data.Value = ResourceStrings.ReadPrefixedString(2775);
          }
          else {
            hash_data.Value = ResourceStrings.ReadPrefixedString(2782);
          }
          arraylistData.Add(hash_data);
        }

        // SBAS is the only satellite row shown on the ZalnolixZenith06 model as well.
        hash_data = new InfoItem();
        hash_data.Title = ResourceStrings.ReadPrefixedString(3070);
        if (receiver.profileGPS.GPSSettings.UseSBAS) {
          hash_data.Value = ResourceStrings.ReadPrefixedString(2775);
        }
        else {
          hash_data.Value = ResourceStrings.ReadPrefixedString(2782);
        }
        arraylistData.Add(hash_data);

        if (receiver.ModelID != Zenith_Manager_Android.GPS.GNSSModel.ZalnolixZenith06) {
          hash_data = new InfoItem();
          hash_data.Title = ResourceStrings.ReadPrefixedString(3089);
          if (receiver.profileGPS.GPSSettings.UseGPSL2CSignal) {
            hash_data.Value = ResourceStrings.ReadPrefixedString(2775);
          }
          else {
            hash_data.Value = ResourceStrings.ReadPrefixedString(2782);
          }
          arraylistData.Add(hash_data);

          hash_data = new InfoItem();
          hash_data.Title = ResourceStrings.ReadPrefixedString(3128);
          // The stored value is cast to GPSUpdateFrequency. A value that matches none of the five
          // cases leaves the row's value unset.
          switch ((Zenith_Manager_Android.GPS.GPSUpdateFrequency)receiver.profileGPS.GPSSettings.UpdateFrequency) {
            case Zenith_Manager_Android.GPS.GPSUpdateFrequency.everySecond:
              hash_data.Value = ResourceStrings.ReadPrefixedString(3181);
              break;
            case Zenith_Manager_Android.GPS.GPSUpdateFrequency.twoTimesForSecond:
              hash_data.Value = ResourceStrings.ReadPrefixedString(3218);
              break;
            case Zenith_Manager_Android.GPS.GPSUpdateFrequency.fiveTimesForSecond:
              hash_data.Value = ResourceStrings.ReadPrefixedString(3271);
              break;
            case Zenith_Manager_Android.GPS.GPSUpdateFrequency.tenTimesForSecond:
              hash_data.Value = ResourceStrings.ReadPrefixedString(3326);
              break;
            case Zenith_Manager_Android.GPS.GPSUpdateFrequency.twentyTimesForSecond:
              hash_data.Value = ResourceStrings.ReadPrefixedString(3381);
              break;
          }
          var added_frequency = arraylistData.Add(hash_data);
        }
      }
      #endregion
      
      // Clearing and assigning happen in a single posted delegate, so the view is reset and
      // refilled together. arraylistData is complete before it is captured here and is not changed
      // afterwards.
      this.activity.RunOnUiThread(delegate () {
        this.ClearItems();
        this.Items = arraylistData;
      });
    }

    /// <summary>
    /// Maps radio mode codes 0 through 7 to resource strings. Any other code, such as 8 or -1,
    /// gives an empty string.
    /// </summary>
    private string GetRadioModeText(int radioMode) {
      switch (radioMode) {
        case 0:
          return ResourceStrings.ReadPrefixedString(3442);
        case 1:
          return ResourceStrings.ReadPrefixedString(3473);
        case 2:
          return ResourceStrings.ReadPrefixedString(3496);
        case 3:
          return ResourceStrings.ReadPrefixedString(3521);
        case 4:
          return ResourceStrings.ReadPrefixedString(3550);
        case 5:
          return ResourceStrings.ReadPrefixedString(3577);
        case 6:
          return ResourceStrings.ReadPrefixedString(3602);
        case 7:
          return ResourceStrings.ReadPrefixedString(3635);
        default:
          return "";
      }
    }

    /// <summary>
    /// Only spacing codes 1, 2 and 3 have text; 0 and every other code give an empty string.
    /// </summary>
    private string GetRadioSpacingText(int radioSpacing) {
      switch (radioSpacing) {
        case 1:
          return ResourceStrings.ReadPrefixedString(3668);
        case 2:
          return ResourceStrings.ReadPrefixedString(3685);
        case 3:
          return ResourceStrings.ReadPrefixedString(3702);
        default:
          return "";
      }
    }

    /// <summary>
    /// Power is matched by exact value. 100, 500 and 1000 have text, while a value such as 200 or
    /// 250 gives an empty string.
    /// </summary>
    private string GetRadioPowerText(int radioPower) {
      switch (radioPower) {
        case 100:
          return ResourceStrings.ReadPrefixedString(3719);
        case 500:
          return ResourceStrings.ReadPrefixedString(3732);
        case 1000:
          return ResourceStrings.ReadPrefixedString(3745);
      }
      return "";
    }

    /// <summary>
    /// Four message types have fixed text. Any other value falls back to Enum.ToString, which gives
    /// the member's name, or the number if the value matches no named member.
    /// </summary>
    private string GetMessageTypeText(Zenith_manager_Android.Profile.RTKMessageType messageType) {
      switch (messageType) {
        case Zenith_manager_Android.Profile.RTKMessageType.RTCM3:
          return ResourceStrings.ReadPrefixedString(3760);
        case Zenith_manager_Android.Profile.RTKMessageType.CMRPLUS:
          return ResourceStrings.ReadPrefixedString(3771);
        case Zenith_manager_Android.Profile.RTKMessageType.CMR:
          return ResourceStrings.ReadPrefixedString(3780);
        case Zenith_manager_Android.Profile.RTKMessageType.RTCM3MSM:
          return ResourceStrings.ReadPrefixedString(3787);
        default:
          return messageType.ToString();
      }
    }
  }
}
