/*
 * Shows a settings screen for NMEA sentence output and, on Save, writes the choices to the shared
 * XML settings and returns them to the calling activity. configInterface builds one option list
 * per setting and fills each PanelComboInput spinner, preselecting the index saved in
 * MainActivity.AppActivity.XMLSettingsFile. On Save, OnBarItemClicked turns each spinner's text
 * back into its index in the matching list, stores those indexes, then maps each index to a number
 * through a switch and packs the numbers into a TNMEAOutput returned in the result Intent. The
 * lists in configInterface and the switches in OnBarItemClicked must keep the same order, because
 * only positions pass between them.
 */
using System;
using Android.App;
using Android.OS;
using Android.Content.PM;
using Android.Widget;
using Android.Content;
using MIRITIA.Components.UI;
using R = Zenith_Manager_Android.Resource;

namespace Zenith_Manager_Android.Activities
{
	/// <summary>
	/// Opened for a result: the caller reads the TNMEAOutput extra under PARAM_NMEA_SETTINGS when
	/// Save was pressed.
	/// </summary>
	[Activity(Label = "NMEAOutput")]
    public class NMEAOutput : BaseActivity, ToolBar.IOnBarListener
	{
        /// <summary>
        /// One combo panel per setting, each found by its layout id in configInterface and read
        /// again on Save.
        /// </summary>
        private PanelComboInput panel_Port;
        private PanelComboInput panel_BaudRate;
        private PanelComboInput panel_GGA;
        private PanelComboInput panel_GLL;
        private PanelComboInput panel_GSA;
        private PanelComboInput panel_GSV;
        private PanelComboInput panel_RMC;
        private PanelComboInput panel_GST;
        private PanelComboInput panel_ZDA;
        private PanelComboInput panel_VTG;
        /// <summary>
        /// Option lists shown in the spinners. On Save, IndexOf on these lists turns the selected
        /// text back into the stored index, so their order sets what each saved number means.
        /// </summary>
        private System.Collections.ArrayList items_Port;
        private System.Collections.ArrayList items_BaudRate;
        private System.Collections.ArrayList items_GGA;
        private System.Collections.ArrayList items_GLL;
        private System.Collections.ArrayList items_GSA;
        private System.Collections.ArrayList items_GSV;
        private System.Collections.ArrayList items_RMC;
        private System.Collections.ArrayList items_GST;
        private System.Collections.ArrayList items_ZDA;
        private System.Collections.ArrayList items_VTG;
        /// <summary>
        /// Extra key under which the result Intent carries the TNMEAOutput built on Save.
        /// </summary>
        public const string PARAM_NMEA_SETTINGS = "_NMEASettings";
        /// <summary>
        /// Bottom-bar positions handled in OnBarItemClicked. Any other position, such as the Info
        /// button's, matches no case and does nothing.
        /// </summary>
        private const short POSITION_CANCEL = 0;
        private const short POSITION_SAVE = 1;

