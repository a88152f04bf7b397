/*
 * Builds an action bar on top of ToolBar. SetActionBarLayout creates a left icon button and a
 * title, plus a subtitle or an OK button for some layouts, and the AddButton overloads append more
 * buttons. Every button goes through DoAddButton, which picks an icon from ActionBarButton, makes
 * either a text Button or an ImageButton, hands it to the base class's AddItem, adds it with an
 * optional separator and sends its clicks to this toolbar. The left button and the text views are
 * kept in fields so Title, Subtitle and the SetLeftButton methods can change them later; until
 * SetActionBarLayout creates them, those members do nothing.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using Java.Lang;

using MIRITIA.CoreAndroid;
using MIRITIA.Components.UI;

namespace MIRITIA.Components.UI
{
    public class ActionBar : ToolBar
    {
        /// <summary>
        /// Set only by SetActionBarLayout for layouts other than layout_New; every SetLeftButton
        /// method checks it for null and does nothing while it is unset.
        /// </summary>
        ImageButton m_btnLeft;
        /// <summary>
        /// Created by SetActionBarLayout; until then Title reads as "" and ignores writes.
        /// </summary>
        TextView m_Title;
        /// <summary>
        /// Exists only after layout_DefaultWithSubtitle; for other layouts Subtitle reads "" and
        /// ignores writes.
        /// </summary>
        TextView m_Subtitle;

        public ActionBar(Context context) 
            : base(context)
        {
            InitControl(context);
        }

        public ActionBar(Context context, IAttributeSet attrs) 
            : base(context, attrs)
        {
            InitControl(context);
        }

        public override void InitControl(Context context)
        {
            base.InitControl(context);
        }

        public void SetActionBarLayout(ActionBarLayout layout)
        {
            // Zero width with weight 1 makes the title take the space left over after the
            // fixed-width left button.
            LayoutParams p = new LayoutParams(0, LayoutParams.MatchParent);
            p.Weight = 1.0f;
           
            // Each call appends new views and overwrites the fields; it removes nothing, so a
            // second call adds a second set of controls.
            switch (layout)
            {
                case ActionBarLayout.layout_Default:
                    // Fixed 80 dp left slot with no icon and no separator (showSeparator is
                    // false); it only shows an icon after SetLeftButtonIcon.
                    m_btnLeft = DoAddButton(ActionBarButton.None, 0, 0, "", false, ToolBar.SeparatorType.After, 80) as ImageButton;
                    // The left button here is only an icon holder, so it takes no clicks.
                    m_btnLeft.Clickable = false;

                    m_Title = new TextView(Context, null, MIRITIAComponents.Resource.Attribute.actionbar_TextStyle);
                    m_Title.LayoutParameters = p;
                    m_Title.Text = "";
                    this.AddView(m_Title);

                    break;

                case ActionBarLayout.layout_BackOK:
                    // Back arrow on the left with a separator after it; it stays clickable, so
                    // taps reach this toolbar's click listener.
                    m_btnLeft = DoAddButton(ActionBarButton.Back, 0, 0, "", true, ToolBar.SeparatorType.After, 80) as ImageButton;

                    m_Title = new TextView(Context, null, MIRITIAComponents.Resource.Attribute.actionbar_TextStyle);
                    m_Title.LayoutParameters = p;
                    m_Title.Text = "";
                    this.AddView(m_Title);

                    // Width 0 makes DoAddButton give the OK button weight 1, so it shares the
                    // leftover width with the title, with a separator to its left.
                    DoAddButton(ActionBarButton.OK, 0, 0, "", true, ToolBar.SeparatorType.Before, 0);

                    break;

                case ActionBarLayout.layout_DefaultWithSubtitle:
                    // Orientation is read once here; the arrangement built below does not change
                    // if the device rotates later.
                    bool isLandscape = MIRITIA.CoreAndroid.Device.IsLandscape(Context);

                    m_btnLeft = DoAddButton(ActionBarButton.None, 0, 0, "", false, ToolBar.SeparatorType.After, 80) as ImageButton;
                    m_btnLeft.Clickable = false;

                    LinearLayout panelTitle = new LinearLayout(Context);
                    // Landscape keeps the panel horizontal and reuses p, so the panel, title and
                    // subtitle all get width 0 with weight 1 and the title and subtitle split the
                    // panel's width equally.
                    if (isLandscape)
                    {
                        panelTitle.LayoutParameters = p;
                    }
                    else
                    {
                        // Portrait stacks title above subtitle, so the children need weighted
                        // heights instead of weighted widths.
                        panelTitle.Orientation = Orientation.Vertical;
                        panelTitle.LayoutParameters = p;

                        // A fresh params object with height 0 and weight 1 lets the title fill the
                        // panel's height not taken by the subtitle.
                        p = new LayoutParams(LayoutParams.MatchParent, 0);
                        p.Weight = 1.0f;
                    }

                    m_Title = new TextView(Context, null, MIRITIAComponents.Resource.Attribute.actionbar_TextStyle);
                    m_Title.LayoutParameters = p;
                    m_Title.Text = "";

                    m_Subtitle = new TextView(Context, null, MIRITIAComponents.Resource.Attribute.actionbar_TextStyle);
                    if (isLandscape)
                    {
                        m_Subtitle.SetTextAppearance(Context, StyleManager.NormalFontSmall);
                    }
                    else
                    {
                        // This changes the same params object the title was given.
                        p.Height = LayoutParams.WrapContent;
                        m_Subtitle.SetTextAppearance(Context, StyleManager.NormalFontXSmall);
                    }
                    m_Subtitle.LayoutParameters = p;
                    m_Subtitle.Text = "";
                    m_Subtitle.SetTextColor(Color.White);

                    if (isLandscape)
                    {
                        // In landscape the subtitle sits right-aligned next to the title on the
                        // same line.
                        m_Subtitle.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
                    }

                    panelTitle.AddView(m_Title);
                    panelTitle.AddView(m_Subtitle);

                    this.AddView(panelTitle);
                    break;

                case ActionBarLayout.layout_New:
                    break;
            }
        }

        /// <summary>
        /// Returns "" when SetActionBarLayout has not created the title; setting it then has no
        /// effect.
        /// </summary>
        public string Title
        {
            get
            {
                if (m_Title != null)
                {
                    return m_Title.Text;
                }
                return "";
            }
            set
            {
                if (m_Title != null)
                {
                    m_Title.Text = value;
                }
            }
        }

        /// <summary>
        /// Same rule as Title, but only layout_DefaultWithSubtitle creates the subtitle view.
        /// </summary>
        public string Subtitle
        {
            get
            {
                if (m_Subtitle != null)
                {
                    return m_Subtitle.Text;
                }
                return "";
            }
            set
            {
                if (m_Subtitle != null)
                {
                    m_Subtitle.Text = value;
                }
            }
        }

        /// <summary>
        /// Builds one button and adds it to the bar. A non-empty text gives a Button with the icon
        /// as a compound drawable; null or "" gives an ImageButton that shows only the icon. width
        /// is in dp: 0 means a weighted (stretching) button, any other value is converted to
        /// pixels. The separator is added only when showSeparator is true, placed left of the
        /// button for Before and right of it for After.
        /// </summary>
        View DoAddButton(ActionBarButton type, int id_imageLeft, int id_imageRight, string text, bool showSeparator, ToolBar.SeparatorType separatorType, int width)
        {
            // Created on every call but attached only when a separator is requested.
            ImageView Separator = new ImageView(Context, null, MIRITIAComponents.Resource.Attribute.actionbar_SeparatorStyle);
            Separator.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);

            int imageResource = 0;
            // None uses the caller's id_imageLeft (0 means no icon); the named types map to
            // built-in drawables, and any other type gets no icon.
            if (type == ActionBarButton.None)
            {
                if (id_imageLeft != 0)
                {
                    imageResource = id_imageLeft;
                }
            }
            else if (type == ActionBarButton.Back)
            {
                imageResource = MIRITIAComponents.Resource.Drawable.ic_back;
            }
            else if (type == ActionBarButton.Option)
            {
                imageResource = MIRITIAComponents.Resource.Drawable.ic_menu_more;
            }
            else if (type == ActionBarButton.OK)
            {
                imageResource = MIRITIAComponents.Resource.Drawable.ic_confirm;
            }
            else if (type == ActionBarButton.Next)
            {
                imageResource = MIRITIAComponents.Resource.Drawable.ic_next;
            }
            else if (type == ActionBarButton.List)
            {
                imageResource = MIRITIAComponents.Resource.Drawable.ic_list;
            }
            else if (type == ActionBarButton.Maps)
            {
                imageResource = MIRITIAComponents.Resource.Drawable.ic_map;
            }
            else if (type == ActionBarButton.Calendar)
            {
                imageResource = MIRITIAComponents.Resource.Drawable.ic_calendar;
            }
            else if (type == ActionBarButton.Gallery)
            {
                imageResource = MIRITIAComponents.Resource.Drawable.ic_carousel;
            }
            
            View button = null;

            // The dimension value is replaced by both branches below, so the final width depends
            // only on the width argument.
            int defaultwidth = (int)Resources.GetDimension(MIRITIAComponents.Resource.Dimension.actionbar_ButtonWidth);
            
            if (width != 0)
            {
                // For example, layout_Default's 80 dp is turned into pixels for the current screen
                // density.
                defaultwidth = MIRITIA.CoreAndroid.DimensionConverter.ConvertDpToPixel(width, Resources.DisplayMetrics);
            }
            else
            {
                defaultwidth = width;
            }
            LayoutParams buttonL = new LayoutParams(defaultwidth, LayoutParams.MatchParent);
            // A zero width only works together with a weight; weight 1 makes the button share the
            // free space with other weighted children.
            if(defaultwidth == 0)
            {
                buttonL.Weight = 1;
            }

            // Choosing between Button and ImageButton depends only on whether text has characters.
            if (text != null && text != "")
            {
                button = new Button(Context, null, MIRITIAComponents.Resource.Attribute.actionbar_ButtonStyle);
                button.LayoutParameters = buttonL;
                (button as Button).Text = text;
                (button as Button).Gravity = GravityFlags.CenterVertical | GravityFlags.Left;
                // All buttons report clicks to this toolbar, which must handle them as a click
                // listener.
                button.SetOnClickListener(this);
                // The tag holds the icon resource id; SetIconButton overwrites it when the icon
                // changes.
                button.Tag = imageResource;

                if (text.Length > 0)
                {
                    (button as Button).CompoundDrawablePadding = MIRITIA.CoreAndroid.DimensionConverter.ConvertDpToPixel(12, Resources.DisplayMetrics);
                }

                // In landscape the left icon and id_imageRight are both set even when one of them
                // is 0, and 0 means no drawable in that slot.
                if (MIRITIA.CoreAndroid.Device.IsLandscape(Context))
                {
                    button.SetPadding(8, 4, 8, 0);
                    (button as Button).SetCompoundDrawablesWithIntrinsicBounds(imageResource, 0, id_imageRight, 0);
                }
                else
                {
                    button.SetPadding(8, 4, 8, 0);

                    // In portrait the right icon is used only when there is also a left icon;
                    // otherwise only the left slot is set.
                    if (imageResource != 0 && id_imageRight != 0)
                    {
                        (button as Button).SetCompoundDrawablesWithIntrinsicBounds(imageResource, 0, id_imageRight, 0);
                    }
                    else
                    {
                        (button as Button).SetCompoundDrawablesWithIntrinsicBounds(imageResource, 0, 0, 0);
                    }
                }
            }
            else
            {
                // Icon-only button: the image is centered without scaling, with raw 8-pixel side
                // padding.
                button = new ImageButton(Context, null, MIRITIAComponents.Resource.Attribute.actionbar_ButtonStyle);
                button.LayoutParameters = buttonL;
                (button as ImageButton).SetScaleType(ImageView.ScaleType.Center);
                button.SetPadding(8, 0, 8, 0);
                button.SetOnClickListener(this);
                (button as ImageButton).SetImageResource(imageResource);
                button.Tag = imageResource;
            }

            if (button != null)
            {
                // Handed to the base class before being attached, so the base class's item list
                // holds the button as well as the child views.
                AddItem(button);

                // Before: separator first, then the button, so the separator ends up to the
                // button's left.
                if (showSeparator && separatorType == SeparatorType.Before)
                {
                    AddView(Separator);
                }

                AddView(button);

                if (showSeparator && separatorType == SeparatorType.After)
                {
                    AddView(Separator);
                }
            }
            // Callers cast the result; it is a Button when text was given and an ImageButton
            // otherwise.
            return button;
        }

        /// <summary>
        /// Appends a button with a built-in icon for type and any separator to its left; width
        /// follows DoAddButton's dp and 0 rules.
        /// </summary>
        public View AddButton(ActionBarButton type, string text, bool showSeparator, int width)
        {
            return DoAddButton(type, 0, 0, text, showSeparator, SeparatorType.Before, width);
        }

        /// <summary>
        /// Custom icons: iconLeft is the main icon and iconRight the right-hand drawable, which
        /// appears only on a text button.
        /// </summary>
        public View AddButton(int iconLeft, int iconRight, string text, bool showSeparator, int width)
        {
            return DoAddButton(ActionBarButton.None, iconLeft, iconRight, text, showSeparator, SeparatorType.Before, width);
        }

        /// <summary>
        /// Same as the icon overload without a right icon and without returning the created view.
        /// </summary>
        public void AddButtonWithImage(int id_image, string text, bool showSeparator, int width)
        {
            DoAddButton(ActionBarButton.None, id_image, 0, text, showSeparator, SeparatorType.Before, width);
        }

        /// <summary>
        /// Only Back, Option, OK and Next change the icon; any other type leaves the current image
        /// as it is.
        /// </summary>
        public void SetLeftButtonIcon(ActionBarButton type)
        {
            if (m_btnLeft != null)
            {
                int imageResource = 0;

                if (type == ActionBarButton.Back)
                {
                    imageResource = MIRITIAComponents.Resource.Drawable.ic_back;
                }
                else if (type == ActionBarButton.Option)
                {
                    imageResource = MIRITIAComponents.Resource.Drawable.ic_menu_more;
                }
                else if (type == ActionBarButton.OK)
                {
                    imageResource = MIRITIAComponents.Resource.Drawable.ic_confirm;
                }
                else if (type == ActionBarButton.Next)
                {
                    imageResource = MIRITIAComponents.Resource.Drawable.ic_next;
                }

                if (imageResource != 0)
                {
                    m_btnLeft.SetImageResource(imageResource);
                }
            }
        }

        /// <summary>
        /// Sets the resource unconditionally, so 0 clears the image.
        /// </summary>
        public void SetLeftButtonIcon(int id_image)
        {
            if (m_btnLeft != null)
            {
                m_btnLeft.SetImageResource(id_image);
            }
        }

        /// <summary>
        /// A null drawable is ignored, not used to clear the icon.
        /// </summary>
        public void SetLeftButtonIcon(Drawable icon)
        {
            if (m_btnLeft != null && icon != null)
            {
                m_btnLeft.SetImageDrawable(icon);
            }
        }

        /// <summary>
        /// width is used as pixels here, not dp as in DoAddButton; the params are assumed to be
        /// this toolbar's LayoutParams type, which DoAddButton gave the button.
        /// </summary>
        public void SetLeftButtonWidth(int width)
        {
            if (m_btnLeft != null)
            {
                LayoutParams p = (LayoutParams)m_btnLeft.LayoutParameters;
                p.Width = width;
                m_btnLeft.LayoutParameters = p;

                // Changing the params needs a new layout pass and a redraw before the bar shows
                // the new width.
                m_btnLeft.RequestLayout();
                m_btnLeft.Invalidate();
            }
        }

        #region Metody pro pouziti v listu ActionBaru

        /// <summary>
        /// Only views of exactly the Button type (text buttons from DoAddButton) are changed;
        /// image-only buttons are left alone.
        /// </summary>
        public void SetButtonText(int position, string text)
        {
            View v = GetButtonView(position);

            if (v.GetType() == typeof(Android.Widget.Button))
            {
                (v as Button).Text = text;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Maps a button type to its built-in drawable; None and any unlisted type return
        /// defaultImage.
        /// </summary>
        int GetImageResource(ActionBarButton type, int defaultImage)
        {
            int imageResource = defaultImage;
            if (type == ActionBarButton.Back)
            {
                imageResource = MIRITIAComponents.Resource.Drawable.ic_back;
            }
            else if (type == ActionBarButton.Option)
            {
                imageResource = MIRITIAComponents.Resource.Drawable.ic_menu_more;
            }
            else if (type == ActionBarButton.OK)
            {
                imageResource = MIRITIAComponents.Resource.Drawable.ic_confirm;
            }
            else if (type == ActionBarButton.Next)
            {
                imageResource = MIRITIAComponents.Resource.Drawable.ic_next;
            }
            else if (type == ActionBarButton.List)
            {
                imageResource = MIRITIAComponents.Resource.Drawable.ic_list;
            }
            else if (type == ActionBarButton.Maps)
            {
                imageResource = MIRITIAComponents.Resource.Drawable.ic_map;
            }
            else if (type == ActionBarButton.Calendar)
            {
                imageResource = MIRITIAComponents.Resource.Drawable.ic_calendar;
            }
            else if (type == ActionBarButton.Gallery)
            {
                imageResource = MIRITIAComponents.Resource.Drawable.ic_carousel;
            }
            return imageResource;
        }

        /// <summary>
        /// For a text button the tag and compound drawable change: the icon goes in the left slot
        /// in landscape and the top slot in portrait. Any other view is treated as an ImageButton
        /// and gets the image set directly.
        /// </summary>
        public void SetIconButton(int position, int imageResource)
        {
            View v = GetButtonView(position);

            if (v != null && v.GetType() == typeof(Android.Widget.Button))
            {
                (v as Button).Tag = imageResource;

                if (MIRITIA.CoreAndroid.Device.IsLandscape(Context))
                {
                    (v as Button).SetCompoundDrawablesWithIntrinsicBounds(imageResource, 0, 0, 0);
                }
                else
                {
                    (v as Button).SetCompoundDrawablesWithIntrinsicBounds(0, imageResource, 0, 0);
                }
            }
            else
            {
                (v as ImageButton).SetImageResource(imageResource);
            }
        }

        /// <summary>
        /// Types without a built-in icon resolve to 0, which clears the icon.
        /// </summary>
        public void SetIconButton(int position, ActionBarButton type)
        {
            int imageResource = GetImageResource(type, 0);

            SetIconButton(position, imageResource);
        }

        #endregion
    }
}
