/*
 * Adapts an ArrayList or IList of Java objects to a ListView and keeps three position-keyed flag
 * sets on top of it: one swiped row showing a delete button, one highlighted row, and check marks
 * for the multi-delete and multi-select modes. The constructors wire a swipe touch listener and
 * the list's ItemClick to the adapter. GetView reads the flags and the current AdapterState to
 * show or hide each row's action button, delete button and checkbox. The click, swipe and mode
 * methods change the flags and call NotifyDataSetChanged so rows are rebound, and button and item
 * clicks reach the caller through the public events.
 */
using System;
using System.Collections;

using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MIRITIAComponents;

namespace MIRITIA.Components.UI
{
    public class AdvanceListViewAdapter : BaseAdapter
    {
        
        /// <summary>
        /// Only four distinct values exist and the other names are aliases: NORMAL and abNormal
        /// equal Normal, SEL_MULTI and abOptionMulti equal MultiDelete, abOptionSelect and
        /// Selecting equal MultiSelect, and Selected equals Delete. Delete means one row has its
        /// swipe delete button open.
        /// </summary>
        public enum AdapterState { Normal, Delete, MultiDelete, MultiSelect,
            NORMAL = Normal, abNormal = Normal, SEL_MULTI = MultiDelete, abOptionMulti = MultiDelete, abOptionSelect = MultiSelect, Selecting = MultiSelect, Selected = Delete }
        public delegate void EventHandler_ContextButtonClick(object sender, EventArgs e);
        public delegate void EventHandler_DeleteButtonClick(object sender, EventArgs e);
        public delegate void EventHandler_Swipe(int position, ref bool cancel);
        public delegate void EventHandler_StateChange(AdapterState state);
        public delegate void EventHandler_ItemClick(object sender, AdapterView.ItemClickEventArgs e);
        /// <summary>
        /// Returning false leaves a tapped row's check mark unchanged in a multi mode; with no
        /// handler every tap toggles it.
        /// </summary>
        public delegate bool EventHandler_CanChecked(int position);

        public event EventHandler_ContextButtonClick OnContextButtonClick;
        public event EventHandler_DeleteButtonClick OnDeleteButtonClick;
        /// <summary>
        /// Raised only once multi-delete or multi-select has been enabled; see ClearSelection and
        /// the two mode setters.
        /// </summary>
        public event EventHandler_StateChange OnStateChange;
        public event EventHandler_ItemClick OnItemClick;
        public event EventHandler_CanChecked OnCanChecked;

        private Activity m_context;
        /// <summary>
        /// Exactly one of m_items and m_itemsList is set after construction or Update; Count,
        /// GetItem, Replace and CheckedItems try m_items first.
        /// </summary>
        private ArrayList m_items;
        private IList m_itemsList;
        private int m_layout;
        /// <summary>
        /// All three sparse arrays are keyed by row position, not by item, so after Update or
        /// Replace the flags stay with the positions. Positions never set read as false.
        /// </summary>
        private SparseBooleanArray m_SwipeDeleteIdState;
        private SparseBooleanArray m_SelectIdState;
        private SparseBooleanArray m_CheckIdState;
        private ListView m_listView;
        private IOnSwipeTouchListener SwipeTouchListener;
        /// <summary>
        /// Hold the views found in the most recent GetView call; each call overwrites them.
        /// </summary>
        private ImageButton m_btnAction;
        private Button m_btnDelete;
        private CheckBox m_chDelete;
        /// <summary>
        /// A resource id passed to SetBackgroundResource, not a color value.
        /// </summary>
        private int m_SelectionColor;
        private bool m_AllowDeleteWithSwipe;
        private bool m_AllowMultiDelete;
        private bool m_AllowMultiSelect;
        private AdapterState m_state;


        /// <summary>
        /// Used by the Xamarin.Android runtime to wrap an existing Java instance; InitAdapter does
        /// not run, so every field keeps its default.
        /// </summary>
        public AdvanceListViewAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }


        /// <summary>
        /// Without a selection color id the highlighted row gets the platform transparent color, so
        /// highlighting shows nothing.
        /// </summary>
        public AdvanceListViewAdapter(Activity activity, Context context, ListView listView, ArrayList objects, int layout)
        {
            InitAdapter(activity, context, listView, objects, layout, Android.Resource.Color.Transparent);
        }

        public AdvanceListViewAdapter(Activity activity, Context context, ListView listView, ArrayList objects, int layout, int idSelectionColor)
        {
            InitAdapter(activity, context, listView, objects, layout, idSelectionColor);
        }

        public AdvanceListViewAdapter(Activity activity, Context context, ListView listView, IList objects, int layout)
        {
            InitAdapter(activity, context, listView, objects, layout, Android.Resource.Color.Transparent);
        }

