using System;
using Android.Graphics.Drawables;

namespace MIRITIA.Components.UI
{
    /// <summary>
    /// One entry of a quick-action bar or a menu list: an optional icon, a title, an optional
    /// subtitle and the caller's Tag, reported back when the entry is chosen.
    /// </summary>
    public class QuickAction
    {
        public Drawable Icon;
        public string Title;
        public string SubTitle = "";
        public object Tag;
        public bool Visible = true;
        public bool ExistsSubMenu;

        /// <summary>The item view built for this action by the widget showing it.</summary>
        public WeakReference mView;

        /// <summary>Position in the widget's list, set when the widget takes the action.</summary>
        public int m_iPosition;

        public QuickAction(string title, object tag)
            : this(null, title, tag)
        {
        }

        public QuickAction(Drawable icon, string title, object tag)
        {
            Icon = icon;
            Title = title;
            Tag = tag;
        }

        public QuickAction(Drawable icon, string title, string subTitle, object tag)
            : this(icon, title, tag)
        {
            SubTitle = subTitle ?? "";
        }
    }
}
