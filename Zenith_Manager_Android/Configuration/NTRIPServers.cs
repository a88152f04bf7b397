/*
 * Shows the stored NTRIP server list in a list screen and lets the user add, edit and delete
 * entries, then saves the list on back navigation if anything changed. The list is loaded into an
 * ArrayList, and the same list instance is handed to a nested list adapter that draws each row.
 * Add and edit open the NewNTRIPServer activity; the results come back through OnActivityResult
 * and change the list in place. A popup menu's Tag carries the row position between the row button
 * handlers, the popup menu handler and the delete confirmation. Adapter state changes (Normal or
 * MultiDelete) switch which bottom bar buttons are visible, and bulk deletion runs through that
 * MultiDelete state.
 */
namespace Zenith_Manager_Android.Configuration
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using Android.Content;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using Android.App;

    using AndroidWidget = global::Android.Widget;

    using MIRITIA.Components.UI;
    using static MIRITIA.Components.UI.PopupWindows;
    using MIRITIA.Core;

    using PopupMenu = MIRITIA.Components.UI.PopupMenu;

    using App.Gps.Settings;

    using Zenith_Manager_Android.Instruments;
    using Zenith_manager_Android.Profile;

    [Activity(Label = "NTRIPServer")]               
    public class NTRIPServers :
        BaseActivity,
        ToolBar.IOnBarListener,
        global::MIRITIA.Components.UI.PopupWindows.IActionItemClickListener,
        IPopupDismissListener
    {
        /// <summary>
        /// Request code for the editor in create mode; OnActivityResult appends the returned server
        /// when it sees this code.
        /// </summary>
        public const int RC_NTRIP_NEW = 1;
        /// <summary>
        /// Request code for the editor in edit mode; OnActivityResult replaces the entry at the
        /// returned "id" when it sees this code.
        /// </summary>
        public const int RC_NTRIP_EDIT = 2;

        /// <summary>
        /// Ids for the select/deselect dialog items; OnSelectMenuItemClick compares against them
        /// only while the adapter is in MultiDelete state.
        /// </summary>
        const int Q_INDEX_SELECT_ALL = 0;
        const int Q_INDEX_DESELECT_ALL = 1;

        /// <summary>
        /// Used as the action id of the popup's delete item; the edit item uses the literal id 1,
        /// and OnPopUpMenuItemClick switches on both.
        /// </summary>
        const int PQ_INDEX_DELETE = 2;
        const int PQ_INDEX_NEW = 3;

        /// <summary>
        /// Working copy of the servers; every add, replace and remove happens here, and this list
        /// is what SaveNTRIPServersList writes.
        /// </summary>
        private ArrayList ntripsList;
        private NTRIPServerListAdapter ntripAdapter;
        private TextView noServersMsg;
        private ListView ntripListView;

        /// <summary>
        /// Besides showing the row menu, its Tag holds the row position that the edit and delete
        /// handlers read back as an int.
        /// </summary>
        private PopupMenu popupMenu;

        /// <summary>
        /// Set by every successful add, edit or delete, and checked on back navigation to decide
        /// whether to save.
        /// </summary>
        private bool isChanged;

        /// <summary>
        /// Shows the app bar with a back action button.
        /// </summary>
        public NTRIPServers() : base(AppBarOptions.Show | AppBarOptions.ActionBackBtn)
        {}

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.NTRIPServers);
                      
            AppBar.Title = "title_ntrip_servers";
            AppBar.SetAppIcon(0);

            //BottomBar
            BottomBar.AddButton(BottomBarButton.ActionBack);
            // Buttons get indices 0–3 in the order they are added (back, quick action, delete,
            // add), and SetButtonVisibility and OnBarItemClicked refer to them by these indices.
            BottomBar.AddButton(BottomBarButton.ActionSelectAll, "_select_all");
            BottomBar.AddButton(BottomBarButton.ActionDelete, "_delete");
            BottomBar.AddButton(BottomBarButton.ActionAdd, "noun_select");

            BottomBar.RegisterBarListener(this);

            // Hides the delete button at start so only add (index 3) is visible, matching the
            // Normal branch of the state handler below.
            BottomBar.SetButtonVisibility(2, ViewStates.Gone);

            ntripsList = new ArrayList();
            // The list must be filled before the adapter is built, because the adapter receives
            // this list instance.
            InstrumentsProfiles.LoadNTRIPServersList(ntripsList);

            noServersMsg = FindViewById<TextView>(Resource.Id.text_noNTRIPS);
            noServersMsg.Text = "mntw_plz_add_new_ntrip";
            ntripListView = (ListView)FindViewById(Resource.Id.listview_ntrip);       

            ntripAdapter = new NTRIPServerListAdapter(
                this, 
                this, 
                ntripListView, 
                ntripsList, 
                Resource.Layout.list_context_item);
            
            // Enables swipe-to-delete on single rows and the multi-select delete mode that raises
            // OnStateChange.
            ntripAdapter.DeleteWithSwipe = true;
            ntripAdapter.MultiDelete = true;

            ntripAdapter.OnContextButtonClick +=
                (sender, e) =>
                {
                    // The sender is the row's context button; its parent is the row view, which
                    // GetPositionForView maps to the adapter position.
                    var source = ((View)sender).Parent as View;
                    var position = ntripListView.GetPositionForView(source); // get the position from the owner list

                    // Leaves only this row highlighted while the popup is open; OnPopupDismiss
                    // clears it again.
                    ntripAdapter.ClearSelection(); // clear selection from eventual multiselection
                    ntripAdapter.SetSelectedItem(position, true);

                    OnEditIdClick(sender, position);
                };

            ntripAdapter.OnDeleteButtonClick +=
                (sender, e) =>
                {
                    var source = (View)((Button)sender).Parent;
                    var position = ntripListView.GetPositionForView(source); // get the position from the owner list

                    // DeleteOnClick's confirmation callback reads the position from popupMenu.Tag
                    // rather than from its argument, so the Tag must be set here first.
                    popupMenu.Tag = position;

                    DeleteOnClick(position);
                };

            // Swaps delete (2) and add (3) so that only one of them is visible: add in Normal
            // state, delete in MultiDelete state.
            ntripAdapter.OnStateChange += 
                delegate(AdvanceListViewAdapter.AdapterState state)
                {
                    //Change buttons
                    if (state == AdvanceListViewAdapter.AdapterState.Normal)
                    {
                        BottomBar.SetButtonVisibility(2, ViewStates.Gone);
                        BottomBar.SetButtonVisibility(3, ViewStates.Visible);
                    }
                    else if (state == AdvanceListViewAdapter.AdapterState.MultiDelete)
                    {
                        BottomBar.SetButtonVisibility(2, ViewStates.Visible);
                        BottomBar.SetButtonVisibility(3, ViewStates.Gone);
                    }
                };

            ntripAdapter.OnItemClick +=
                (sender, e) =>
                    {
                        // Taps open the editor only in Normal state; in MultiDelete state this
                        // handler does nothing.
                        if (ntripAdapter.State == AdvanceListViewAdapter.AdapterState.Normal)
                            EditOnClick(sender, e.Position);
                    };

            ntripListView.Adapter = ntripAdapter;

            //init popup
            popupMenu = new PopupMenu(this, PopupMenu.PopupAnchor.Auto);
            // Item id 1 is the edit action, handled by case 1 in OnPopUpMenuItemClick.
            popupMenu.AddPopupItem(new PopupItem(
                1,
                "title_popup_ntrip",
                Resources.GetDrawable(global::Zenith_Manager_Android.Resource.Drawable.quickAction_ntrip)));
            popupMenu.AddPopupItem(new PopupItem(
                PQ_INDEX_DELETE,
                "_delete",
                Resources.GetDrawable(Resource.Drawable.misc_delete_small)));
            popupMenu.SetOnActionItemClickListener(this);
            popupMenu.SetOnDismissListener(this);

            // Sets the initial visibility of the empty message, the list and the quick action
            // button from the loaded count.
            updateView();
        }

        public void OnBarItemClicked(ToolBar sender, int position)
        {
            // Only the bottom bar is handled; clicks from other toolbars are ignored.
            if (sender == BottomBar)
            {
                switch (position)
                {
                    case 0: // CANCEL
                        // In multi-select, back only clears the selection; otherwise it closes the
                        // screen with Canceled and saves the list if any change was made.
                        if (ntripAdapter.State == AdvanceListViewAdapter.AdapterState.MultiDelete)
                        {
                            ntripAdapter.ClearSelection();
                        }
                        else
                        {
                            this.SetResult(Result.Canceled);
                            this.Finish();

                            if (isChanged)
                                InstrumentsProfiles.SaveNTRIPServersList(ntripsList);
                        }
                        break;
                    case 1: // QUICKACTION for delete / de/select items
                        // In MultiDelete state the dialog offers select/deselect all; otherwise it
                        // offers one "_delete" entry (id 0), which OnSelectMenuItemClick turns
                        // into a switch to MultiDelete state.
                        if (ntripAdapter.State == AdvanceListViewAdapter.AdapterState.MultiDelete)
                        { // Multiselect stuff
                            List<QuickAction> ql = new List<QuickAction>();
                            ql.Add(new QuickAction(Resources.GetDrawable(Resource.Drawable.quickAction_all),
                                "_select_all", Q_INDEX_SELECT_ALL));
                            ql.Add(new QuickAction(Resources.GetDrawable(Resource.Drawable.quickAction_no),
                                "_deselect_all", Q_INDEX_DESELECT_ALL));

                            Dialogs.DialogMenuList(this, "title_popup_ntrip", ql, false, true, Resources.GetDimensionPixelSize(Resource.Dimension.dialog_max_height), OnSelectMenuItemClick);
                        }
                        else
                        { // to delete items
                            List<QuickAction> ql = new List<QuickAction>();
                            ql.Add(new QuickAction(Resources.GetDrawable(Resource.Drawable.misc_delete_small),
                                "_delete", 0));

                            Dialogs.DialogMenuList(this, "title_popup_ntrip", ql, false, true, Resources.GetDimensionPixelSize(Resource.Dimension.dialog_max_height), OnSelectMenuItemClick);
                        }
                        break;
                    case 2: // MULTIDELETE Delete all selected items
                        // With nothing checked, the button does nothing and no confirmation is
                        // shown.
                        if (ntripAdapter.CheckedItems.Count > 0)
                        {                       
                            Messages.MessageWarningYesNo(this, "_warning", "mntw_confirm_delete_ntrip", delegate(global::Android.Content.Context context, Messages.DialogButton button, int result)
                            {
                                if (button == Messages.DialogButton.Positive)
                                {
                                    // delete all selected
                                    isChanged = true;
                                    int count = ntripAdapter.CheckedItems.Count;
                                    // Walks the checked items from last to first, for example i =
                                    // 2, 1, 0 for three checked, and removes each server from the
                                    // list by reference; entries that are not NTRIPServer are
                                    // skipped.
                                    for (int i = count - 1; i >= 0; i--)
                                    {
                                        var ntrip = ntripAdapter.CheckedItems[i] as NTRIPServer;
                                        if (ntrip != null)
                                            ntripsList.Remove(ntrip);
                                    }

                                    ntripAdapter.ClearSelection();
                                    // Scrolls back to the top, because the removed rows may have
                                    // included the current scroll position.
                                    ListViewUtils.EnsureVisible(ntripListView, 0);
                                    updateView();
                                }
                            });
                        }
                        break;
                    case 3: // ADD New server
                        // Opens the editor in create mode; the new server arrives in
                        // OnActivityResult under RC_NTRIP_NEW.
                        Intent createIntent = new Intent(this, typeof(NewNTRIPServer));
                        Intent createIntentExtra = createIntent.PutExtra("isNew", true);
                        this.StartActivityForResult(createIntent, RC_NTRIP_NEW);
                        break;
                }
            }
        }

        private void OnSelectMenuItemClick(int pos)
        {
            // Here pos is the id of the QuickAction picked in the dialog built in OnBarItemClicked
            // case 1.
            if (ntripAdapter.State == AdvanceListViewAdapter.AdapterState.MultiDelete)
            {
                switch (pos)
                {
                    case Q_INDEX_SELECT_ALL:
                        ntripAdapter.SelectAll();
                        break;
                    case Q_INDEX_DESELECT_ALL:
                        ntripAdapter.DeselectAll();
                        break;
                }
                return;
            }

            // Outside MultiDelete state, the only dialog entry is the "_delete" one, so any pick
            // enters MultiDelete state.
            ntripAdapter.SetMultiDeleteMode();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == RC_NTRIP_NEW)
            { // new
                // A cancelled create leaves the list and isChanged unchanged.
                if (resultCode == Result.Ok)
                {
                    isChanged = true;
                    var ntrip = data.GetSerializableExtra("NTRIPServer") as global::Zenith_manager_Android.Profile.NTRIPServer;

                    if (ntrip != null)
                    {
                        var index = ntripsList.Add(ntrip);
                        ntripAdapter.ClearSelection(); // when new server, remove existent selections
                        // The new server is appended, so its index is Count - 1; with four
                        // existing servers it lands at index 4 and is scrolled into view.
                        ListViewUtils.EnsureVisible(ntripListView, ntripsList.Count - 1); // When new server, ensure visibility
                        updateView();
                    }
                }
            }
            else if (requestCode == RC_NTRIP_EDIT)
            {   // edit
                if (resultCode == Result.Ok)
                {
                    // retrieve position
                    var pos = data.GetIntExtra("id", -1);
                    var mob = data.GetSerializableExtra("NTRIPServer") as global::Zenith_manager_Android.Profile.NTRIPServer;

                    // The "id" extra defaults to -1, and the bounds check rejects that default and
                    // any position beyond the current list, so no replacement happens.
                    if (pos >= 0 && pos < ntripsList.Count && mob != null)
                    {
                        isChanged = true;
                        ntripsList[pos] = mob;
                    }
                }

                // Runs for every edit result, including cancel, so the row highlighted for the
                // popup does not stay selected.
                ntripAdapter.ClearSelection();
            }
        }

        private void updateView()
        {
            // Shows either the empty-list message or the list, based on the adapter's item count.
            if (ntripAdapter.Count > 0)
            {
                noServersMsg.Visibility = ViewStates.Gone;
                ntripListView.Visibility = ViewStates.Visible;
            }
            else
            {
                noServersMsg.Visibility = ViewStates.Visible;
                ntripListView.Visibility = ViewStates.Gone;
            }

            EnableDelete();
        }

        private void EnableDelete()
        {
            // Hides the quick action button (index 1) when the list is empty; Invisible keeps its
            // space in the bar, unlike Gone used elsewhere.
            if (ntripsList.Count > 0)
                BottomBar.SetButtonVisibility(1, ViewStates.Visible);
            else
                BottomBar.SetButtonVisibility(1, ViewStates.Invisible);
        }

        private void EditOnClick(object sender, int pos)
        {
            // Out-of-range positions, including -1, open nothing.
            if (pos >= 0)
            {
                if (pos < ntripsList.Count)
                {
                    var ntrip = ntripsList[pos] as global::Zenith_manager_Android.Profile.NTRIPServer;

                    Intent createIntent = new Intent(this, typeof(NewNTRIPServer));
                    Intent createIntentExtra = createIntent.PutExtra("isNew", false);
                    // The position travels to the editor as "id" and is read back in
                    // OnActivityResult to know which entry to replace.
                    Intent idExtra = createIntent.PutExtra("id", pos);
                    Intent ntripExtra = createIntent.PutExtra("NTRIPServer", ntrip);
                    this.StartActivityForResult(createIntent, RC_NTRIP_EDIT);
                }
            }
        }

        private void DeleteOnClick(int pos)
        {
            if (pos >= 0)
            {
                if (pos < ntripsList.Count)
                {
                    var ntrip = ntripsList[pos] as global::Zenith_manager_Android.Profile.NTRIPServer;

                    // The confirmation text is built by joining text keys with the server name.
                    Messages.MessageWarningYesNo(this, "_warning", "mntw_confirm_delete"
                        + Common.CRCR + "Instrument_name" + ntrip.Name + "interrogation", delegate(global::Android.Content.Context context, Messages.DialogButton button, int result)
                        {
                            if (button == Messages.DialogButton.Positive)
                            {
                                isChanged = true;
                                // The position removed is the one in popupMenu.Tag at confirmation
                                // time, not pos; both callers set the Tag before calling.
                                int position = (int)popupMenu.Tag;
                                if (position >= 0)
                                {
                                    if (position < ntripsList.Count)
                                    {
                                        var ntripd = ntripsList[position] as global::Zenith_manager_Android.Profile.NTRIPServer;
                                        ntripsList.Remove(ntripd);
                                        // Tells the list to redraw after the removal, then keeps
                                        // the removed row's position on screen.
                                        ntripAdapter.NotifyDataSetChanged();
                                        ListViewUtils.EnsureVisible(ntripListView, position);
                                        updateView();
                                    }
                                }
                            }
                            else
                            {
                                // On No, the row highlighted for the popup is cleared.
                                ntripAdapter.ClearSelection();
                            }
                        });
                }
            }
        }

        private void OnEditIdClick(object sender, int position)
        {
            // Saves the row position for OnPopUpMenuItemClick, then shows the popup anchored to
            // the tapped button.
            popupMenu.Tag = position;
            popupMenu.Show((View)sender);
        }

        /// <summary>
        /// IActionItemClickListener
        /// </summary>
        public void OnPopUpMenuItemClick(PopupWindows source, int pos, int actionId)
        {
            // actionId is the id given to each PopupItem in OnCreate: 1 for edit, PQ_INDEX_DELETE
            // for delete.
            switch (actionId)
            {
                case 1:
                    var id = (int)popupMenu.Tag;
                    EditOnClick(null, id);
                    break;
                case PQ_INDEX_DELETE:
                    var posEdit = (int)popupMenu.Tag;
                    DeleteOnClick(posEdit);
                    break;
            }
        }

        /// <summary>
        /// IPopupDismissListener
        /// </summary>
        public void OnPopupDismiss()
        {
            // Clears the single-row selection made when the context button opened the popup.
            ntripAdapter.ClearSelection();
        }

        /// <summary>
        /// Row adapter that relies on the base class for view reuse and selection color, and fills
        /// in the NTRIP-specific icon and text fields.
        /// </summary>
        private class NTRIPServerListAdapter : AdvanceListViewAdapter
        {
            private NTRIPServers owner;

            public NTRIPServerListAdapter(NTRIPServers owner, Context context, ListView listView, ArrayList items, int layoutId)
                : base(owner, context, listView, items, layoutId, Resource.Color.colorSelection)
            {
                this.owner = owner;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // The base class supplies the row view; it may be null, in which case null is
                // returned and the fields are not filled.
                View view = base.GetView(position, convertView, parent);

                if (view != null)
                {
                    var ntrip = GetItem(position) as global::Zenith_manager_Android.Profile.NTRIPServer;

                    ImageView icon = view.FindViewById<ImageView>(Resource.Id.listitem_ntrip_logo);
                    icon.SetImageResource(Resource.Drawable.Conf_NTRIPServer);

                    TextView nameText = view.FindViewById<TextView>(Resource.Id.listitem_ntrip_name);
                    TextView detailText = view.FindViewById<TextView>(Resource.Id.listitem_ntrip_detail);

                    nameText.Text = ntrip.Name;

                    // The detail line depends on the network mode: CSD shows only the IP,
                    // DYNAMICDNS shows provider, IP and port, and any other mode shows IP and
                    // port, each with a label string fetched by numeric id.
                    if (ntrip.NetworkMode == NetworkMode.CSD)
                    {
                        detailText.Text = ResourceStrings.ReadPrefixedString(51625) + ntrip.IP;
                    }
                    else if (ntrip.NetworkMode == NetworkMode.DYNAMICDNS)
                    {
                        detailText.Text = ResourceStrings.ReadPrefixedString(51662) + ntrip.ServiceProvider
                            + ResourceStrings.ReadPrefixedString(51697) + ntrip.IP
                            + ResourceStrings.ReadPrefixedString(51720) + ntrip.Port;
                    }
                    else
                    {
                        detailText.Text = ResourceStrings.ReadPrefixedString(51735) + ntrip.IP
                            + ResourceStrings.ReadPrefixedString(51720) + ntrip.Port;
                    }
                }

                return view;
            }
        }
    }
}