        public AdvanceListViewAdapter(Activity activity, Context context, ListView listView, IList objects, int layout, int idSelectionColor)
        {
            InitAdapter(activity, context, listView, objects, layout, idSelectionColor);
        }


        /// <summary>
        /// Components.SetStrings runs before any GetView reads Components.strList. The swipe
        /// listener is created here but reaches the list only when DeleteWithSwipe is set true, and
        /// both swipe directions toggle the same row, found by mapping the touch point to a list
        /// position. The adapter subscribes to the list's ItemClick itself, so callers get taps
        /// through OnItemClick.
        /// </summary>
        private void InitAdapter(Activity activity, Context context, ListView listView, ArrayList objects, int layout, int idSelectionColor)
        {
            Components.SetStrings();
            m_context = activity;
            m_listView = listView;
            m_items = objects;
            m_itemsList = null;
            m_layout = layout;
            m_SelectionColor = idSelectionColor;
            m_SwipeDeleteIdState = new SparseBooleanArray();
            m_SelectIdState = new SparseBooleanArray();
            m_CheckIdState = new SparseBooleanArray();
            SwipeTouchListener = new IOnSwipeTouchListener();
            SwipeTouchListener.OnSwipeLeft += (x, y) => OnSwipeItem(m_listView.PointToPosition(x, y));
            SwipeTouchListener.OnSwipeRight += (x, y) => OnSwipeItem(m_listView.PointToPosition(x, y));
            m_listView.ItemClick += ListItemClick;
        }

        /// <summary>
        /// Matches the ArrayList overload except that the items are kept in m_itemsList.
        /// </summary>
        private void InitAdapter(Activity activity, Context context, ListView listView, IList objects, int layout, int idSelectionColor)
        {
            Components.SetStrings();
            m_context = activity;
            m_listView = listView;
            m_items = null;
            m_itemsList = objects;
            m_layout = layout;
            m_SelectionColor = idSelectionColor;
            m_SwipeDeleteIdState = new SparseBooleanArray();
            m_SelectIdState = new SparseBooleanArray();
            m_CheckIdState = new SparseBooleanArray();
            SwipeTouchListener = new IOnSwipeTouchListener();
            SwipeTouchListener.OnSwipeLeft += (x, y) => OnSwipeItem(m_listView.PointToPosition(x, y));
            SwipeTouchListener.OnSwipeRight += (x, y) => OnSwipeItem(m_listView.PointToPosition(x, y));
            m_listView.ItemClick += ListItemClick;
        }

        public ListView ListView
        {
            get { return m_listView; }
        }

        /// <summary>
        /// Swaps the backing list without calling NotifyDataSetChanged and without clearing the
        /// position flags, so the caller refreshes the list and clears stale checks when positions
        /// change.
        /// </summary>
        public void Update(ArrayList objects)
        {
            m_items = objects;
            m_itemsList = null;
        }

        public void Update(IList objects)
        {
            m_items = null;
            m_itemsList = objects;
        }


        /// <summary>
        /// Items must be Java.Lang.Object instances; an out-of-range position or a failed cast is
        /// caught and yields null.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            try
            {
                if (m_items != null)
                    return (Java.Lang.Object)m_items[position];
                else
                    return (Java.Lang.Object)m_itemsList[position];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The id is the position, so ids shift when items are inserted or removed.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = null;
            // Handlers are attached only to newly inflated rows; a recycled row already carries
            // them, and subscribing again would fire each handler more than once per click.
            if (convertView == null)
                view = m_context.LayoutInflater.Inflate(m_layout, parent, false);
            else
                view = convertView;

            // Any of these three views may be missing from the row layout, so each use below is
            // null-checked.
            m_btnAction = view.FindViewById<ImageButton>(Resource.Id.btnAction);
            m_btnDelete = view.FindViewById<Button>(Resource.Id.btnDelete);
            m_chDelete = view.FindViewById<CheckBox>(Resource.Id.chDelete);

            if (convertView == null)
            {
                if (m_btnAction != null)
                    m_btnAction.Click += ContextMenuClick;

                if (m_chDelete != null)
                    m_chDelete.CheckedChange += DeleteCheckChange;

                if (m_btnDelete != null)
                {
                    m_btnDelete.Text =  Components.strList[(int)Components.delalistviewadapter.Delete];
                    m_btnDelete.Click += DeleteClick;
                }
            }

            // The checkbox Tag receives the position only while a multi mode is allowed. The box
            // is shown only while the state is MultiDelete or MultiSelect and is bound from
            // m_CheckIdState.
            if ((m_AllowMultiDelete) || (m_AllowMultiSelect))
            {
                if (m_chDelete != null)
                {
                    m_chDelete.Tag = position;
                    m_chDelete.Checked = m_CheckIdState.Get(position);
                    if (m_state == AdapterState.MultiDelete || m_state == AdapterState.MultiSelect)
                        m_chDelete.Visibility = ViewStates.Visible;
                    else
                        m_chDelete.Visibility = ViewStates.Gone;
                }
            }

            // The swiped row shows the delete button in place of the action button; every other
            // row shows the action button.
            if ((m_SwipeDeleteIdState != null) && (m_SwipeDeleteIdState.Get(position)))
            {
                if (m_btnAction != null)
                    m_btnAction.Visibility = ViewStates.Gone;
                if (m_btnDelete != null)
                    m_btnDelete.Visibility = ViewStates.Visible;
            }
            else
            {
                if (m_btnAction != null)
                    m_btnAction.Visibility = ViewStates.Visible;
                if (m_btnDelete != null)
                    m_btnDelete.Visibility = ViewStates.Gone;
            }

            if ((m_SelectIdState != null) && (m_SelectIdState.Get(position)))
                view.SetBackgroundResource(m_SelectionColor);
            else
                view.SetBackgroundResource(Android.Resource.Color.Transparent);

            return view;
        }


