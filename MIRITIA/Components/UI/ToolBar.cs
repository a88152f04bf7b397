/*
 * Base for a linear bar of clickable views. Subclasses create the views, register each one through
 * AddItem so it gets a position and an id, and set the bar as its click listener. OnClick turns
 * clicks on plain Button or ImageButton items into a double-click event when two clicks come
 * within 500 ms. Otherwise it calls the single registered IOnBarListener with the item's position.
 * Positions index m_Items, which can hold fewer views than the layout has children. The enable,
 * visibility and lookup methods ignore out-of-range positions.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.OS;
namespace MIRITIA.Components.UI
{
    public class ToolBar : LinearLayout, View.IOnClickListener
    {
        public interface IOnBarListener
        {
            void OnBarItemClicked(ToolBar sender, int position);
        }

        [Flags]
        public enum SeparatorType
        {
            None = 0,
            Before = 1,
            After = 2,
            /// <summary>
            /// Alias with the same value as Before.
            /// </summary>
            stLeft = Before
        }

        /// <summary>
        /// Clickable items in adding order; a view's index here is its position in listener
        /// callbacks. It stays null when the JNI constructor is used without InitControl.
        /// </summary>
        protected List<View> m_Items;


        protected ToolBar.IOnBarListener m_OnBarListener;


        /// <summary>
        /// Uptime in milliseconds of the latest click.
        /// </summary>
        protected long m_now = SystemClock.UptimeMillis();


        /// <summary>
        /// Uptime of the previous counted click; it is 0 at the start.
        /// </summary>
        protected long m_PrevTime;

        public event EventHandler_BarItemDoubleClicked OnBarItemDoubleClicked;


        public ToolBar(Context context) : base(context)
        {
            this.InitControl(context);
        }

        public ToolBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.InitControl(context);
        }

        public ToolBar(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public virtual void InitControl(Context context)
        {
            // Creates a fresh list, so items from any earlier call are dropped.
            this.m_Items = new List<View>();

            // Removes all double-click subscribers.
            this.OnBarItemDoubleClicked = null;

            // disable multi-touch
            this.MotionEventSplittingEnabled = false;
        }

        // posso impostare parent come listener della toolbar per gestire eventi
        public void RegisterBarListener(ToolBar.IOnBarListener listener)
        {
            // Only one listener is kept, so registering replaces the previous one.
            this.m_OnBarListener = listener;
        }

        public void UnRegisterBarListener()
        {
            this.m_OnBarListener = null;
        }

        public virtual void SetButtonEnabled(int position, bool enabled, bool showIcon = false)
        {
            if (this.m_Items != null)
            {
                if (position >= 0 && position <= this.m_Items.Count - 1)
                {
                    View v = this.m_Items[position];
                    if (v != null)
                    {
                        v.Enabled = enabled;

                        this.Invalidate();
                        this.RequestLayout();
                    }
                }
            }
        }



        public View GetButtonView(int position)
        {
            if (this.m_Items != null)
            {
                if (position >= 0 && position <= this.m_Items.Count - 1)
                {
                    return this.m_Items[position];
                }
            }
            return null;
        }

        public void SetButtonVisibility(int position, ViewStates visibility)
        {
            if (this.m_Items != null)
            {
                if (position >= 0 && position <= this.m_Items.Count - 1)
                {
                    try
                    {
                        View v = this.m_Items[position];
                        if (v != null)
                        {
                            v.Visibility = visibility;
                            this.Invalidate();
                            this.RequestLayout();
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }

        public void SetButtonSelected(int position)
        {
            // Clears the selection on every item before selecting one, so this method leaves at
            // most one item selected.
            foreach (View v in m_Items)
            {
                v.Selected = false;
            }
            m_Items[position].Selected = true;
        }

        public void SetButtonUnselected(int position)
        {
            m_Items[position].Selected = false;
        }

        public void Clear()
        {
            this.m_Items.Clear();
            // Removes every child, including separators and spaces, not just the items.
            this.RemoveViews(0, this.ChildCount);
        }

        /// <summary>
        /// Lets code raise the same callback a click would, with a chosen sender and position;
        /// nothing happens without a listener.
        /// </summary>
        public void DoClick(ToolBar sender, int position)
        {
            if (this.m_OnBarListener != null)
            {
                this.m_OnBarListener.OnBarItemClicked(sender, position);
            }
        }

        protected void AddItem(View v)
        {
            if (this.m_Items != null)
            {
                // Ids run from 1 in adding order, so each id is one more than the item's position.
                v.Id = this.m_Items.Count + 1;
                this.m_Items.Add(v);
            }
        }

        // ordine da 0 a m_Items.Count-1
        protected int GetItemPosition(View v)
        {
            int position = -1;
            if (this.m_Items != null)
            {
                for (int i = 0; i < this.m_Items.Count; i++)
                {
                    // Compares references, so views not in m_Items give -1.
                    if (m_Items[i] == v)
                    {
                        position = i;
                        break;
                    }
                }
            }
            return position;
        }

        public View GetItemFromPosition(int position)
        {
            if (this.m_Items != null)
            {
                if (position >= 0 && position < this.m_Items.Count)
                {
                    return this.m_Items[position];
                }
                return null;
            }
            return null;
        }

        public void OnClick(View v)
        {
            if (this.Enabled)
            {
                // Exact type match: subclasses of Button or ImageButton are not handled here.
                if (v.GetType() == typeof(Button) || v.GetType() == typeof(ImageButton))
                {
                    bool isSimpleClick = true;

                    // ritardo tra due click
                    m_now = SystemClock.UptimeMillis();
                    // A click with the same uptime as the previous one leaves isSimpleClick true
                    // and is handled as a single click.
                    if (m_now > m_PrevTime)
                    {
                        // For example, clicks at 1000 and 1300 ms are 300 apart, so the second
                        // raises OnBarItemDoubleClicked instead of calling the listener. A further
                        // click at 2000 is 700 after 1300 and counts as single.
                        if (m_now - m_PrevTime <= (500))
                        {
                            m_PrevTime = m_now;
                            isSimpleClick = false;
                            if (OnBarItemDoubleClicked != null)
                            {
                                int position = this.GetItemPosition(v);
                                OnBarItemDoubleClicked(this, position);
                            }
                        }
                        else
                        {
                            m_PrevTime = m_now;
                            isSimpleClick = true;
                        }
                    }

                    if (isSimpleClick)
                    {
                        isSimpleClick = false;
                        m_PrevTime = m_now;
                        int position = this.GetItemPosition(v);
                        // Position -1 means the view is not an item; on an AppBar it is taken as
                        // the logo.
                        if (this.GetType() == typeof(AppBar) && position == -1) // click on logo
                        {
                            ((AppBar)this).DoLogoItemClick();
                        }
                        else if (this.m_OnBarListener != null)
                        {
                            this.m_OnBarListener.OnBarItemClicked(this, position);
                        }
                    }
                }

            }
        }
    }
}