		/// <summary>
		/// The layout must be set before configInterface runs, because configInterface looks up
		/// every panel with FindViewById.
		/// </summary>
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);            
			SetContentView(R.Layout.activity_nmea_output);
			configInterface();
		}

		/// <summary>
		/// Sets up the bars, then for each setting builds its option list, finds its panel, sets
		/// the caption and fills the spinner with the saved index. The GST panel's visibility also
		/// depends on the connected receiver model.
		/// </summary>
		private void configInterface() 
		{
			// The value 0 and false passed to SetAppIcon come from the toolbar component and are
			// used as they stand.
			AppBar.Title = Resources.GetString(R.String.ActivityNMEAOutput);
			AppBar.SetAppIcon(0, false);
            // Buttons are added in this order. OnBarItemClicked matches positions 0 and 1 against
            // POSITION_CANCEL and POSITION_SAVE.
            BottomBar.AddButton(BottomBarButton.Cancel);
            BottomBar.AddButton(BottomBarButton.Save);
            BottomBar.AddButton(BottomBarButton.Info, Resources.GetString(R.String.informationPorts));
            // Registers this activity so OnBarItemClicked receives the bottom-bar clicks.
            BottomBar.RegisterBarListener(this);

            // When LastReceiverModel is 1, the port list has only Relative. Index 0 then means
            // Relative, while in the two-item list index 0 means Internal and index 1 means
            // Relative.
            if (MainActivity.AppActivity.XMLSettingsFile.LastReceiverModel == 1)
            {
                items_Port = new System.Collections.ArrayList()
                {
                    Resources.GetString(R.String.Relative),
                };
            }
            else
            {
                items_Port = new System.Collections.ArrayList()
                {
                    Resources.GetString(R.String.Internal),
                    Resources.GetString(R.String.Relative),
                };
            }

            // PanelComboInput instances come from the layout, so every id used here must exist in
            // activity_nmea_output.
            panel_Port = FindViewById<PanelComboInput>(R.Id.ciPort);
            panel_Port.Caption = Resources.GetString(R.String.PortAssignment);
            // Uses the same LastReceiverModel test as the list above, so the preselected index
            // always fits the list that was built.
            if (MainActivity.AppActivity.XMLSettingsFile.LastReceiverModel == 1)
            {
                // Always preselects index 0, the only entry, instead of the saved NMEAPort.
                panel_Port.ComboComponent.SetSpinner(Resources.GetString(R.String.hintOption), items_Port, 0);
            }
            else
            {
                // The third argument is the saved index, the same position that Save writes back
                // with IndexOf.
                panel_Port.ComboComponent.SetSpinner(Resources.GetString(R.String.hintOption), items_Port, MainActivity.AppActivity.XMLSettingsFile.NMEAPort);
            }

            // The five rates are in the order the baud-rate switch in OnBarItemClicked expects.
            // For example, index 2 here becomes 38400.
            items_BaudRate = new System.Collections.ArrayList()
            {
                Resources.GetString(R.String.baudRate9600),
                Resources.GetString(R.String.baudRate19200),
                Resources.GetString(R.String.baudRate38400),
                Resources.GetString(R.String.baudRate57600),
                Resources.GetString(R.String.baudRate115200),
            };
            panel_BaudRate = FindViewById<PanelComboInput>(R.Id.ciBaudRate);
            panel_BaudRate.Caption = Resources.GetString(R.String.speedBaudRate);
            // The saved NMEABaudRate index chooses the initial spinner entry.
            panel_BaudRate.ComboComponent.SetSpinner(Resources.GetString(R.String.hintOption), items_BaudRate, MainActivity.AppActivity.XMLSettingsFile.NMEABaudRate);

            // Nine entries with disable last. The GGA switch maps index 0 to 50 and index 8 to 0.
            // The same nine-entry layout is used for GLL, ZDA and VTG.
            items_GGA = new System.Collections.ArrayList()
            {
                Resources.GetString(R.String.x20Hz),
                Resources.GetString(R.String.x10Hz),
                Resources.GetString(R.String.x5Hz),
                Resources.GetString(R.String.x2Hz),
                Resources.GetString(R.String.x1Hz),
                Resources.GetString(R.String.x_500miliseconds),
                Resources.GetString(R.String.x_200miliseconds),
                Resources.GetString(R.String.x_100miliseconds),
                Resources.GetString(R.String.disable)
            };
            panel_GGA = FindViewById<PanelComboInput>(R.Id.ciGGA);
            panel_GGA.Caption = Resources.GetString(R.String.sendingFrequency);
            // The hint text is passed as a literal string, not a resource, so it is not localized.
            panel_GGA.ComboComponent.SetSpinner("Time beetween sending GGA", items_GGA, MainActivity.AppActivity.XMLSettingsFile.NMEAGGA);

            items_GLL = new System.Collections.ArrayList()
            {
                Resources.GetString(R.String.x20Hz),
                Resources.GetString(R.String.x10Hz),
                Resources.GetString(R.String.x5Hz),
                Resources.GetString(R.String.x2Hz),
                Resources.GetString(R.String.x1Hz),
                Resources.GetString(R.String.x_500miliseconds),
                Resources.GetString(R.String.x_200miliseconds),
                Resources.GetString(R.String.x_100miliseconds),
                Resources.GetString(R.String.disable)
            };
            panel_GLL = FindViewById<PanelComboInput>(R.Id.ciGLL);
            panel_GLL.Caption = Resources.GetString(R.String.sendingFrequency);
            panel_GLL.ComboComponent.SetSpinner("Time beetween sending GLL", items_GLL, MainActivity.AppActivity.XMLSettingsFile.NMEAGLL);

            // Five entries with disable last. The GSA switch maps index 0 to 1000 and index 4 to
            // 0. GSV, RMC and GST use the same five-entry layout.
            items_GSA = new System.Collections.ArrayList()
            {
                Resources.GetString(R.String.x_10seconds),
                Resources.GetString(R.String.x_5seconds),
                Resources.GetString(R.String.x_2seconds),
                Resources.GetString(R.String.x1seconds),
                Resources.GetString(R.String.disable)
            };
            panel_GSA = FindViewById<PanelComboInput>(R.Id.ciGSA);
            panel_GSA.Caption = Resources.GetString(R.String.sendingFrequency);
            panel_GSA.ComboComponent.SetSpinner("Time beetween sending GSA", items_GSA, MainActivity.AppActivity.XMLSettingsFile.NMEAGSA);

            items_GSV = new System.Collections.ArrayList()
            {
                Resources.GetString(R.String.x_10seconds),
                Resources.GetString(R.String.x_5seconds),
                Resources.GetString(R.String.x_2seconds),
                Resources.GetString(R.String.x1seconds),
                Resources.GetString(R.String.disable)
            };
            panel_GSV = FindViewById<PanelComboInput>(R.Id.ciGSV);
            panel_GSV.Caption = Resources.GetString(R.String.sendingFrequency);
            panel_GSV.ComboComponent.SetSpinner("Time beetween sending GSV", items_GSV, MainActivity.AppActivity.XMLSettingsFile.NMEAGSV);

            items_RMC = new System.Collections.ArrayList()
            {
                Resources.GetString(R.String.x_10seconds),
                Resources.GetString(R.String.x_5seconds),
                Resources.GetString(R.String.x_2seconds),
                Resources.GetString(R.String.x1seconds),
                Resources.GetString(R.String.disable)
            };
            panel_RMC = FindViewById<PanelComboInput>(R.Id.ciRMC);
            panel_RMC.Caption = Resources.GetString(R.String.sendingFrequency);
            panel_RMC.ComboComponent.SetSpinner("Time beetween sending RMC", items_RMC, MainActivity.AppActivity.XMLSettingsFile.NMEARMC);

            // GST is set up even when its panel is hidden below, so Save still reads and stores
            // its spinner's current text.
            items_GST = new System.Collections.ArrayList()
            {                
                Resources.GetString(R.String.x_10seconds),
                Resources.GetString(R.String.x_5seconds),
                Resources.GetString(R.String.x_2seconds),
                Resources.GetString(R.String.x1seconds),
                Resources.GetString(R.String.disable)
            };
            panel_GST = FindViewById<PanelComboInput>(R.Id.ciGST);
            panel_GST.Caption = Resources.GetString(R.String.sendingFrequency);
            panel_GST.ComboComponent.SetSpinner("Time beetween sending GST", items_GST, MainActivity.AppActivity.XMLSettingsFile.NMEAGST);
            // Visibility depends on the connected receiver's ModelID, not on LastReceiverModel
            // from the settings file. Only the three listed models show the GST panel.
            if((MainActivity.AppActivity.ZenithReceiver.ModelID == GPS.GNSSModel.ZalnolixZenith06) || (MainActivity.AppActivity.ZenithReceiver.ModelID == GPS.GNSSModel.ZalnolixZenith16) || (MainActivity.AppActivity.ZenithReceiver.ModelID == GPS.GNSSModel.ZalnolixZenith40))
            {
                panel_GST.Visibility = Android.Views.ViewStates.Visible;
            }
            else
            {
                panel_GST.Visibility = Android.Views.ViewStates.Gone;
            }

            // Same nine entries as GGA, so the ZDA switch uses the same index-to-value table.
            items_ZDA = new System.Collections.ArrayList()
            {
                Resources.GetString(R.String.x20Hz),
                Resources.GetString(R.String.x10Hz),
                Resources.GetString(R.String.x5Hz),
                Resources.GetString(R.String.x2Hz),
                Resources.GetString(R.String.x1Hz),
                Resources.GetString(R.String.x_500miliseconds),
                Resources.GetString(R.String.x_200miliseconds),
                Resources.GetString(R.String.x_100miliseconds),
                Resources.GetString(R.String.disable)
            };
            panel_ZDA = FindViewById<PanelComboInput>(R.Id.ciZDA);
            panel_ZDA.Caption = Resources.GetString(R.String.sendingFrequency);
            panel_ZDA.ComboComponent.SetSpinner("Time beetween sending ZDA", items_ZDA, MainActivity.AppActivity.XMLSettingsFile.NMEAZDA);

            // Same nine entries as GGA, matched by the VTG switch on Save.
            items_VTG = new System.Collections.ArrayList()
            {
                Resources.GetString(R.String.x20Hz),
                Resources.GetString(R.String.x10Hz),
                Resources.GetString(R.String.x5Hz),
                Resources.GetString(R.String.x2Hz),
                Resources.GetString(R.String.x1Hz),
                Resources.GetString(R.String.x_500miliseconds),
                Resources.GetString(R.String.x_200miliseconds),
                Resources.GetString(R.String.x_100miliseconds),
                Resources.GetString(R.String.disable)
            };
            panel_VTG = FindViewById<PanelComboInput>(R.Id.ciVTG);
            panel_VTG.Caption = Resources.GetString(R.String.sendingFrequency);
            panel_VTG.ComboComponent.SetSpinner("Time beetween sending VTG", items_VTG, MainActivity.AppActivity.XMLSettingsFile.NMEAVTG);
        }

        /// <summary>
        /// Handles bottom-bar clicks. Cancel closes the screen without setting a result, so the
        /// caller gets Android's default canceled result. Save stores the indexes, builds the
        /// TNMEAOutput, sets an Ok result and closes.
        /// </summary>
        public void OnBarItemClicked(ToolBar sender, int position)
        {
            // Only bottom-bar clicks are handled. Clicks from any other registered toolbar are
            // ignored.
            if (sender == BottomBar)
            {
                switch (position)
                {
                    // Nothing is saved here. The settings file keeps the values it had when the
                    // screen opened.
                    case POSITION_CANCEL:
                        Finish();
                        break;

                    // The block first stores the spinner indexes in the settings file, then
                    // converts the stored indexes into the values sent back. The conversion reads
                    // the settings file again rather than the spinners.
                    case POSITION_SAVE:
                        {
                            // The current AutoSaveMode is kept so the finally block can put it
                            // back exactly, whether it was true or false.
                            Boolean beforeAutoSaveMode = MainActivity.AppActivity.XMLSettingsFile.AutoSaveMode;
                            MainActivity.AppActivity.XMLSettingsFile.AutoSaveMode = false;
                            // AutoSaveMode is off while the ten fields change. The finally block
                            // restores it and calls Save once, even if an assignment throws.
                            try
                            {
                                // IndexOf returns -1 if the spinner text is not in the list. That
                                // -1 is stored as is, and in the later switches -1 matches no
                                // case.
                                MainActivity.AppActivity.XMLSettingsFile.NMEAPort = items_Port.IndexOf(panel_Port.ComboComponent.Text);
                                MainActivity.AppActivity.XMLSettingsFile.NMEABaudRate = items_BaudRate.IndexOf(panel_BaudRate.ComboComponent.Text);
                                MainActivity.AppActivity.XMLSettingsFile.NMEAGGA = items_GGA.IndexOf(panel_GGA.ComboComponent.Text);
                                MainActivity.AppActivity.XMLSettingsFile.NMEAGLL = items_GLL.IndexOf(panel_GLL.ComboComponent.Text);
                                MainActivity.AppActivity.XMLSettingsFile.NMEAGSA = items_GSA.IndexOf(panel_GSA.ComboComponent.Text);
                                MainActivity.AppActivity.XMLSettingsFile.NMEAGSV = items_GSV.IndexOf(panel_GSV.ComboComponent.Text);
                                MainActivity.AppActivity.XMLSettingsFile.NMEARMC = items_RMC.IndexOf(panel_RMC.ComboComponent.Text);
                                // Runs even when the GST panel is Gone, storing whatever the
                                // hidden spinner holds, which starts as the saved NMEAGST index.
                                MainActivity.AppActivity.XMLSettingsFile.NMEAGST = items_GST.IndexOf(panel_GST.ComboComponent.Text);
                                MainActivity.AppActivity.XMLSettingsFile.NMEAZDA = items_ZDA.IndexOf(panel_ZDA.ComboComponent.Text);
                                MainActivity.AppActivity.XMLSettingsFile.NMEAVTG = items_VTG.IndexOf(panel_VTG.ComboComponent.Text);
                            }
                            finally
                            {
                                // Restores the earlier mode before Save, so a failure above does
                                // not leave auto save switched off.
                                MainActivity.AppActivity.XMLSettingsFile.AutoSaveMode = beforeAutoSaveMode;
                                // Called in finally, so the file is written even when an
                                // assignment threw. The exception then still propagates and the
                                // result Intent is not built.
                                MainActivity.AppActivity.XMLSettingsFile.Save();
                            }

                            // Each of its fields below is set from the index just saved. An index
                            // with no matching case leaves that field as this new object has it.
                            Zenith_manager_Android.Profile.TNMEAOutput NMEAParameters = new Zenith_manager_Android.Profile.TNMEAOutput();
                            // The port index is passed through unchanged, cast to short. With the
                            // one-item list for model 1, this is 0 for Relative.
                            NMEAParameters.Port = (short)MainActivity.AppActivity.XMLSettingsFile.NMEAPort;

                            // Index to rate, following the order of items_BaudRate. For example,
                            // index 4 becomes 115200. An index of -1 sets nothing.
                            switch (MainActivity.AppActivity.XMLSettingsFile.NMEABaudRate)
                            {
                                case 0:
                                    NMEAParameters.BaudRate = 9600;
                                    break;
                                case 1:
                                    NMEAParameters.BaudRate = 19200;
                                    break;
                                case 2:
                                    NMEAParameters.BaudRate = 38400;
                                    break;
                                case 3:
                                    NMEAParameters.BaudRate = 57600;
                                    break;
                                case 4:
                                    NMEAParameters.BaudRate = 115200;
                                    break;
                            }

                            // Maps the nine-entry list by position. Indexes 0 to 7 give 50, 100,
                            // 200, 500, 1000, 2000, 5000 and 10000, and index 8, the disable
                            // entry, gives 0. Example: index 3 becomes 500.
                            switch (MainActivity.AppActivity.XMLSettingsFile.NMEAGGA)
                            {
                                case 0:
                                    NMEAParameters.GGA = 50;
                                    break;
                                case 1:
                                    NMEAParameters.GGA = 100;
                                    break;
                                case 2:
                                    NMEAParameters.GGA = 200;
                                    break;
                                case 3:
                                    NMEAParameters.GGA = 500;
                                    break;
                                case 4:
                                    NMEAParameters.GGA = 1000;
                                    break;
                                case 5:
                                    NMEAParameters.GGA = 2000;
                                    break;
                                case 6:
                                    NMEAParameters.GGA = 5000;
                                    break;
                                case 7:
                                    NMEAParameters.GGA = 10000;
                                    break;
                                case 8:
                                    NMEAParameters.GGA = 0;
                                    break;
                            }

                            // Same table as GGA, since items_GLL has the same nine entries in the
                            // same order.
                            switch (MainActivity.AppActivity.XMLSettingsFile.NMEAGLL)
                            {
                                case 0:
                                    NMEAParameters.GLL = 50;
                                    break;
                                case 1:
                                    NMEAParameters.GLL = 100;
                                    break;
                                case 2:
                                    NMEAParameters.GLL = 200;
                                    break;
                                case 3:
                                    NMEAParameters.GLL = 500;
                                    break;
                                case 4:
                                    NMEAParameters.GLL = 1000;
                                    break;
                                case 5:
                                    NMEAParameters.GLL = 2000;
                                    break;
                                case 6:
                                    NMEAParameters.GLL = 5000;
                                    break;
                                case 7:
                                    NMEAParameters.GLL = 10000;
                                    break;
                                case 8:
                                    NMEAParameters.GLL = 0;
                                    break;
                            }

                            // Maps the five-entry list. Indexes 0 to 3 give 1000, 2000, 5000 and
                            // 10000, and index 4, the disable entry, gives 0. Example: index 1
                            // becomes 2000.
                            switch (MainActivity.AppActivity.XMLSettingsFile.NMEAGSA)
                            {
                                case 0:
                                    NMEAParameters.GSA = 1000;
                                    break;
                                case 1:
                                    NMEAParameters.GSA = 2000;
                                    break;
                                case 2:
                                    NMEAParameters.GSA = 5000;
                                    break;
                                case 3:
                                    NMEAParameters.GSA = 10000;
                                    break;
                                case 4:
                                    NMEAParameters.GSA = 0;
                                    break;
                            }

                            // Same five-entry table as GSA, matching items_GSV.
                            switch (MainActivity.AppActivity.XMLSettingsFile.NMEAGSV)
                            {
                                case 0:
                                    NMEAParameters.GSV = 1000;
                                    break;
                                case 1:
                                    NMEAParameters.GSV = 2000;
                                    break;
                                case 2:
                                    NMEAParameters.GSV = 5000;
                                    break;
                                case 3:
                                    NMEAParameters.GSV = 10000;
                                    break;
                                case 4:
                                    NMEAParameters.GSV = 0;
                                    break;
                            }

                            // Same five-entry table as GSA, matching items_RMC.
                            switch (MainActivity.AppActivity.XMLSettingsFile.NMEARMC)
                            {
                                case 0:
                                    NMEAParameters.RMC = 1000;
                                    break;
                                case 1:
                                    NMEAParameters.RMC = 2000;
                                    break;
                                case 2:
                                    NMEAParameters.RMC = 5000;
                                    break;
                                case 3:
                                    NMEAParameters.RMC = 10000;
                                    break;
                                case 4:
                                    NMEAParameters.RMC = 0;
                                    break;
                            }

                            // Same five-entry table as GSA. It runs whether or not the GST panel
                            // was visible.
                            switch (MainActivity.AppActivity.XMLSettingsFile.NMEAGST)
                            {
                                case 0:
                                    NMEAParameters.GST = 1000;
                                    break;
                                case 1:
                                    NMEAParameters.GST = 2000;
                                    break;
                                case 2:
                                    NMEAParameters.GST = 5000;
                                    break;
                                case 3:
                                    NMEAParameters.GST = 10000;
                                    break;
                                case 4:
                                    NMEAParameters.GST = 0;
                                    break;
                            }

                            // Same nine-entry table as GGA, matching items_ZDA. Index 8, the
                            // disable entry, gives 0.
                            switch (MainActivity.AppActivity.XMLSettingsFile.NMEAZDA)
                            {
                                case 0:
                                    NMEAParameters.ZDA = 50;
                                    break;
                                case 1:
                                    NMEAParameters.ZDA = 100;
                                    break;
                                case 2:
                                    NMEAParameters.ZDA = 200;
                                    break;
                                case 3:
                                    NMEAParameters.ZDA = 500;
                                    break;
                                case 4:
                                    NMEAParameters.ZDA = 1000;
                                    break;
                                case 5:
                                    NMEAParameters.ZDA = 2000;
                                    break;
                                case 6:
                                    NMEAParameters.ZDA = 5000;
                                    break;
                                case 7:
                                    NMEAParameters.ZDA = 10000;
                                    break;
                                case 8:
                                    NMEAParameters.ZDA = 0;
                                    break;
                            }

                            // Same nine-entry table as GGA, matching items_VTG. Example: index 5
                            // becomes 2000.
                            switch (MainActivity.AppActivity.XMLSettingsFile.NMEAVTG)
                            {
                                case 0:
                                    NMEAParameters.VTG = 50;
                                    break;
                                case 1:
                                    NMEAParameters.VTG = 100;
                                    break;
                                case 2:
                                    NMEAParameters.VTG = 200;
                                    break;
                                case 3:
                                    NMEAParameters.VTG = 500;
                                    break;
                                case 4:
                                    NMEAParameters.VTG = 1000;
                                    break;
                                case 5:
                                    NMEAParameters.VTG = 2000;
                                    break;
                                case 6:
                                    NMEAParameters.VTG = 5000;
                                    break;
                                case 7:
                                    NMEAParameters.VTG = 10000;
                                    break;
                                case 8:
                                    NMEAParameters.VTG = 0;
                                    break;
                            }

                            // A fresh Intent carries only the settings object back to the caller.
                            Intent resultIntent = new Intent();
                            // The caller must read the extra under PARAM_NMEA_SETTINGS, the public
                            // constant of this class.
                            resultIntent.PutExtra(PARAM_NMEA_SETTINGS, NMEAParameters);
                            // Result.Ok is set only on this path. Cancel and an exception in the
                            // save block both leave the default result.
                            SetResult(Result.Ok, resultIntent);
                        }

                        // Closes the screen after Save, whether or not a result was set, and
                        // shares the break with the Save case.
                        Finish();
                        break;	                
                }
            }
        }
    }
}