        /// <summary>
        /// Toggles the swipe flag of the touched row and clears all others, so at most one row
        /// shows its delete button. Example: with nothing open, swiping row 3 reads false, stores
        /// true and sets Delete; swiping row 3 again stores false and sets Normal; swiping row 5
        /// while row 3 is open opens 5 and closes 3. OnStateChange is not raised here.
        /// </summary>
        private void OnSwipeItem(int position)
        {
            bool val = !m_SwipeDeleteIdState.Get(position);
            m_SwipeDeleteIdState.Clear();
            m_SwipeDeleteIdState.Put(position, val);
            if (val)
                m_state = AdapterState.Delete;
            else
                m_state = AdapterState.Normal;
            NotifyDataSetChanged();
        }

        private void ContextMenuClick(object sender, EventArgs e)
        {
            if (OnContextButtonClick != null)
                OnContextButtonClick(sender, e);
        }

        private void DeleteClick(object sender, EventArgs e)
        {
            if (OnDeleteButtonClick != null)
                OnDeleteButtonClick(sender, e);
        }

        private void DeleteCheckChange(object sender, CheckBox.CheckedChangeEventArgs e)
        {
            // GetView stores the boxed int position in Tag in the multi modes only. Setting the
            // box in GetView raises this again, with the state already kept.
            if (((CheckBox)sender).Tag == null)
                return;
            int iPos = (int)((CheckBox)sender).Tag;
            if (m_CheckIdState.Get(iPos) != e.IsChecked)
            {
                m_CheckIdState.Put(iPos, e.IsChecked);
                NotifyDataSetChanged();
            }
        }


        private void DoOnChanged()
        {
            if (m_state != AdapterState.MultiDelete)
                ClearSelection();

        }

        /// <summary>
        /// Writes one check mark and rebinds, ignoring the current mode and OnCanChecked.
        /// </summary>
        public void SetCheckedItem(int position, bool value)
        {
            m_CheckIdState.Put(position, value);
            NotifyDataSetChanged();
        }

