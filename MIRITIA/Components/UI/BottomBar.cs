/*
 * Builds a bottom button bar on top of ToolBar. Callers add buttons by a predefined
 * BottomBarButton type, by a drawable id, or by both, with optional text, weight and visibility,
 * and every overload passes into DoAddButton. DoAddButton picks a text Button or an icon-only
 * ImageButton and sizes it by weight along the bar's orientation. It places the icon according to
 * one-row mode and device orientation, then registers the button through AddItem so clicks reach
 * ToolBar.OnClick. Each button keeps its drawable id in Tag, which the enable, icon and layout
 * updates read back to restore the icon. Separators and spaces are added as children but not as
 * items, so item positions count only real buttons.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Orientation = Android.Widget.Orientation;
using MIRITIAComponents;
namespace MIRITIA.Components.UI
{
    public class BottomBar : ToolBar
    {
        /// <summary>
        /// When true, text buttons get their icon on the left with single-line padding. DoAddButton
        /// reads it when a button is added, so it has to be set before adding buttons for that
        /// styling to apply.
        /// </summary>
        bool m_OneRow;

        /// <summary>
        /// Index in m_Items of the most recently added Back button, or -1 while none has been
        /// added.
        /// </summary>
        int m_ButtonBackIndex = -1;

        public BottomBar(Context context) : base(context)
        {
            // ToolBar's constructor already dispatches to this override, so this call runs
            // InitControl a second time and replaces m_Items with a new empty list before any
            // button exists.
            this.InitControl(context);
        }

        public BottomBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.InitControl(context);
        }

        /// <summary>
        /// InitControl is not called on this path, so m_Items stays null here.
        /// </summary>
        public BottomBar(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override void InitControl(Context context)
        {
            base.InitControl(context);
        }

        // metodo chiamati dalla parent activity
        // primo controllo
        public void AddButton(BottomBarButton type)
        {
            this.DoAddButton(type, 0, "", ViewStates.Visible, 0);
        }

        public void AddButton(BottomBarButton type, int weight)
        {
            this.DoAddButton(type, 0, "", ViewStates.Visible, weight);
        }

        // button con testo personalizzato
        // secondo controllo
        public void AddButton(BottomBarButton type, String text)
        {
            this.DoAddButton(type, 0, text, ViewStates.Visible, 0);
        }

        // button con immagine personalizzata
        // terzo controllo
        public void AddButton(int id_image)
        {
            // Type None makes GetImageResource fall back to id_image.
            this.DoAddButton(BottomBarButton.None, id_image, "", ViewStates.Visible, 0);

        }

        public void AddButton(int id_image, int weight)
        {
            this.DoAddButton(BottomBarButton.None, id_image, "", ViewStates.Visible, weight);
        }

        public void AddButton(BottomBarButton type, String text, int weight)
        {
            this.DoAddButton(type, 0, text, ViewStates.Visible, weight);
        }

        public void AddButton(BottomBarButton type, String text, ViewStates visible)
        {
            this.DoAddButton(type, 0, text, visible, 0);
        }

        public void AddButton(BottomBarButton type, String text, ViewStates visible, int weight)
        {
            this.DoAddButton(type, 0, text, visible, weight);
        }

        public void AddButtonWithImage(int id_image, String text, ViewStates visible, int weight)
        {
            this.DoAddButton(BottomBarButton.None, id_image, text, visible, weight);
        }

        /// <summary>
        /// Creates one button view and appends it. Non-empty text yields a Button with text and a
        /// compound icon; otherwise an ImageButton shows the icon alone. A zero weight counts as 1,
        /// so buttons share space equally unless weights are given: with weights 0, 2 and 0 the
        /// middle button takes half the bar.
        /// </summary>
        void DoAddButton(BottomBarButton type, int id_image, String text, ViewStates visible, int weight)
        {
            // determino posizione immagine
            LinearLayout.LayoutParams layoutParams = null;
            // The size along the bar is 0 so that the weight decides it, while the cross size
            // fills the bar.
            if (this.Orientation == Android.Widget.Orientation.Horizontal)
            {
                layoutParams = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.MatchParent);
            }
            else
            {
                layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 0);
            }
            if (weight == 0)
            {
                layoutParams.Weight = 1;
            }
            else
            {
                layoutParams.Weight = weight;
            }

            int imageResource = this.GetImageResource(type, id_image);
            View v = null;
            if (text != null && text != "")
            { //button con testo

                // Both button kinds use the bottombar_ButtonStyle theme attribute as their default
                // style, and the bar itself is their click listener.
                v = new Button(base.Context, null, Resource.Attribute.bottombar_ButtonStyle);//tipo = button
                v.LayoutParameters = layoutParams;
                ((Button)v).Text = text;
                ((TextView)v).Gravity = GravityFlags.Center;

                v.SetOnClickListener(this);
                // The drawable id is kept in Tag so that SetButtonEnabled, SetIconButton and
                // UpdateLayout can put the icon back later. It is 0 when no image applies.
                v.Tag = imageResource;
                ((TextView)v).SetSingleLine(true);

                // There are three layouts. One-row puts the icon left of the text. Two-row in
                // landscape puts it on the left on a horizontal bar and above the text on a
                // vertical one. Two-row in portrait puts it above the text.
                if (m_OneRow) // button one line
                {
                    if (imageResource > 0)
                    {
                        int paddingRight = base.Resources.GetDrawable(imageResource).IntrinsicWidth;

                        // Right padding grows by the icon's intrinsic width, offsetting the icon
                        // drawn on the left. For example, a 48 px icon gives left padding 12 and
                        // right padding 56.
                        v.SetPadding(12, 0, 8 + paddingRight, 0);
                        ((TextView)v).SetCompoundDrawablesWithIntrinsicBounds(imageResource, 0, 0, 0);
                    }
                }
                else if (MIRITIA.CoreAndroid.Device.IsLandscape(base.Context)) // dimensione button de 2 barra landscape
                {
                    if (this.Orientation == Orientation.Horizontal)
                    {
                        // Text is left-aligned beside the icon only when there is one; otherwise
                        // it keeps centred gravity.
                        if (imageResource > 0)
                        {
                            ((TextView)v).Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
                        }
                        ((TextView)v).SetCompoundDrawablesWithIntrinsicBounds(imageResource, 0, 0, 0);
                    }
                    else
                    {
                        v.SetPadding(2, 8, 2, 8);
                        ((TextView)v).SetCompoundDrawablesWithIntrinsicBounds(0, imageResource, 0, 0);
                    }

                }
                else
                {

                    v.SetPadding(8, 2, 8, 0);
                    ((TextView)v).SetCompoundDrawablesWithIntrinsicBounds(0, imageResource, 0, 0);

                }




            }
            else
            { // button con icona
                // For an icon-only button, the image is centred without scaling.
                v = new ImageButton(base.Context, null, Resource.Attribute.bottombar_ButtonStyle);
                v.LayoutParameters = layoutParams;
                ((ImageView)v).SetScaleType(ImageView.ScaleType.Center);
                v.SetPadding(8, 0, 8, 0);
                v.SetOnClickListener(this);
                ((ImageView)v).SetImageResource(imageResource);
                v.Tag = imageResource;

            }

            if (v != null)
            {
                // A space takes its weighted share of room but stays invisible and unclickable. It
                // is not added to m_Items, so it has no item position, and its string Tag lets
                // SetSpaceVisibility find it.
                if (type == BottomBarButton.Space)
                {
                    v.Visibility = ViewStates.Invisible;
                    v.Clickable = false;
                    v.Tag = "space";
                }
                else
                {
                    this.AddItem(v);
                    // AddItem has just appended the view, so Count - 1 is its position.
                    if (type == BottomBarButton.Back)
                        this.m_ButtonBackIndex = this.m_Items.Count - 1;
                }
                // A space keeps Invisible when the caller asks for Visible; any other state the
                // caller passes is applied as given.
                if (type != BottomBarButton.Space || visible != ViewStates.Visible)
                    v.Visibility = visible;
                // Every view, spaces included, becomes a child in adding order, after any
                // separators added before it.
                this.AddView(v);
            }
        }

        // primo controllo
        public void AddSeparator(int margin = 0)
        {
            // The default separator is opaque light grey and 1 px thick, with an optional margin.
            this.DoAddSeparator(Android.Graphics.Color.Argb(255, 192, 192, 192), margin);
        }

        // secondo controllo
        public void AddSeparator(Android.Graphics.Color color)
        {
            this.DoAddSeparator(color);
        }

        // terzo controllo
        void DoAddSeparator(Android.Graphics.Color color, int margin = 0)
        {
            Separator separator = null;

            if (this.Orientation == Orientation.Horizontal)
            {
                // Separators run across the bar: vertical lines in a horizontal bar, horizontal
                // lines in a vertical one. They are children only, never items.
                separator = new Separator(base.Context, Separator.SeparatorOriantation.vertical, 1, color, margin);
            }
            else
            {
                separator = new Separator(base.Context, Separator.SeparatorOriantation.orizontal, 1, color, margin);
            }
            this.AddView(separator);
        }

        /// <summary>
        /// Maps a predefined button type to its drawable id. Any other type, such as None or Space,
        /// returns defaultImage, which is 0 when no custom image was given.
        /// </summary>
        int GetImageResource(BottomBarButton type, int defaultImage)
        {

            int imageResource = 0;

            switch (type)
            {
                case BottomBarButton.Back:
                    imageResource = Resource.Drawable.ic_back;
                    break;
                case BottomBarButton.Add:
                    imageResource = Resource.Drawable.ic_add;
                    break;
                case BottomBarButton.OK:
                    imageResource = Resource.Drawable.ic_ok;
                    break;
                case BottomBarButton.Undo:
                    imageResource = Resource.Drawable.ic_undo;
                    break;
                case BottomBarButton.Save:
                    imageResource = Resource.Drawable.ic_save;
                    break;
                case BottomBarButton.Next:
                    imageResource = Resource.Drawable.ic_next;
                    break;
                case BottomBarButton.Option:
                    imageResource = Resource.Drawable.ic_menu_more;
                    break;
                case BottomBarButton.Refresh:
                    imageResource = Resource.Drawable.ic_refresh;
                    break;
                case BottomBarButton.Search:
                    imageResource = Resource.Drawable.ic_search;
                    break;
                case BottomBarButton.Delete:
                    imageResource = Resource.Drawable.ic_delete;
                    break;
                case BottomBarButton.Share:
                    imageResource = Resource.Drawable.ic_share_w;
                    break;
                case BottomBarButton.Down:
                    imageResource = Resource.Drawable.ic_edit_down_white;
                    break;
                case BottomBarButton.Up:
                    imageResource = Resource.Drawable.ic_edit_up_white;
                    break;
                case BottomBarButton.Select:
                    imageResource = Resource.Drawable.ic_select;
                    break;
                case BottomBarButton.Edit:
                    imageResource = Resource.Drawable.ic_edit;
                    break;
                case BottomBarButton.Play:
                    imageResource = Resource.Drawable.ic_play;
                    break;
                case BottomBarButton.Stop:
                    imageResource = Resource.Drawable.ic_stop;
                    break;
                case BottomBarButton.Download:
                    imageResource = Resource.Drawable.ic_download;
                    break;
                case BottomBarButton.Photo:
                    imageResource = Resource.Drawable.ic_camera_w;
                    break;
                case BottomBarButton.Add_Circle:
                    imageResource = Resource.Drawable.ic_add_circle;
                    break;
                case BottomBarButton.OK_Circle:
                    imageResource = Resource.Drawable.ic_ok_circle;
                    break;
                case BottomBarButton.Tools:
                    imageResource = Resource.Drawable.ic_menu_tools;
                    break;
                case BottomBarButton.Cancel:
                    imageResource = Resource.Drawable.ic_cancel;
                    break;
                default:
                    {// personalize image
                        if (defaultImage != 0)
                        {
                            imageResource = defaultImage;
                        }
                        break;
                    }
            }
            return imageResource;
        }

        // secondo controllo
        public void AddSeparator(int size, Android.Graphics.Color separatorColor)
        {
            // This overload always creates a vertical separator of the given thickness, whatever
            // the bar's orientation.
            Separator separator = new Separator(base.Context, Separator.SeparatorOriantation.vertical, size, separatorColor, 0);
            this.AddView(separator);
        }

        /// <summary>
        /// A disabled text Button is detached from the click listener and loses its icon unless
        /// showIcon is true. Re-enabling reattaches the listener and redraws the icon from Tag, on
        /// the left in landscape and above the text in portrait. ImageButtons only change Enabled,
        /// and out-of-range positions are ignored.
        /// </summary>
        public override void SetButtonEnabled(int position, bool enabled, bool showIcon = false)
        {

            if (this.m_Items != null)
            {
                if (position >= 0 && position <= this.m_Items.Count - 1)
                {
                    View v = this.m_Items[position];
                    if (v != null)
                    {
                        v.Enabled = enabled;
                        if (v is Button)
                        {
                            if (!enabled)
                            {
                                // nessun background (oltre a rendere invisibile il button)
                                if (!showIcon)
                                    ((Button)v).SetCompoundDrawablesWithIntrinsicBounds(0, 0, 0, 0);
                                v.SetOnClickListener(null);
                            }
                            else
                            {
                                v.SetOnClickListener(this);
                                if (MIRITIA.CoreAndroid.Device.IsLandscape(base.Context))
                                    ((Button)v).SetCompoundDrawablesWithIntrinsicBounds((int)v.Tag, 0, 0, 0);
                                else
                                    ((Button)v).SetCompoundDrawablesWithIntrinsicBounds(0, (int)v.Tag, 0, 0);
                            }
                        }

                        this.Invalidate();
                        this.RequestLayout();
                    }
                }
            }
        }

        public void SetButtonText(int position, String text)
        {
            View v = this.GetButtonView(position);
            if (v != null)
            {
                // This is an exact type check: only plain Buttons take text, while ImageButtons
                // and Button subclasses are left unchanged.
                if (v.GetType() == typeof(Button))
                {
                    ((Button)v).Text = text;//tipo = button
                    this.Invalidate();
                }
            }
        }

        public void SetButtonBackgroundDrawable(int position, Drawable drawable)
        {
            View v = this.GetButtonView(position);
            if (v != null)
            {
                if (v.GetType() == typeof(Button))
                {
                    v.SetBackgroundDrawable(drawable);//tipo = button
                    this.Invalidate();
                }
            }
        }

        public void SetButtonBackgroundResource(int position, int resid)
        {
            View v = this.GetButtonView(position);
            if (v != null)
            {
                if (v.GetType() == typeof(Button))
                {
                    v.SetBackgroundResource(resid);//tipo = button
                    this.Invalidate();
                    return;
                }

                // For an ImageButton the resource replaces the shown image, not the background.
                if (v.GetType() == typeof(ImageButton))//tipo = button
                {
                    ((ImageButton)v).SetImageResource(resid);
                    this.Invalidate();
                }
            }
        }

        public void SetSpaceVisibility(ViewStates visibility)
        {
            // Finds the first child tagged as a space, searching the bar's views rather than
            // m_Items, where spaces are not kept.
            View v = this.FindViewWithTag("space");
            if (v != null)
            {
                v.Visibility = visibility;
            }
        }

        public void SetIconButton(int position, int imageResource)
        {
            View v = this.GetButtonView(position);
            if (v != null)
            {
                if (v.GetType() == typeof(Button))
                {
                    ((Button)v).Tag = imageResource;
                    if (MIRITIA.CoreAndroid.Device.IsLandscape(base.Context))
                        ((Button)v).SetCompoundDrawablesWithIntrinsicBounds(imageResource, 0, 0, 0);//tipo = button
                    else
                        ((Button)v).SetCompoundDrawablesWithIntrinsicBounds(0, imageResource, 0, 0);//tipo = button
                    return;
                }
                ((ImageButton)v).SetImageResource(imageResource);
            }
        }

        public void SetIconButton(int position, BottomBarButton type)
        {
            // The default of 0 means a type without a predefined icon, such as None, clears the
            // icon.
            int imageResource = this.GetImageResource(type, 0);
            this.SetIconButton(position, imageResource);
        }

        /// <summary>
        /// Reapplies two-row icon placement to every plain Button item from its Tag, based on
        /// device orientation: left of the text in landscape, above it in portrait. In one-row mode
        /// nothing changes, so existing buttons keep the styling they got when added.
        /// </summary>
        public void UpdateLayout()
        {

            // aggiona button di due righe per visualizzare l'icona correttamente
            for (int i = 0; i < this.m_Items.Count; i++)
            {
                if (this.m_Items[i].GetType() == typeof(Button))
                {
                    Button button = this.m_Items[i] as Button;
                    int imageResource = (int)button.Tag;
                    if (!m_OneRow)
                    {
                        if (MIRITIA.CoreAndroid.Device.IsLandscape(base.Context))
                        {
                            button.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
                            button.SetCompoundDrawablesWithIntrinsicBounds(imageResource, 0, 0, 0);
                        }
                        else
                        {
                            button.Gravity = GravityFlags.Center;
                            button.SetPadding(8, 2, 8, 0);
                            button.SetCompoundDrawablesWithIntrinsicBounds(0, imageResource, 0, 0);
                        }
                    }
                }
            }
        }

        public bool OneRow
        {
            get { return this.m_OneRow; }
            // The setter re-runs UpdateLayout at once; switching to one row does not restyle
            // buttons already added.
            set { this.m_OneRow = value; this.UpdateLayout(); }
        }

        public int BackButtonIndex { get { return m_ButtonBackIndex; } }
    }
}
