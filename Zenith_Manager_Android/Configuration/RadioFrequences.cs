/*
 * Activity that edits a list of radio frequencies and a radio spacing choice, both received as
 * Intent extras and sent back in the result Intent. LoadFrequences turns the '|'-separated string
 * into m_freqList and a parallel spinner list that ends in one extra "New..." item. Picking a
 * frequency in the spinner copies its value into the number field. Editing that field range-checks
 * the value and writes it back into the selected entry through UpdateFrequence. Save joins the
 * edited list again, while Undo and Back return the incoming values unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;


using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Text;
using Android.Webkit;

using Zenith_Manager_Android.Components;

using MIRITIA.Core;
using MIRITIA.Components.UI;

namespace Zenith_Manager_Android.Configuration
{
    /// <summary>
    /// The constructor requests a back button and a save button on the app bar, and OnCreate adds
    /// Save, Undo and Back to the bottom bar in that order.
    /// </summary>
    [Activity(Label = "Radio frequencies")]
    public class RadioFrequences : BaseActivity, ToolBar.IOnBarListener, View.IOnFocusChangeListener
    {
        /// <summary>
        /// These keys are read from the incoming Intent and also written to the result Intent, so
        /// the caller uses one key for each direction.
        /// </summary>
        public const string PARAM_FREQ_LIST = "_freq";
        public const string PARAM_RADIOSPACING_INDEX = "_radiospacingindex";

        /// <summary>
        /// The caller's original list, kept unchanged so that Undo and Back can return it as it
        /// came in.
        /// </summary>
        private string sFrequenceList;
        private int iRadioSpacingIndex;

        public PanelLabelInput lblRadioFrequencies;
        private PanelComboInput cmbRadioFrequencies;
        private PanelDoubleInput dbRadioFrequencies;

        public PanelLabelInput lblRadioSpacing;
        private PanelComboInput cmbRadioSpacing;

        /// <summary>
        /// m_freqSpinnerList holds one label for each m_freqList entry at the same index, plus a
        /// final "New..." item. A spinner position equal to m_freqList.Count therefore means
        /// "New...".
        /// </summary>
        List<FrequencyEntry> m_freqList;
        ArrayList m_freqSpinnerList;
        ArrayList m_radioSpacingSpinnerList;

        private class FrequencyEntry
        {
            public string Label;
            public double Frequency;
            public FrequencyEntry(string title, double freq)
            {
                Label = title; Frequency = freq;
            }
        }

        public RadioFrequences() : base(AppBarOptions.BackButton | AppBarOptions.SaveButton)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.assistant_radiofreq_main);

            AppBar.Title = GetString(Resource.String.str_TitleRadioFrequences);

            AppBar.SetAppIcon(0, false);

            BottomBar.AddButton(BottomBarButton.Save);
            BottomBar.AddButton(BottomBarButton.Undo);
            BottomBar.AddButton(BottomBarButton.Back, GetString(Resource.String.str_Menu_GoBack));
            BottomBar.RegisterBarListener(this);


            // PARAM_FREQ_LIST must be supplied, because LoadFrequences calls Split on this string.
            // A missing spacing index defaults to 0.
            sFrequenceList = Intent.GetStringExtra(PARAM_FREQ_LIST);
            iRadioSpacingIndex = Intent.GetIntExtra(PARAM_RADIOSPACING_INDEX, 0);
            
            lblRadioFrequencies = FindViewById<PanelLabelInput>(Resource.Id.ac_radiofreq_pnl_frequences);
            lblRadioFrequencies.Caption = GetString(Resource.String.str_TitleRadioFrequences);

            cmbRadioFrequencies = FindViewById<PanelComboInput>(Resource.Id.ac_radiofreq_cmb_frequences);
            cmbRadioFrequencies.Caption = GetString(Resource.String.str_AssistantWizardChangeFrequence);
            cmbRadioFrequencies.ComboComponent.ItemSelected += this.OnFrequenceItemSelected;

            dbRadioFrequencies = FindViewById<PanelDoubleInput>(Resource.Id.ac_radiofreq_edt_frequences);
            dbRadioFrequencies.Caption = GetString(Resource.String.str_AssistantWizardChangeFrequenceValue);
            // Five decimal places, matching the N5 format used for the list labels.
            dbRadioFrequencies.EditComponent.DecDigits = 5;
            dbRadioFrequencies.EditComponent.OnFocusChangeListener = this;
            dbRadioFrequencies.EditComponent.AfterTextChanged += this.AfterFrequenceTextChanged;

            lblRadioSpacing = FindViewById<PanelLabelInput>(Resource.Id.ac_radiofreq_pnl_radiofrequences);
            lblRadioSpacing.Caption = GetString(Resource.String.str_AssistantWizardRadioSpacing);

            cmbRadioSpacing = FindViewById<PanelComboInput>(Resource.Id.ac_radiofreq_cmb_radiofrequences);
            cmbRadioSpacing.Caption = GetString(Resource.String.str_AssistantWizardRadioSpacing);
            cmbRadioSpacing.ComboComponent.ItemSelected += this.OnRadioSpacingItemSelected;

            // Both loaders need the Intent extras read above and the combo views found above.
            LoadFrequences();
            LoadRadioSpacing();
        }


        public void OnBarItemClicked(ToolBar sender, int position)
        {
            // The position follows the AddButton order in OnCreate, so 0 is Save, 1 is Undo and 2
            // is Back.
            if (sender == BottomBar)
            {
                // Undo and Back return the incoming list string unchanged, Save the edited one.
                if (position != 0) //undo, back
                {
                    Intent result = new Intent();
                    result.PutExtra(RadioFrequences.PARAM_FREQ_LIST, sFrequenceList);
                    Intent result2 = result.PutExtra(RadioFrequences.PARAM_RADIOSPACING_INDEX, iRadioSpacingIndex);
                    SetResult(Result.Canceled, result);
                    Finish();
                }
                else
                {
                    Intent result = new Intent();
                    string sRadioFreq = "";
                    // Entries still at 0.0 are skipped, but the separator test looks only at the
                    // index, so a zero entry at the end leaves a trailing '|'. For example,
                    // 410.5 followed by 0 gives "410.5|".
                    for (int index = 0; index < m_freqList.Count; index++)
                    {
                        if (m_freqList[index].Frequency != 0.0)
                        {
                            // Invariant culture writes '.' as the decimal separator whatever the
                            // device locale.
                            sRadioFreq += m_freqList[index].Frequency.ToString(CultureInfo.InvariantCulture);
                            if (index < m_freqList.Count - 1)
                            {
                                sRadioFreq += "|";
                            }
                        }
                    }
                    Intent result2 = result.PutExtra(RadioFrequences.PARAM_FREQ_LIST, sRadioFreq);
                    Intent result3 = result.PutExtra(RadioFrequences.PARAM_RADIOSPACING_INDEX, iRadioSpacingIndex);
                    SetResult(Result.Canceled, result);
                    Finish();
                }
            }
        }

        private void LoadFrequences()
        {
            // For example, "410.5|420" gives the labels "0: 410.50000 MHz" and "1: 420.00000 MHz",
            // followed by "New...". The first entry is selected initially.
            string[] frequences = sFrequenceList.Split('|');

            m_freqList = new List<FrequencyEntry>();
            m_freqSpinnerList = new ArrayList();
            string sLine = "";
            for (int index = 0; index < frequences.Length; index++)
            {
                double freq = StringConverter.StringToDouble(frequences[index]);
                sLine = index.ToString() + ": " + freq.ToString("N5", CultureInfo.InvariantCulture) + " MHz";
                m_freqList.Add(new FrequencyEntry(sLine, freq));
                m_freqSpinnerList.Add(sLine);
            }
            m_freqSpinnerList.Add("New...");
            cmbRadioFrequencies.ComboComponent.SetSpinner(GetString(Resource.String.str_AssistantWizardChangeFrequence), m_freqSpinnerList, 0);
        }

        private void LoadRadioSpacing()
        {
            m_radioSpacingSpinnerList = new ArrayList();
            m_radioSpacingSpinnerList.Add(GetString(Resource.String.str_AssistantWizardRadioSpacing5K));
            int nValue12_5 = m_radioSpacingSpinnerList.Add(GetString(Resource.String.str_AssistantWizardRadioSpacing12_5K));
            int nValue25 = m_radioSpacingSpinnerList.Add(GetString(Resource.String.str_AssistantWizardRadioSpacing25K));

            // Only the three spacing entries are valid, so an index outside 0 to 2 falls back to
            // 0.
            if ((iRadioSpacingIndex < 0) || (iRadioSpacingIndex >= m_radioSpacingSpinnerList.Count))
                iRadioSpacingIndex = 0;
            cmbRadioSpacing.ComboComponent.SetSpinner(cmbRadioSpacing.Caption, m_radioSpacingSpinnerList, iRadioSpacingIndex);
        }


        //----------
        // Handlers
        //----------
        private void OnFrequenceItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (e.Position >= 0)
            {
                // A position below m_freqList.Count is an existing entry.
                if (e.Position <= m_freqList.Count - 1)
                {
                    dbRadioFrequencies.EditComponent.Value = m_freqList[e.Position].Frequency;
                }
                else if (e.Position == m_freqList.Count)
                {
                    // Selecting "New..." appends an entry at 0.0 and inserts its label just before
                    // "New...", which keeps the lists parallel. It then rebuilds the spinner with
                    // the new entry selected.
                    string title = m_freqList.Count.ToString() + ": Frequency";
                    m_freqList.Add(new FrequencyEntry(title, 0.0));
                    m_freqSpinnerList.Insert(m_freqSpinnerList.Count - 1, title);
                    UpdateFrequence(m_freqList.Count - 1, false);
                    dbRadioFrequencies.EditComponent.Value = 0.0;
                }
            }
        }

        private void OnRadioSpacingItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (e.Position >= 0)
            {
                if (e.Position < m_radioSpacingSpinnerList.Count)
                {
                    iRadioSpacingIndex = e.Position;
                }
            }
        }

        private void AfterFrequenceTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            double value = Convert.ToDouble(dbRadioFrequencies.EditComponent.Value);
            // 0.0 means no value and is accepted. Any other value outside 403 to 473 shows a
            // warning and resets the field to 0.0.
            if (value != 0.0)
            {
                if ((value < 403.0) || (value > 473.0))
                {
                    Messages.MessageWarningOK(this, GetString(Resource.String.str_MsgWarning), GetString(Resource.String.str_AssistantWizard_ErrorNewFrequences));
                    dbRadioFrequencies.EditComponent.Value = 0.0;
                }
            }
            // The result is stored in whichever entry the spinner currently has selected.
            UpdateFrequence(cmbRadioFrequencies.ComboComponent.SelectedItemPosition, true);
        }

        /// <summary>
        /// Always refreshes the spinner label at the given index and reselects that index. Only
        /// when bRemoveHandler is true does it first copy the field's text and value into the
        /// entry.
        /// </summary>
        private void UpdateFrequence(int index, bool bRemoveHandler)
        {
            // The selection handler is detached while SetSpinner rebuilds the list, so
            // OnFrequenceItemSelected does not run in the middle of the update. It is attached
            // again at the end.
            this.cmbRadioFrequencies.ComboComponent.ItemSelected -= this.OnFrequenceItemSelected;
            if (bRemoveHandler)
            {
                // This label is built from the field's raw text, not the N5 format, so an edited
                // entry can show a different number of digits than a loaded one.
                m_freqList[index].Label = index.ToString() + ": " + dbRadioFrequencies.EditComponent.Text + " MHz";
                m_freqList[index].Frequency = Convert.ToDouble(dbRadioFrequencies.EditComponent.Value);
            }
            m_freqSpinnerList[index] = m_freqList[index].Label;
            cmbRadioFrequencies.ComboComponent.SetSpinner(GetString(Resource.String.str_AssistantWizardChangeFrequence), m_freqSpinnerList, index);
            this.cmbRadioFrequencies.ComboComponent.ItemSelected += OnFrequenceItemSelected;
        }

        public void OnFocusChange(View v, bool hasFocus)
        {
        }
    }
}