        /// <summary>
        /// In a multi mode a tap toggles the row's check mark unless OnCanChecked refuses. In
        /// Delete state the tap only closes the open delete button, without raising OnItemClick.
        /// Otherwise the tap goes to OnItemClick with the row view as sender.
        /// </summary>
        private void ListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if ((m_state == AdapterState.MultiDelete) || (m_state == AdapterState.MultiSelect))
            {
                bool allow = true;
                if (OnCanChecked != null)
                    allow = OnCanChecked(e.Position);

                if (allow)
                {
                    bool val = m_CheckIdState.Get(e.Position);
                    SetCheckedItem(e.Position, !val);
                }
            }
            else
            {
                if (m_state == AdapterState.Delete)
                {
                    ClearSelection();
                    m_state = AdapterState.Normal;
                }
                else if (OnItemClick != null)
                    OnItemClick(e.View, e);

            }
        }


        /// <summary>
        /// Clears every other highlight first, so at most one row is highlighted and
        /// SelectedItemsCount is 0 or 1; value false removes the highlight.
        /// </summary>
        public void SetSelectedItem(int position, bool value)
        {
            m_SelectIdState.Clear();
            m_SelectIdState.Put(position, value);
            NotifyDataSetChanged();
        }


        /// <summary>
        /// Resets all three flag sets and the state to Normal before rebinding. OnStateChange is
        /// raised only when a multi mode has been enabled, so a plain list gets no state events.
        /// </summary>
        public void ClearSelection()
        {
            m_SwipeDeleteIdState.Clear();
            m_SelectIdState.Clear();
            m_CheckIdState.Clear();
            m_state = AdapterState.Normal;
            this.NotifyDataSetChanged();
            if (OnStateChange != null)
                if ((m_AllowMultiDelete) || (m_AllowMultiSelect))
                    OnStateChange(m_state);

        }

        /// <summary>
        /// ClearSelection may first raise OnStateChange with Normal, then a second event reports
        /// MultiDelete, so a listener can receive both. The multi-delete flag set here is not
        /// cleared by ClearSelection, so later resets keep raising events.
        /// </summary>
        public void SetMultiDeleteMode()
        {
            ClearSelection();
            m_state = AdapterState.MultiDelete;
            m_AllowMultiDelete = true;
            if (OnStateChange != null)
                if ((m_AllowMultiDelete) || (m_AllowMultiSelect))
                    OnStateChange(m_state);
        }

        /// <summary>
        /// Follows SetMultiDeleteMode, then rebinds once more so checkboxes appear; the
        /// multi-select flag likewise stays set.
        /// </summary>
        public void SetMultiSelectMode()
        {
            ClearSelection();
            m_state = AdapterState.MultiSelect;
            m_AllowMultiSelect = true;
            NotifyDataSetChanged();
            if (OnStateChange != null)
                if ((m_AllowMultiDelete) || (m_AllowMultiSelect))
                    OnStateChange(m_state);
        }

        /// <summary>
        /// SelectAll, DeselectAll and InvertSelection act only in a multi mode and do nothing in
        /// any other state.
        /// </summary>
        public void SelectAll()
        {
            if ((m_state == AdapterState.MultiDelete) || (m_state == AdapterState.MultiSelect))
            {
                for (int i = 0; i < Count; i++)
                    m_CheckIdState.Put(i, true);

                NotifyDataSetChanged();
            }
        }

        public void DeselectAll()
        {
            if ((m_state == AdapterState.MultiDelete) || (m_state == AdapterState.MultiSelect))
            {
                for (int i = 0; i < Count; i++)
                    m_CheckIdState.Put(i, false);

                NotifyDataSetChanged();
            }
        }

        public void InvertSelection()
        {
            if ((m_state == AdapterState.MultiDelete) || (m_state == AdapterState.MultiSelect))
            {
                // Example: three rows with only row 0 checked end with rows 1 and 2 checked.
                for (int i = 0; i < Count; i++)
                    m_CheckIdState.Put(i, !m_CheckIdState.Get(i));

                NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Out-of-range positions are ignored, and the list is not refreshed.
        /// </summary>
        public void Replace(int position, object newItem)
        {
            if (m_items != null)
            {
                if (position >= 0 && position < m_items.Count)
                    m_items[position] = newItem;
            }
            else if (m_itemsList != null)
                if (position >= 0 && position < m_itemsList.Count)
                    m_itemsList[position] = newItem;
        }

        public bool IsChecked(int position)
        {
            return m_CheckIdState.Get(position);
        }

        public override int Count
        {
            get
            {
                if (m_items != null)
                    return m_items.Count;
                else
                    return m_itemsList.Count;
            }
        }

        /// <summary>
        /// Setting true attaches the swipe listener to the list's touch events; setting false
        /// removes any touch listener from the list.
        /// </summary>
        public bool DeleteWithSwipe
        {
            get { return m_AllowDeleteWithSwipe; }
            set
            {
                m_AllowDeleteWithSwipe = value;
                if ((m_AllowDeleteWithSwipe) && (m_listView != null))
                    m_listView.SetOnTouchListener((View.IOnTouchListener)SwipeTouchListener);
                else
                    m_listView.SetOnTouchListener(null);
            }
        }

        /// <summary>
        /// The setter only decides whether GetView binds checkboxes; it does not change State.
        /// </summary>
        public bool MultiDelete
        {
            get { return m_AllowMultiDelete; }
            set { m_AllowMultiDelete = value; }
        }

        public AdapterState State
        {
            get { return m_state; }
        }

        /// <summary>
        /// Returns a new list of checked items in position order from whichever backing list is
        /// set; flags at positions at or beyond Count are not read.
        /// </summary>
        public ArrayList CheckedItems
        {
            get
            {
                ArrayList items = new ArrayList();
                for (int i = 0; i < Count; i++)
                {
                    if (m_CheckIdState.Get(i))
                    {
                        if (m_items != null)
                            items.Add(m_items[i]);
                        else if (m_itemsList != null)
                            items.Add(m_itemsList[i]);
                    }
                }
                return items;
            }
        }

        public int SelectedItemsCount
        {
            get
            {
                int result = 0;
                for (int i = 0; i < Count; i++)
                {
                    if (m_SelectIdState.Get(i))
                        result++;
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the lowest highlighted position, or -1 when no row is highlighted.
        /// </summary>
        public int SelectedItemIndex
        {
            get
            {
                int result = -1;
                for (int i = 0; i < Count; i++)
                {
                    if (m_SelectIdState.Get(i))
                    {
                        result = i;
                        break;
                    }
                }
                return result;
            }
        }


    }
}
