/*
 * Holds the data for one popup menu entry: an action id, a title, an icon, a thumbnail, selected
 * and sticky flags, and the views built for it.
 */
using System;
using Android.Graphics;
using Android.Views;
using Android.Graphics.Drawables;

namespace MIRITIA.Components.UI
{
    public  class PopupItem
    {
        private Drawable icon;
        private Bitmap thumb;
        private String title;

        private bool selected;
        private bool sticky;

        /// <summary>
        /// -1 marks an item with no action, and the parameterless and icon-only constructors keep
        /// it.
        /// </summary>
        private int actionId = -1;

        /// <summary>
        /// Left internal so code in the same assembly can attach the entry's view and separator;
        /// this class only reads view back through ActionView.
        /// </summary>
        internal View view;
        internal View separator;

        public PopupItem()
        {
            this.SetActionItem(-1, null, null);
        }

        public PopupItem(int actionId, String title) {
            this.SetActionItem(actionId, title, null);
        }

        public PopupItem(Drawable icon)
        {
            this.SetActionItem(-1, null, icon);
        }

        public PopupItem(int actionId, Drawable icon) {

            this.SetActionItem(actionId, null, icon);
        }

        public PopupItem(int actionId, String title, Drawable icon)
        {
            this.SetActionItem(actionId, title, icon);
        }

        /// <summary>
        /// Every constructor funnels through here; thumb, selected and sticky stay at their
        /// defaults of null and false.
        /// </summary>
        private void SetActionItem(int actionId, String title, Drawable icon) { 
	        this.title = title;
	        this.icon = icon;
	        this.actionId = actionId;
        }

        public void SetTitle(String title) {
	        this.title = title;
        }
        public String GetTitle() { 
	        return this.title;
        }
        public void SetIcon(Drawable icon) { 
	        this.icon = icon;
        }
        public Drawable GetIcon() {
	        return this.icon;
        }
        public void setActionId(int actionId) {
	        this.actionId = actionId;
        }
        public int GetActionId() {
	        return this.actionId;
        }
        public void SetSticky(bool sticky) { 
	        this.sticky = sticky;
        }
        public bool IsSticky() { 
	        return this.sticky;
        }
        public void SetSelected(bool selected) { 
	        this.selected = selected;
        }
        public bool IsSelected() { 
	        return this.selected;
        }
        public void SetThumb(Bitmap thumb) { 
	        this.thumb = thumb;
        }
        public Bitmap GetThumb() { 
	        return this.thumb;
        }

        /// <summary>
        /// Null until the owning code assigns view.
        /// </summary>
        public View ActionView { get { return view; } }
    }
}
