using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace MIRITIA.Components.UI
{
    /// <summary>
    /// Base of the popup menus: owns the PopupWindow and its root view. A subclass sets the root
    /// view with SetContentView, and calls PreShow before showing the window.
    /// </summary>
    public class PopupWindows : Java.Lang.Object, PopupWindow.IOnDismissListener
    {
        public const int HORIZONTAL = 0;
        public const int VERTICAL = 1;

        public interface IActionItemClickListener
        {
            void OnPopUpMenuItemClick(PopupWindows source, int pos, int actionId);
        }

        public interface IPopupDismissListener
        {
            void OnPopupDismiss();
        }

        protected Context mContext;
        protected PopupWindow mWindow;
        protected View mRootView;
        protected int mOrientation;

        public PopupWindows(Context context)
        {
            mContext = context;
            mWindow = new PopupWindow(context);
            // The window tells this object when it goes, whoever closes it.
            mWindow.SetOnDismissListener(this);
        }

        public Context Context
        {
            get { return mContext; }
        }

        /// <summary>
        /// Readies the window for showing: the root view must have been set.
        /// </summary>
        protected void PreShow()
        {
            if (mRootView == null)
                throw new InvalidOperationException("SetContentView was not called with a view to display.");

            mWindow.SetBackgroundDrawable(new BitmapDrawable());
            mWindow.Width = ViewGroup.LayoutParams.WrapContent;
            mWindow.Height = ViewGroup.LayoutParams.WrapContent;
            mWindow.Touchable = true;
            mWindow.Focusable = true;
            mWindow.ContentView = mRootView;
        }

        public void SetContentView(View root)
        {
            mRootView = root;
            mWindow.ContentView = root;
        }

        public void SetOnDismissListener(PopupWindow.IOnDismissListener listener)
        {
            mWindow.SetOnDismissListener(listener);
        }

        public void Dismiss()
        {
            mWindow.Dismiss();
        }

        public virtual void OnDismiss()
        {
        }
    }
}
