/*
 * Shows a modal grid of colour swatches and reports the one the user taps. The constructor turns
 * sixteen chosen indexes of the static palette into opaque ARGB values. ShowDialogColor builds a
 * fresh ColorAdapter over that list, marks the caller's current colour, and creates and shows the
 * dialog on the UI thread. A tap stores the colour, dismisses the dialog and raises
 * OnSelectedColor. The Close-style neutral button dismisses it without raising the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using MIRITIAComponents;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace MIRITIA.Components.UI
{
    public class ColorDialog
    {
        /// <summary>
        /// Palette of 256 RGB values with no alpha byte, read by index through Color2ARGB; the last
        /// valid index is 255.
        /// </summary>
        private static int[] CADColors = {
            0xFF0000,0xFFFF00,0x00FF00,0x00FFFF,0x0000FF,0xFF00FF,0x000000,0x414141,0x808080,
            0xFF0000,0xFFAAAA,0xBD0000,0xBD7E7E,0x810000,0x815656,0x680000,0x684545,0x4F0000,0x4F3535,
            0xFF3F00,0xFFBFAA,0xBD2E00,0xBD8D7E,0x811F00,0x816056,0x681900,0x684E45,0x4F1300,0x4F3B35,
            0xFF7F00,0xFFD4AA,0xBD5E00,0xBD9D7E,0x814000,0x816B56,0x683400,0x685645,0x4F2700,0x4F4235,
            0xFFBF00,0xFFEAAA,0xBD8D00,0xBDAD7E,0x816000,0x817656,0x684E00,0x685F45,0x4F3B00,0x4F4935,
            0xFFFF00,0xFFFFAA,0xBDBD00,0xBDBD7E,0x818100,0x818156,0x686800,0x686845,0x4F4F00,0x4F4F35,
            0xBFFF00,0xEAFFAA,0x8DBD00,0xADBD7E,0x608100,0x768156,0x4E6800,0x5F6845,0x3B4F00,0x494F35,
            0x7FFF00,0xD4FFAA,0x5EBD00,0x9DBD7E,0x408100,0x6B8156,0x346800,0x566845,0x274F00,0x424F35,
            0x3FFF00,0xBFFFAA,0x2EBD00,0x8DBD7E,0x1F8100,0x608156,0x196800,0x4E6845,0x134F00,0x3B4F35,
            0x00FF00,0xAAFFAA,0x00BD00,0x7EBD7E,0x008100,0x568156,0x006800,0x456845,0x004F00,0x354F35,
            0x00FF3F,0xAAFFBF,0x00BD2E,0x7EBD8D,0x00811F,0x568160,0x006819,0x45684E,0x004F13,0x354F3B,
            0x00FF7F,0xAAFFD4,0x00BD5E,0x7EBD9D,0x008140,0x56816B,0x006834,0x456856,0x004F27,0x354F42,
            0x00FFBF,0xAAFFEA,0x00BD8D,0x7EBDAD,0x008160,0x568176,0x00684E,0x45685F,0x004F3B,0x354F49,
            0x00FFFF,0xAAFFFF,0x00BDBD,0x7EBDBD,0x008181,0x568181,0x006868,0x456868,0x004F4F,0x354F4F,
            0x00BFFF,0xAAEAFF,0x008DBD,0x7EADBD,0x006081,0x567681,0x004E68,0x455F68,0x003B4F,0x35494F,
            0x007FFF,0xAAD4FF,0x005EBD,0x7E9DBD,0x004081,0x566B81,0x003468,0x455668,0x00274F,0x35424F,
            0x003FFF,0xAABFFF,0x002EBD,0x7E8DBD,0x001F81,0x566081,0x001968,0x454E68,0x00134F,0x353B4F,
            0x0000FF,0xAAAAFF,0x0000BD,0x7E7EBD,0x000081,0x565681,0x000068,0x454568,0x00004F,0x35354F,
            0x3F00FF,0xBFAAFF,0x2E00BD,0x8D7EBD,0x1F0081,0x605681,0x190068,0x4E4568,0x13004F,0x3B354F,
            0x7F00FF,0xD4AAFF,0x5E00BD,0x9D7EBD,0x400081,0x6B5681,0x340068,0x564568,0x27004F,0x42354F,
            0xBF00FF,0xEAAAFF,0x8D00BD,0xAD7EBD,0x600081,0x765681,0x4E0068,0x5F4568,0x3B004F,0x49354F,
            0xFF00FF,0xFFAAFF,0xBD00BD,0xBD7EBD,0x810081,0x815681,0x680068,0x684568,0x4F004F,0x4F354F,
            0xFF00BF,0xFFAAEA,0xBD008D,0xBD7EAD,0x810060,0x815676,0x68004E,0x68455F,0x4F003B,0x4F3549,
            0xFF007F,0xFFAAD4,0xBD005E,0xBD7E9D,0x810040,0x81566B,0x680034,0x684556,0x4F0027,0x4F3542,
            0xFF003F,0xFFAABF,0xBD002E,0xBD7E8D,0x81001F,0x815660,0x680019,0x68454E,0x4F0013,0x4F353B,
            0x333333,0x505050,0x696969,0x828282,0xBEBEBE,0x000000,0xFFFFFF,
        };

        private int ColorToCADColor(int iColor)
        {
            Color color = new Color(iColor);
            color.A = 0;
            return color.ToArgb();

        }
        /// <summary>
        /// Looks up a palette entry and forces alpha to 255, so the result is always a non-zero
        /// ARGB int that Android draws opaque. An index outside 0..255 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static int Color2ARGB(int iColor)
        {
            Color color = new Color(CADColors[iColor]);
            color.A = 255;
            return color.ToArgb();
        }

        private Activity m_activity;
        /// <summary>
        /// Holds the colour passed to ShowDialogColor until a tap replaces it with the chosen list
        /// entry.
        /// </summary>
        private int m_SelectedColor;
        private ColorAdapter m_colorAdapter;
        /// <summary>
        /// The sixteen swatch colours built once in the constructor; grid positions map one-to-one
        /// onto this list.
        /// </summary>
        List<int> colors;

        /// <summary>
        /// Supplies one cell per colour, with the position as both item id and list index.
        /// </summary>
        public class ColorAdapter : BaseAdapter
        {
            private Activity m_activity;
            private List<int> objects;
            private int m_idSelectionColor;

            /// <summary>
            /// ARGB value to outline in the grid; 0 means nothing is outlined, since palette values
            /// carry alpha 255 and are never 0.
            /// </summary>
            public int SelectedColor;

            public ColorAdapter(Activity activity, List<int> objects, int selectionColor)
            {
                this.m_activity = activity;
                this.objects = objects;
                this.m_idSelectionColor = selectionColor;
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override int Count
            {
                get { return this.objects.Count; }
            }

            public override Java.Lang.Object GetItem(int position)
            {
                return this.objects[position];
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // GetItem boxes the int into a Java object, and this cast unboxes it back.
                Int32 iColor = (Int32)this.GetItem(position);
                Color color = new Color(iColor);
                                
                // A recycled cell already has its layout and fixed height, so only a new cell is
                // inflated and sized.
                if (convertView == null)
                {
                    convertView = m_activity.LayoutInflater.Inflate(Resource.Layout.DialogColorsItem, parent,false);
                    int size = m_activity.Resources.GetDimensionPixelSize(Resource.Dimension.grid_dialogcolor_cellheight);
                    convertView.LayoutParameters = new AbsListView.LayoutParams(AbsListView.LayoutParams.MatchParent, size);
                }

                TextView tv = convertView.FindViewById<TextView>(Resource.Id.lbcolor);
                tv.Gravity = GravityFlags.Center;
                tv.SetBackgroundColor(color);

                // The cell background acts as a frame around the coloured label: it gets the
                // selection resource when the view is selected or matches SelectedColor, and is
                // reset to transparent otherwise so a recycled cell loses an old highlight.
                if (convertView.Selected || ((SelectedColor != 0) && (iColor == SelectedColor)))
                {
                    convertView.SetBackgroundResource(this.m_idSelectionColor);
                }
                else
                {
                    convertView.SetBackgroundResource(Android.Resource.Color.Transparent);
                }
                return convertView;
            }
        }

        /// <summary>
        /// Receives the chosen colour as an opaque ARGB int taken from the colour list.
        /// </summary>
        public delegate void EventHandler_SelectedColor(int color);
        public event EventHandler_SelectedColor OnSelectedColor;

        private AlertDialog m_ColorDialog;
        private Drawable m_GridSelector;

        /// <summary>
        /// Resource id passed on to every ColorAdapter as the background of the highlighted cell.
        /// </summary>
        private int m_idSelectionColor;

        public ColorDialog(Activity activity ,Drawable gridSelctor, int selectionColor)
        {
            // Loads Components.strList, which ShowDialogColor reads for the title and button text.
            Components.SetStrings();

            m_activity = activity;
            m_GridSelector = gridSelctor;
            m_idSelectionColor = selectionColor;
            OnSelectedColor = null;
            
            colors = new List<int>();
            // Indexes are added in pairs, so the grid shows them in this order, e.g. position 1 is
            // palette entry 13 and position 15 is entry 255.
            colors.Add(Color2ARGB(0));
            colors.Add(Color2ARGB(13));
            colors.Add(Color2ARGB(1));
            colors.Add(Color2ARGB(51));
            colors.Add(Color2ARGB(2));
            colors.Add(Color2ARGB(93));
            colors.Add(Color2ARGB(3));
            colors.Add(Color2ARGB(133));
            colors.Add(Color2ARGB(4));
            colors.Add(Color2ARGB(171));
            colors.Add(Color2ARGB(5));
            colors.Add(Color2ARGB(213));
            colors.Add(Color2ARGB(6));
            colors.Add(Color2ARGB(7));
            colors.Add(Color2ARGB(8));
            colors.Add(Color2ARGB(255));
            
        }
        
        public void ShowDialogColor(int layerColor)
        {
            // The adapter compares this value with each cell, so passing the current layer colour
            // outlines that swatch when it is in the list.
            m_SelectedColor = layerColor;
            AlertDialog.Builder msgBuilder = new AlertDialog.Builder(m_activity);
            msgBuilder.SetCancelable(false);
            msgBuilder.SetTitle(Components.strList[26]);

            View view = m_activity.LayoutInflater.Inflate(Resource.Layout.DialogColors, null);
            GridView gv = view.FindViewById<GridView>(Resource.Id.gridView1);
            // A new adapter and a new ItemClick subscription are made on each call, because the
            // view is freshly inflated each time.
            this.m_colorAdapter = new ColorAdapter(m_activity, colors, this.m_idSelectionColor);
            this.m_colorAdapter.SelectedColor = this.m_SelectedColor;
            gv.Adapter = this.m_colorAdapter;
            gv.Selector = this.m_GridSelector;
            gv.ItemClick += gridItemClick;

            msgBuilder.SetView(view);
            // The empty handler still lets the button dismiss the dialog, and with
            // SetCancelable(false) it is the only way to close it without picking a colour.
            msgBuilder.SetNeutralButton(Components.strList[4], (s, o) => { return; });
            if (m_activity != null)
            {
                m_activity.RunOnUiThread(() =>
                {
                    // The dialog is created and shown inside the UI-thread callback, so
                    // m_ColorDialog is only set once this runs; gridItemClick relies on it being
                    // set.
                    this.m_ColorDialog = msgBuilder.Create();
                    this.m_ColorDialog.Show();
                    int resID = this.m_activity.Resources.GetIdentifier("alertTitle", "id", "android");

                    // Styling is applied after Show because the dialog's views exist only once it
                    // is shown.
                    Messages.SetDivider(m_ColorDialog);
                    Messages.SetDialogButtonStyle(m_ColorDialog);
                });
            }
        }

        void gridItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Guards against a position outside the colour list before indexing it.
            if ((e.Position >= 0) && (e.Position < colors.Count))
            {
                this.m_SelectedColor = colors[e.Position];
                e.View.Selected = true;
                m_ColorDialog.Dismiss();
                // The zero test skips a colour that reads as "none"; list entries always have
                // alpha 255, so in practice only a missing subscriber prevents the call.
                if ((m_SelectedColor != 0) && (OnSelectedColor != null))
                {
                    OnSelectedColor(m_SelectedColor); 
                }
            }
        }
    }
}
