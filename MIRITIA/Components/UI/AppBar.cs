/*
 * Builds the application header bar on top of ToolBar by inflating the appbar layout into the
 * control: a logo button with its separator, a title, a job name, a time label and a panel for
 * notification buttons. Static fields hold values for the whole application (fallback title,
 * current job name, logo icon) that each new instance reads in InitControl, so setting them once
 * affects every bar created afterwards. Notification buttons are inserted into the panel with
 * optional separators that share the button's tag, so SetNotyfyVisibility can show or hide a
 * button together with its separators. Logo clicks reach listeners through OnLogoItemClick, raised
 * by DoLogoItemClick.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;

namespace MIRITIA.Components.UI
{
    public class AppBar : ToolBar
    {
        /// <summary>
        /// Copied into the job name label whenever a bar is initialised; later changes do not reach
        /// existing bars.
        /// </summary>
        public static string CurrentJobName;
        /// <summary>
        /// Shown as the title when an empty title is assigned.
        /// </summary>
        public static string ApplicationTitle = "";
        /// <summary>
        /// Logo resource restored in every new bar when greater than 0; SetDefaultAppIcon keeps it
        /// in sync.
        /// </summary>
        public static int AppIcon = 0;

        ImageButton m_btnAppIco;
        Separator m_AppIcoSep;
        TextView m_Title;
        TextView m_JobName;

        /// <summary>
        /// Container for notification buttons and their separators; AddNotifyButton does nothing if
        /// the inflated layout lacks it.
        /// </summary>
        LinearLayout m_pnlNotifyButton;

        public event EventHandler OnLogoItemClick;

        public AppBar(Context context) 
            : base(context)
        {
            InitControl(context);
        }

        public AppBar(Context context, IAttributeSet attrs) 
            : base(context, attrs)
        {
            InitControl(context);
        }

        public override void InitControl(Context context)
        {
            base.InitControl(context);

            // Drops any handlers attached before initialisation.
            OnLogoItemClick = null;

            LayoutInflater inflater = LayoutInflater.From(context);
            // Inflating with this as root puts the layout's views inside the bar, so FindViewById
            // below can look them up.
            inflater.Inflate(MIRITIAComponents.Resource.Layout.appbar, this);

            m_btnAppIco = FindViewById<ImageButton>(MIRITIAComponents.Resource.Id.logo);

            if (m_btnAppIco != null)
            {
                m_btnAppIco.SetOnClickListener(this);
            }

            m_AppIcoSep = FindViewById<Separator>(MIRITIAComponents.Resource.Id.separator_logo);

            m_Title = FindViewById<TextView>(MIRITIAComponents.Resource.Id.lbTitle);
            m_JobName = FindViewById<TextView>(MIRITIAComponents.Resource.Id.lbWorkName);

            // The job name label is assumed to exist in the layout; it is read here without a null
            // check.
            m_JobName.Text = CurrentJobName;

            m_pnlNotifyButton = FindViewById<LinearLayout>(MIRITIAComponents.Resource.Id.panelButton);

            if (AppIcon > 0)
            {
                SetAppIcon(AppIcon, true);
            }
        }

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
                    // Assigning "" shows ApplicationTitle instead; the value must not be null
                    // because its Length is read.
                    if (value.Length > 0)
                    {
                        m_Title.Text = value;
                    }
                    else
                    {
                        m_Title.Text = ApplicationTitle;
                    }
                }
            }
        }

        public string JobName
        {
            get
            {
                if (m_JobName != null)
                {
                    return m_JobName.Text;
                }
                return "";
            }
            // A non-empty value shows the label and "" collapses it with Gone so it takes no
            // space; null is not accepted because Length is read.
            set
            {
                if (m_JobName != null)
                {
                    m_JobName.Text = value;

                    if (value.Length > 0)
                    {
                        m_JobName.Visibility = ViewStates.Visible;
                    }
                    else 
                    {
                        m_JobName.Visibility = ViewStates.Gone;
                    }
                }
            }
        }

        /// <summary>
        /// Inserts an icon button at index in the notification panel, with separators chosen by the
        /// flag bits of separatorType. The button and its separators share tag, so the tag-based
        /// methods can find them. Returns null when the panel is missing.
        /// </summary>
        public ImageButton AddNotifyButton(int id_image, int tag, SeparatorType separatorType, int index = 0)
        {
            ImageButton button = null;

            if (m_pnlNotifyButton != null)
            {
                button = new ImageButton(Context, null, MIRITIAComponents.Resource.Attribute.actionbar_ButtonStyle);
                LinearLayout.LayoutParams buttonL = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
                button.LayoutParameters = buttonL;
                button.SetImageResource(id_image);
                button.SetScaleType(ImageView.ScaleType.Center);
                button.SetOnClickListener(this);
                button.Tag = tag;
                button.SetPadding(MIRITIA.CoreAndroid.DimensionConverter.ConvertDpToPixel(8, Context.Resources.DisplayMetrics), 
                        0, MIRITIA.CoreAndroid.DimensionConverter.ConvertDpToPixel(8, Context.Resources.DisplayMetrics), 0);

                // Registered with the base class as well, so SetNotyfyIcon can find it in m_Items
                // by tag.
                AddItem(button);

                bool needUpdateIndex = false;

                // An index past the end is clamped to the end, and needUpdateIndex records that
                // the button is being appended.
                if (index > m_pnlNotifyButton.ChildCount)
                {
                    index = m_pnlNotifyButton.ChildCount;
                    needUpdateIndex = true;
                }

                // With index inside the panel, the After separator goes in first; the button
                // inserted at the same index then pushes it to the right.
                if ((separatorType & ToolBar.SeparatorType.After) == ToolBar.SeparatorType.After)
                {
                    int paddingSep = MIRITIA.CoreAndroid.DimensionConverter.DPToPixel(Context, 4);
                    Separator Sep = new Separator(Context, Separator.SeparatorOriantation.vertical, 1, Color.White, paddingSep, paddingSep);
                    Sep.Tag = tag;
                    m_pnlNotifyButton.AddView(Sep, index);

                    if (needUpdateIndex)
                    {
                        index++;
                        needUpdateIndex = false;
                    }
                }

                if (index > m_pnlNotifyButton.ChildCount)
                {
                    index = m_pnlNotifyButton.ChildCount;
                    needUpdateIndex = true;
                }

                // Appending at the end uses the plain AddView overload; otherwise the button is
                // inserted at index.
                if (index == m_pnlNotifyButton.ChildCount)
                {
                    m_pnlNotifyButton.AddView(button);
                }
                else
                {
                    m_pnlNotifyButton.AddView(button, index);
                }

                // When appended, index is moved to the button's own position so a Before separator
                // lands just left of it; with 2 children and index 9: index 2, button at 2,
                // separator inserted at 2, button moves to 3.
                if (needUpdateIndex)
                {
                    index = m_pnlNotifyButton.ChildCount - 1;
                    needUpdateIndex = false;
                }

                if ((separatorType & ToolBar.SeparatorType.Before) == ToolBar.SeparatorType.Before)
                {
                    int paddingSep = MIRITIA.CoreAndroid.DimensionConverter.DPToPixel(Context, 4);
                    Separator Sep = new Separator(Context, Separator.SeparatorOriantation.vertical, 1, Color.White, paddingSep, paddingSep);
                    Sep.Tag = tag;
                    m_pnlNotifyButton.AddView(Sep, index);
                }
            }
            return button;
        }

        /// <summary>
        /// Like SetAppIcon, but also stores the icon in the static AppIcon (0 when hidden) so bars
        /// created later show the same logo.
        /// </summary>
        public void SetDefaultAppIcon(int id_image, bool visible)
        {
            if (m_btnAppIco != null)
            {
                if (visible)
                {
                    AppIcon = id_image;
                }
                else
                {
                    AppIcon = 0;
                }
                SetAppIcon(id_image, visible);
            }
        }

        /// <summary>
        /// Affects only this bar; called with no arguments it clears the image and hides the logo.
        /// </summary>
        public void SetAppIcon(int id_image = 0, bool visible = false)
        {
            if (m_btnAppIco != null)
            {
                m_btnAppIco.SetImageResource(id_image);
                SetAppIconVisibility(visible);
            }
        }

        /// <summary>
        /// The logo separator is shown and hidden together with the logo; Gone removes both from
        /// the layout.
        /// </summary>
        public void SetAppIconVisibility(bool visible)
        {
            if (m_btnAppIco != null)
            {
                if (visible)
                {
                    m_btnAppIco.Visibility = ViewStates.Visible;
                    this.m_AppIcoSep.Visibility = ViewStates.Visible;
                }
                else
                {
                    m_btnAppIco.Visibility = ViewStates.Gone;
                    this.m_AppIcoSep.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Searches the base class's m_Items for the first view whose tag matches, changes its
        /// image and passes that view's list index to SetButtonVisibility. Separators are not
        /// changed here.
        /// </summary>
        public void SetNotyfyIcon(int tag, int id_image, ViewStates visibility)
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                if ((int)m_Items[i].Tag == tag)
                {
                    ((ImageView)m_Items[i]).SetImageResource(id_image);
                    SetButtonVisibility(i, visibility);
                    break;
                }
            }
        }

        /// <summary>
        /// Changes every panel child with this tag, so a notification button's separators are shown
        /// or hidden with it.
        /// </summary>
        public void SetNotyfyVisibility(int tag, ViewStates visibility)
        {
            for (int i = 0; i < m_pnlNotifyButton.ChildCount; i++)
            {
                View button = m_pnlNotifyButton.GetChildAt(i);
                if ((int)button.Tag == tag)
                {
                    button.Visibility = visibility;
                }
            }
        }

        /// <summary>
        /// Makes the title fill the bar both ways and centers its text vertically.
        /// </summary>
        public void UpdateLayout()
        {
            LinearLayout.LayoutParams p = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            m_Title.LayoutParameters = p;

            m_Title.Gravity = GravityFlags.CenterVertical;
        }

        /// <summary>
        /// Raises OnLogoItemClick with the logo button as sender; does nothing when no handler is
        /// attached.
        /// </summary>
        internal void DoLogoItemClick()
        {
            if(OnLogoItemClick != null)
            {
                OnLogoItemClick(m_btnAppIco, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Looked up on every access; it is null when the inflated layout has no time label.
        /// </summary>
        public TextView TimeView
        {
            get {

                return FindViewById<TextView>(MIRITIAComponents.Resource.Id.lbTime);
            }
        }
    }
}
