using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace MIRITIA.Components.UI
{
    /// <summary>
    /// Radio list of a dialog: one radio row per item (title, with the subtitle on a second line
    /// when given), a divider under a row when asked; SelectedItemIndex is the checked row, -1 for none.
    /// </summary>
    public class RadioGroupMenu : RadioGroup
    {
        public RadioGroupMenu(Context context) : base(context)
        {
        }

        public RadioGroupMenu(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RadioGroupMenu(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public void AddItem(string title, string subTitle, bool divider, int dividerColor, int selectionColor)
        {
            RadioButton rb = new RadioButton(Context);
            rb.Id = ChildCount + 1;
            rb.Text = string.IsNullOrEmpty(subTitle) ? title : title + "\n" + subTitle;
            AddView(rb);
            if (divider)
            {
                Separator separator = new Separator(Context, Separator.SeparatorOriantation.orizontal, 1, new Color(dividerColor), 0);
                AddView(separator);
            }
        }

        public int SelectedItemIndex
        {
            get
            {
                int index = 0;
                for (int i = 0; i < ChildCount; i++)
                {
                    RadioButton rb = GetChildAt(i) as RadioButton;
                    if (rb == null)
                        continue;
                    if (rb.Checked)
                        return index;
                    index++;
                }
                return -1;
            }
            set
            {
                int index = 0;
                for (int i = 0; i < ChildCount; i++)
                {
                    RadioButton rb = GetChildAt(i) as RadioButton;
                    if (rb == null)
                        continue;
                    if (index == value)
                        rb.Checked = true;
                    index++;
                }
            }
        }
    }
}
