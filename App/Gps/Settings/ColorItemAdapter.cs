/*
 * Supplies list rows for a settings colour list from an untyped ArrayList of ColorItem entries.
 * The constructor fixes a header text colour from the ColorKind it is given. GetView reads entries
 * through the indexer and draws header rows as a single coloured title, and other rows as a title
 * and a value side by side. Count and the indexer both treat a null Items list as empty, so the
 * list shows nothing until Items is assigned.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Object = System.Object;

namespace App.Gps.Settings
{
    class ColorItemAdapter : BaseAdapter<ColorItem>
    {
        /// <summary>
        /// Chooses which of three resource strings supplies the header text colour.
        /// </summary>
        public enum ColorKind
        {
            Primary = 0,
            Secondary = 1,
            Tertiary = 2
        }

        private Activity m_Activity;
        private System.Collections.ArrayList m_Items = null;
        private ColorKind m_CellType;                              // The type of cell used
        Android.Graphics.Color m_TextColor;                        // The text label colour
        int m_Size;                                                // Image size in pixels

        public ColorItemAdapter(Activity activity, Context context, ColorKind cellType)
        {
            m_Activity = activity;
            m_Items = null;

            m_CellType = cellType;

            // Set menu colours based on menu type
            m_TextColor = Android.Graphics.Color.Black;

            // Black stays only for a ColorKind value outside the three named ones.
            // Color.ParseColor throws if the resource string is not a colour it can parse.
            switch(m_CellType)
            {
                case ColorKind.Primary:
                    m_TextColor = Android.Graphics.Color.ParseColor(ResourceStrings.ReadPrefixedString(3806));
                    break;

                case ColorKind.Secondary:
                    m_TextColor = Android.Graphics.Color.ParseColor(ResourceStrings.ReadPrefixedString(2145));
                    break;

                case ColorKind.Tertiary:
                    m_TextColor = Android.Graphics.Color.ParseColor(ResourceStrings.ReadPrefixedString(4478));
                    break;
            }

            m_Size = MIRITIA.CoreAndroid.DimensionConverter.DPToPixel(m_Activity, 24);
        }

        public System.Collections.ArrayList Items
        {
            get { return m_Items; }
            set { m_Items = value; }
        }

        /// <summary>
        /// Ids are positions, so an entry's id changes when entries are inserted or removed ahead
        /// of it.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override ColorItem this[int position] {
            get
            {
                if (m_Items != null)
                {
                    // The as cast yields null for an entry that is not a ColorItem, and GetView
                    // then returns a row with an empty title. A position past the end throws from
                    // ArrayList.
                    return m_Items[position] as ColorItem;
                }

                return null;
            }
        }
                        
        /// <summary>
        /// A header row shows its title alone in the cell colour; other rows show title and value.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ColorItem item = this[position];
            // Each call builds a new row and does not read convertView. Both text views get width
            // 0 with weight 1, so a value row splits the width evenly, while a header's lone title
            // fills the whole row.
            LinearLayout row = new LinearLayout(m_Activity);
            row.Orientation = Android.Widget.Orientation.Horizontal;
            TextView title = new TextView(m_Activity);
            row.AddView(title, new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1));
            if (item == null)
                return row;
            title.Text = item.Title;
            if (item.IsHeader)
            {
                title.SetTextColor(m_TextColor);
                return row;
            }
            TextView value = new TextView(m_Activity);
            value.Text = item.Value;
            row.AddView(value, new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1));
            return row;
        }

        public override int Count
        {
            get
            {
                if (m_Items != null)
                {
                    return m_Items.Count;
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}
