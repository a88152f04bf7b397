/*
 * Compound menu row that inflates the Menu_Item layout into itself. It exposes an icon, a main
 * text, two optional sub-texts, a trailing next icon and a details button. InitControl looks up
 * the child views, applies attributes from the Menu styleable when the row comes from XML, and
 * then calls SetMenuItemType to show or hide the sub-texts for the row type. The Type setter
 * reruns that step. The Enabled setter swaps the icon image and switches the main text between the
 * style IDs held in TextStyleID and TextStyleDisabledID.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using MIRITIAComponents;

namespace MIRITIA.Components.UI
{
    public class MenuItem : LinearLayout
    {
        protected ImageView m_MenuIco;
        protected TextView m_MenuText;
        protected TextView m_MenuSubText1;
        protected TextView m_MenuSubText2;
        protected ImageView m_MenuIcoNext;
        protected LinearLayout pnlText;

        /// <summary>
        /// Defaults used when the row is created without XML attributes: icon and text visible,
        /// empty text.
        /// </summary>
        bool m_ShowIco = true;
        Drawable m_Ico;
        bool m_ShowText = true;
        string m_Text = "";

        /// <summary>
        /// Assigned only here, so InitControl always makes the next icon visible.
        /// </summary>
        private bool m_ShowNextButton = true;

        private LinearLayout m_lytBtnDetails;
        private Button m_btnDetails;

        private Separator m_separator;

        /// <summary>
        /// Style resource IDs for the main text when enabled and disabled. Both are 0 until
        /// assigned, and the disabled one is never read from XML.
        /// </summary>
        int m_TextStyle;
        int m_TextStyleDisabled;

        bool m_centered = false;

        MenuItemType m_MenuType = MenuItemType.Default;

        object m_object;

		public MenuItem(Context context) :
				base(context)
		{
            InitControl(context, null, MenuItemType.Default);
        }
        public MenuItem(Context context, MenuItemType type) :
            base(context)
        {
            InitControl(context, null, type);
        }
		public MenuItem(Context context, IAttributeSet attrs) :
				base(context, attrs)
		{
			InitControl (context, attrs, MenuItemType.Default);
		}

		/// <summary>
		/// The layout has to be inflated before the lookups. The Text and SubText accessors check
		/// these view fields for null, while the other members use the views directly.
		/// </summary>
		protected void InitControl (Context context, IAttributeSet attrs, MenuItemType type)
		{
            LayoutInflater.From(context).Inflate(Resource.Layout.Menu_Item, this);
            m_MenuType = type;
            m_MenuIco = FindViewById<ImageView>(Resource.Id.menu_ico);
            m_MenuText = FindViewById<TextView>(Resource.Id.menu_text);
            m_MenuSubText1 = FindViewById<TextView>(Resource.Id.menu_subtext1);
            m_MenuSubText2 = FindViewById<TextView>(Resource.Id.menu_subtext2);
            m_MenuIcoNext = FindViewById<ImageView>(Resource.Id.menu_iconext);
            m_lytBtnDetails = FindViewById<LinearLayout>(Resource.Id.lytBtnDetails);
            m_btnDetails = FindViewById<Button>(Resource.Id.btnDetails);
            pnlText = FindViewById<LinearLayout>(Resource.Id.pnlText);

			if (attrs != null) 
			{
				global::Android.Content.Res.TypedArray a = 
							context.ObtainStyledAttributes (attrs, Resource.Styleable.Menu);
				// Attribute defaults keep the icon and text visible. A missing text attribute
				// yields null, which is replaced below by an empty string so the label is never
				// given null.
				m_ShowIco = a.GetBoolean (Resource.Styleable.Menu_showicon, true);	
				m_Ico = a.GetDrawable (Resource.Styleable.Menu_icon);
				m_ShowText = a.GetBoolean (Resource.Styleable.Menu_showtext, true);		
				m_Text = a.GetString (Resource.Styleable.Menu_text);
                m_TextStyle = a.GetResourceId(Resource.Styleable.Menu_textstyle, 0);				

				if (m_Text == null)
				{
						m_Text="";
				}
				// The TypedArray is released once all values have been read.
				a.Recycle ();
			}

			// A hidden icon is Gone and gives up its space, whereas hidden text below is Invisible
			// and keeps its space in the row.
			if (m_ShowIco)
				m_MenuIco.Visibility = ViewStates.Visible;
			else
				m_MenuIco.Visibility = ViewStates.Gone;

			// The attribute icon becomes the view's background. The Enabled setter later sets an
			// image, which is drawn on top of it.
			if (m_Ico != null)
                m_MenuIco.SetBackgroundDrawable(m_Ico);

			if (m_ShowText)
				m_MenuText.Visibility = ViewStates.Visible;
			else
				m_MenuText.Visibility = ViewStates.Invisible;

            m_MenuText.Text = m_Text;  
            m_MenuText.SetTextAppearance(context, m_TextStyle);
        
            if (m_ShowNextButton)
                m_MenuIcoNext.Visibility = ViewStates.Visible;
            else
                m_MenuIcoNext.Visibility = ViewStates.Gone;

            // Sub-text visibility depends on m_MenuType, so the type has to be assigned first, as
            // it is above.
            SetMenuItemType();

            // The sub-texts use StyleManager.NormalFontSmall here for every row type.
            m_MenuSubText1.SetTextAppearance(context, StyleManager.NormalFontSmall);
            m_MenuSubText2.SetTextAppearance(context, StyleManager.NormalFontSmall);
		}

        /// <summary>
        /// Default hides both sub-texts, TwoLine shows the first and ThreeLine shows both, and any
        /// shown line is allowed to wrap. Any other value leaves visibility as it was. The 8-pixel
        /// padding on the text panel is applied in every case.
        /// </summary>
        private void SetMenuItemType()
        {
            switch (m_MenuType)
            {
                case MenuItemType.Default:
                    m_MenuSubText1.Visibility = ViewStates.Gone;
                    m_MenuSubText2.Visibility = ViewStates.Gone;
                    break;
                case MenuItemType.TwoLine:
                    m_MenuSubText1.Visibility = ViewStates.Visible;
                    m_MenuSubText2.Visibility = ViewStates.Gone;
                    m_MenuSubText1.SetSingleLine(false);
                    break;
                case MenuItemType.ThreeLine:
                    m_MenuSubText1.Visibility = ViewStates.Visible;
                    m_MenuSubText2.Visibility = ViewStates.Visible;
                    m_MenuSubText1.SetSingleLine(false);
                    m_MenuSubText2.SetSingleLine(false);
                    break;
                default:
                    break;
            }
            pnlText.SetPadding(8, 8, 8, 8);
        }

		/// <summary>
		/// Returns an empty string when the label view was not found and ignores writes in that
		/// case; SubText1 and SubText2 follow the same rule.
		/// </summary>
		public string Text 
		{
			get 
			{
                if (m_MenuText != null)
        			return m_MenuText.Text;
                return "";
			}
			set 
			{
                if (m_MenuText != null)
        			m_MenuText.Text = value;
			}
		}
        public string SubText1
        {
            get
            {
                if (m_MenuSubText1 != null)
                    return m_MenuSubText1.Text;
                return "";
            }
            set
            {
                if (m_MenuSubText1 != null)
                    m_MenuSubText1.Text = value;
            }
        }
        /// <summary>
        /// Write-only: puts spanned styled text on the first sub-text line. SubHTMLText2 does the
        /// same for the second line.
        /// </summary>
        public ISpanned SubHTMLText1
        {
            set
            {
                if (m_MenuSubText1 != null)
                    m_MenuSubText1.SetText(value,TextView.BufferType.Spannable);
            }
        }
        public string SubText2
        {
            get
            {
                if (m_MenuSubText2 != null)
                    return m_MenuSubText2.Text;
                return "";
            }
            set
            {
                if (m_MenuSubText2 != null)
                    m_MenuSubText2.Text = value;
            }
        }
        public ISpanned SubHTMLText2
        {
            set
            {
                if (m_MenuSubText2 != null)
                    m_MenuSubText2.SetText(value, TextView.BufferType.Spannable);
            }
        }
        /// <summary>
        /// Only stored for callers; nothing in this class adds it to the layout.
        /// </summary>
        public Separator  Separator
        {
            get
            {
                return m_separator;
            }
            set
            {
                m_separator = value;
            }
        }
        /// <summary>
        /// Reapplies sub-text visibility only when the type actually changes.
        /// </summary>
        public MenuItemType Type
        {
            get
            {
                return m_MenuType;
            }
            set
            {
                if (m_MenuType != value)
                {
                    m_MenuType = value;
                    SetMenuItemType();
                }
            }
        }
        public ImageView MenuIcon
        {
            get
            {
                return m_MenuIco;
            }
        }

        public LinearLayout ButtonDetailsLayout
        {
            get {
                return m_lytBtnDetails;
            }
        }

        public Button ButtonDetails
        {
            get
            {
                return m_btnDetails;
            }
        }

        public ImageView NextIcon
        {
            get
            {
                return m_MenuIcoNext;
            }
        }
        /// <summary>
        /// Sets the icon's background, the same layer InitControl uses for the attribute icon.
        /// </summary>
        public void SetMenuIcon(int resId)
        {
            if (m_MenuIco != null)
                m_MenuIco.SetBackgroundResource(resId);
        }
        
        /// <summary>
        /// True centres the label in both directions; false aligns it left and centres it
        /// vertically.
        /// </summary>
        public bool Centerd
        {
            get 
            {
                return m_centered;
            }
            set
            {
                m_centered = value;
                if (m_centered)
                    m_MenuText.Gravity = GravityFlags.Center;
                else
                    m_MenuText.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
            }

        }
        /// <summary>
        /// Slot for caller data; the row itself never reads it.
        /// </summary>
        public object Object
        {
            get
            {
                return m_object;
            }
            set
            {
                m_object = value;
            }
        }        
        /// <summary>
        /// Storing a new ID does not restyle the label. The value takes effect the next time the
        /// row switches to enabled, or through SetTextApparance.
        /// </summary>
        public int TextStyleID
        {
            get
            {
                return m_TextStyle;
            }
            set
            {
                m_TextStyle = value;
            }
        }
        public int TextStyleDisabledID
        {
            get
            {
                return m_TextStyleDisabled;
            }
            set
            {
                m_TextStyleDisabled = value;
            }
        }
        /// <summary>
        /// Acts only on a real change. Enabling sets the ic_current_empty image and the TextStyleID
        /// style, and disabling sets the disabled image and TextStyleDisabledID. The base state is
        /// updated last. The image replaces whatever was set earlier through MenuIcon.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                if (this.Enabled != value)
                {
                    if (value)
                    {
                        MenuIcon.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.ic_current_empty));
                        SetTextApparance(m_TextStyle);
                    }
                    else
                    {
                        MenuIcon.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.ic_current_empty_disabled));
                        SetTextApparance(m_TextStyleDisabled);
                    }
                    base.Enabled = value;
                }
            }
        }
        public void SetTextApparance(int styleId)
        {
            m_MenuText.SetTextAppearance(Context, styleId);
        }
        public void SetSubText1Apparance(int styleId)
        {
            m_MenuSubText1.SetTextAppearance(Context, styleId);
        }
        public void SetSubText2Apparance(int styleId)
        {
            m_MenuSubText2.SetTextAppearance(Context, styleId);
        }
        /// <summary>
        /// Colours the layout around the details button, not the button itself.
        /// </summary>
        public void SetButtonCaptionBackgroundColor(Color color)
        {
            m_lytBtnDetails.SetBackgroundColor(color);
        }
        /// <summary>
        /// style is applied as the button's background resource, and textStyle as its text
        /// appearance.
        /// </summary>
        public void SetButtonCaptionStyle(Context context, int style, int textStyle)
        {
            m_btnDetails.SetBackgroundResource(style);
            m_btnDetails.SetTextAppearance(context, textStyle);
        }
    }
}
