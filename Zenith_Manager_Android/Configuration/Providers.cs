/*
 * Shows the stored GSM provider entries in a list, lets the user add, edit and delete them, and
 * writes the list back when the screen is closed. OnCreate loads the entries into an ArrayList
 * that backs a ProviderListAdapter, wires the adapter, bottom bar and popup menu events to this
 * activity, and sets initial visibility. Adding and editing both go through the NewProvider
 * activity, and request codes tell their results apart in OnActivityResult. Deletion starts from a
 * swipe delete button, the row popup menu, or multi-select mode, and each path is confirmed with a
 * yes/no message. The pSave flag records any accepted change, so the list is saved only when
 * something changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using MIRITIA.Components.UI;
using Message = MIRITIA.Components.UI.Messages;
using Dialog = MIRITIA.Components.UI.Dialogs;
using PopupMenu = MIRITIA.Components.UI.PopupMenu;

using MIRITIA.Constants;

using LSEC = MIRITIA.Core.Common;

using ZTB = Zenith_Manager_Android.Instruments.InstrumentsProfiles;
using Profile = Zenith_manager_Android.Profile;

namespace Zenith_Manager_Android.Configuration
{
	/// <summary>
	/// Zenith settings providers activity.</summary>
	[Activity(Label = @"Providers")]
	public class Providers : BaseActivity, ToolBar.IOnBarListener, PopupWindows.IActionItemClickListener, PopupWindows.IPopupDismissListener
	{
		#region Constants

		/// <summary>
		/// Request codes passed to StartActivityForResult so OnActivityResult can tell a returned
		/// new provider from an edited one.
		/// </summary>
		public const int RC_PROVIDER_NEW = 1;
		public const int RC_PROVIDER_EDIT = 2;

		private const int IC_ADD = 0;
		private const int IC_SECURITY = 1;
		private const int IC_EDIT = 2;
		private const int IC_DELETE = 3;

		#endregion Constants

		#region Private members

		// Providers list
		private ArrayList pItems;

		/// <summary>
		/// Adapter built over pItems; its State (NORMAL or SEL_MULTI) decides which bottom bar
		/// buttons show and what the bar buttons and options dialog do.
		/// </summary>
		private ProviderListAdapter pItemsAdapter;

		// "No items" label
		private TextView pTXTNoItems;

		// Items list view
		private ListView pListView;

		// Context popup menu
		private PopupMenu PopupCMD;

		// Changes to save
		private bool pSave;

		#endregion Private members

		#region Constructors

		/// <summary>
		/// Asks the base activity for both a top app bar and a bottom bar, which OnCreate then
		/// fills.
		/// </summary>
		public Providers() : base(AppBarOptions.AppBar | AppBarOptions.BottomBar)
		{
		}

		#endregion Constructors

		#region Activity events

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			this.SetContentView(Resource.Layout.cfg_activity_providers);

			this.AppBar.Title = Resources.GetString(Resource.String.providers);
			this.AppBar.SetAppIcon(0, false);

			// Buttons are added in this order, so their bar positions are 0 to 3;
			// OnBarItemClicked, OnStateChange and UpdateEditUI refer to them only by those
			// positions.
			this.BottomBar.AddButton(BottomBarButton.OK);
			this.BottomBar.AddButton(BottomBarButton.SECURITY, Resources.GetString(Resource.String.lsw_security_settings));
			this.BottomBar.AddButton(BottomBarButton.EDIT);
			this.BottomBar.AddButton(BottomBarButton.DELETE, Resources.GetString(Resource.String.delete));

			this.BottomBar.RegisterBarListener(this);

			// Position 2 starts hidden because it acts on checked items;
			// pItemsAdapter_OnStateChange shows it only once the adapter enters multi-select mode.
			this.BottomBar.SetButtonVisibility(2, ViewStates.Gone);

			// get providers list
			pItems = new ArrayList();

			// Fills the existing list in place; the same ArrayList instance is later handed to the
			// adapter and to SaveProvidersList.
			ZTB.LoadProvidersList(pItems);

			// get UI items
			this.pTXTNoItems = this.FindViewById<TextView>(Resource.Id.providers_no_items);
			this.pTXTNoItems.Text = Resources.GetString(Resource.String.providers_no_items);

			this.pListView = this.FindViewById<ListView>(Resource.Id.providers_list);

			// Create adapter
			this.pItemsAdapter = new ProviderListAdapter(this, this, this.pListView, pItems, Resource.Layout.list_item_provider);

			// Set options
			this.pItemsAdapter.DeleteWithSwipe = true;
			// Enables the multi-select state that the options dialog switches into through
			// SetMultiDeleteMode.
			this.pItemsAdapter.MultiDelete = true;
			this.pItemsAdapter.OnContextButtonClick += this.pItemsAdapter_OnContextButtonClick;
			this.pItemsAdapter.OnDeleteButtonClick += this.pItemsAdapter_OnDeleteButtonClick;
			this.pItemsAdapter.OnStateChange += this.pItemsAdapter_OnStateChange;
			this.pItemsAdapter.OnItemClick += this.pItemsAdapter_OnItemClick;

			// assign adapter to list view
			this.pListView.Adapter = this.pItemsAdapter;

			// create popup
			this.PopupCMD = new PopupMenu(this, PopupMenu.PopupAnchor.Bottom);

			this.PopupCMD.AddPopupItem(new PopupItem(1, Resources.GetString(Resource.String.edit), Resources.GetDrawable(Resource.Drawable.dlg_edit)));
			this.PopupCMD.AddPopupItem(new PopupItem(2, Resources.GetString(Resource.String.delete), Resources.GetDrawable(Resource.Drawable.popup_delete)));

			this.PopupCMD.SetOnActionItemClickListener(this);
			this.PopupCMD.SetOnDismissListener(this);

			// update UI
			this.UpdateUI();
		}

		public void OnBarItemClicked(ToolBar sender, int position)
		{
			if (sender == this.BottomBar)
			{
				switch (position)
				{
					// Position 0: outside multi-select it closes the screen, saving the list only
					// if pSave was set; in multi-select it only clears the selection and stays
					// open.
					case 0:
						{
							if (this.pItemsAdapter.State != AdvanceListViewAdapter.AdapterState.SEL_MULTI)
							{
								this.SetResult(Result.Canceled);
								this.Finish();

								// Finish only schedules the close, so the save below still runs
								// within this call.
								if (this.pSave)
									ZTB.SaveProvidersList(this.pItems);

								return;
							}

							// cancel item selection
							this.pItemsAdapter.ClearSelection();

							return;
						}

					// Position 1 opens an options dialog whose content depends on state: select
					// all and deselect all in multi-select, otherwise a single entry that enters
					// multi-delete mode; both route to DialogMenu_ItemClick.
					case 1:
						{
							// options
							if (this.pItemsAdapter.State == AdvanceListViewAdapter.AdapterState.SEL_MULTI)
							{
								List<QuickAction> Actions = new List<QuickAction>();

								Actions.Add(new QuickAction(Resources.GetDrawable(Resource.Drawable.ic_menu_all_w), Resources.GetString(Resource.String.list_select_all), 0));
								Actions.Add(new QuickAction(Resources.GetDrawable(Resource.Drawable.ic_menu_clear_w), Resources.GetString(Resource.String.list_deselect_all), 1));

								Dialog.DialogMenuList(this, Resources.GetString(Resource.String.options), Actions, false, true,
									Resources.GetDimensionPixelSize(Resource.Dimension.lsw_dialog_menu_list_item_size),
									this.DialogMenu_ItemClick);
							}
							else
							{
								// multiple delete option
								List<QuickAction> Actions = new List<QuickAction>();

								Actions.Add(new QuickAction(Resources.GetDrawable(Resource.Drawable.dlg_edit), Resources.GetString(Resource.String.list_multi_delete), 0));

								Dialog.DialogMenuList(this, Resources.GetString(Resource.String.options), Actions, false, true,
									Resources.GetDimensionPixelSize(Resource.Dimension.lsw_dialog_menu_list_item_size),
									this.DialogMenu_ItemClick);
							}

							return;
						}

					// Position 2 asks for confirmation only when at least one item is checked;
					// with none checked the tap does nothing. The answer goes to MessageBox_Click.
					case 2:
						{
							//
							// delete item
							//
							if (this.pItemsAdapter.CheckedItems.Count > 0)
								Message.MessageWarningYesNo(this, Resources.GetString(Resource.String.warning),
									Resources.GetString(Resource.String.delete_provider_msg), this.MessageBox_Click);

							return;
						}

					// Position 3 opens NewProvider without extras; the result arrives in
					// OnActivityResult under RC_PROVIDER_NEW.
					case 3:
						{
							// Add
							Intent intent = new Intent(this, typeof(NewProvider));

							this.StartActivityForResult(intent, Providers.RC_PROVIDER_NEW);

							return;
						}
				}
			}
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			if (requestCode == Providers.RC_PROVIDER_NEW)
			{
				//
				// get updated settings
				//
				if (resultCode == Result.Ok)
				{
					this.pSave = true;

					// A result without a GSMProvider extra adds nothing, although pSave has
					// already been set.
					Profile.GSMProvider Item = data.GetSerializableExtra(K.ExtrasID.SERIALIZABLE_DATA) as Profile.GSMProvider;

					if (Item != null)
					{
						//
						// Add item
						//
						this.pItems.Add(Item);
						this.pItemsAdapter.ClearSelection();
						// The new entry is appended, so the last index is scrolled into view; with
						// 4 entries before, the new one sits at index 4.
						ListViewUtils.EnsureVisible(this.pListView!, this.pItems.Count - 1);

						// update empty label visibility
						this.UpdateUI();
					}
				}
			}
			else if (requestCode == Providers.RC_PROVIDER_EDIT)
			{
				//
				// get updated settings
				//
				if (resultCode == Result.Ok)
				{
					this.pSave = true;

					// The index sent out by EditProvider comes back here; it is -1 when missing,
					// which the range check below rejects so nothing is replaced.
					int index = data!.GetIntExtra(K.ExtrasID.ITEMINDEX, -1);
					Profile.GSMProvider Item = data!.GetSerializableExtra(K.ExtrasID.SERIALIZABLE_DATA) as Profile.GSMProvider;

					if (index >= 0 && index < this.pItems.Count && Item != null)
					{
						//
						// update item
						//
						this.pSave = true;
						// Replacing in place keeps the entry at its original position in the list.
						this.pItems[index] = Item;
					}
				}

				// Runs for any result code of an edit request, including cancel, so the row
				// selected from the popup is released.
				this.pItemsAdapter.ClearSelection();
			}
		}

		#endregion Activity events

		#region Private subroutines

		/// <summary>
		/// Shows the list or the empty label depending on the adapter's item count, then refreshes
		/// the button that depends on the list having entries; called after each add and bulk
		/// delete.
		/// </summary>
		private void UpdateUI()
		{
			if (this.pItemsAdapter.Count > 0)
			{
				this.pTXTNoItems.Visibility = ViewStates.Gone;
				this.pListView!.Visibility = ViewStates.Visible;
			}
			else
			{
				this.pTXTNoItems.Visibility = ViewStates.Visible;
				this.pListView!.Visibility = ViewStates.Gone;
			}

			this.UpdateEditUI();
		}

		private void UpdateEditUI()
		{
			// Invisible hides the options button on an empty list but keeps its space in the bar,
			// so the other buttons do not shift.
			if (this.pItems.Count > 0)
				this.BottomBar.SetButtonVisibility(1, ViewStates.Visible);
			else
				this.BottomBar.SetButtonVisibility(1, ViewStates.Invisible);
		}

		#endregion Private subroutines

		#region Event handlers

		// =================
		// ADAPTER [ EVENTS ]
		// =================

		private void DialogMenu_ItemClick(int position)
		{
			// check profile menu
			if (this.pItemsAdapter.State == AdvanceListViewAdapter.AdapterState.SEL_MULTI)
			{
				// In multi-select the dialog offered two entries, position 0 selects all and 1
				// deselects all; outside it the dialog had one entry, so any position enters
				// multi-delete mode.
				switch (position)
				{
					case 0:
						// select all
						this.pItemsAdapter.SelectAll();

						return;

					case 1:
						// deselect all
						this.pItemsAdapter.DeselectAll();

						return;
				}
			}
			else
			{
				// multiple item select
				this.pItemsAdapter.SetMultiDeleteMode();
			}
		}

		/// <summary>
		/// Handles the confirmation from the bar's position 2 button for all checked items.
		/// </summary>
		private void MessageBox_Click(Context? context, Message.DialogButton result, int buttonID = -1)
		{
			if (result == Message.DialogButton.POS)
			{
				this.pSave = true;

				int count = this.pItemsAdapter.CheckedItems.Count;

				// Walks the checked items from the last index down, so a count of 3 visits 2, 1,
				// 0, and removes from pItems the first entry equal to each.
				for (int i = count - 1; i >= 0; i--)
				{
					var Item = this.pItemsAdapter.CheckedItems[i] as Profile.GSMProvider;

					if (Item != null)
						this.pItems.Remove(Item);
				}

				this.pItemsAdapter.ClearSelection();
				// After a bulk delete the view returns to the top, as earlier positions may no
				// longer exist.
				ListViewUtils.EnsureVisible(this.pListView!, 0);

				this.UpdateUI();
			}
		}

		private void pItemsAdapter_OnItemClick(object? sender, AdapterView.ItemClickEventArgs? e)
		{
			// Taps open the editor only in NORMAL state; in other states this handler ignores
			// them.
			if (this.pItemsAdapter.State == AdvanceListViewAdapter.AdapterState.NORMAL)
				this.EditProvider(e!.Position);
		}

		private void EditProvider(int index)
		{
			if (index >= 0 && index < this.pItems.Count)
			{
				Profile.GSMProvider? Item = this.pItems[index] as Profile.GSMProvider;

				Intent intent = new Intent(this, typeof(NewProvider));

				// IS_NEW false and the index tell NewProvider it is editing; the index is expected
				// back so OnActivityResult knows which entry to replace.
				intent.PutExtra(K.ExtrasID.IS_NEW, false);
				intent.PutExtra(K.ExtrasID.ITEMINDEX, index);
				intent.PutExtra(K.ExtrasID.SERIALIZABLE_DATA, Item);

				this.StartActivityForResult(intent, Providers.RC_PROVIDER_EDIT);
			}
		}

		/// <summary>
		/// The index is not passed to the confirmation callback, so callers must first store it in
		/// PopupCMD.Tag, which both the delete button handler and ShowPopupCMD do.
		/// </summary>
		private void DeleteProvider(int index)
		{
			if (index >= 0 && index < this.pItems.Count)
			{
				Profile.GSMProvider? Item = this.pItems[index] as Profile.GSMProvider;

				Message.MessageWarningYesNo(this, Resources.GetString(Resource.String.warning),
					Resources.GetString(Resource.String.profile_delete_msg) + LSEC.CRCR + Resources.GetString(Resource.String.name) +
					Item.Name + "?", this.MessageBoxs_Click);
			}
		}

		private void MessageBoxs_Click(Context context, Message.DialogButton result, int buttonID = -1)
		{
			if (result == Message.DialogButton.POS)
			{
				this.pSave = true;

				// Reads the index stored in PopupCMD.Tag before DeleteProvider was called and
				// checks its range again before removing.
				int index = (int)this.PopupCMD.Tag;

				if (index >= 0 && index < this.pItems.Count)
				{
					Profile.GSMProvider? Item = this.pItems[index] as Profile.GSMProvider;

					this.pItems.Remove(Item);
					this.pItemsAdapter.NotifyDataSetChanged();

					// Scrolls to the removed entry's index, which now holds the following entry if
					// there is one.
					ListViewUtils.EnsureVisible(this.pListView!, index);

					this.UpdateUI();
				}
			}
			else
			{
				// cancel
				this.pItemsAdapter.ClearSelection();
			}
		}

		private void pItemsAdapter_OnContextButtonClick(object? sender, EventArgs? e)
		{
			// The context button sits directly inside the row view, so its parent is the row whose
			// list position is looked up.
			View VI = ((View)sender!).Parent as View;

			int position = this.pListView!.GetPositionForView(VI);

			this.pItemsAdapter.ClearSelection();
			// Only the row under the popup stays selected; OnPopupDismiss clears it again.
			this.pItemsAdapter.SetSelectedItem(position, true);

			this.ShowPopupCMD((View)sender!, position);
		}

		private void pItemsAdapter_OnDeleteButtonClick(object? sender, EventArgs? e)
		{
			// The delete button's parent is the row; its position goes into PopupCMD.Tag so
			// MessageBoxs_Click can read it after confirmation.
			View? VI = ((View)((Button)sender!).Parent!) as View;

			int index = this.pListView!.GetPositionForView(VI);

			this.PopupCMD.Tag = index;

			this.DeleteProvider(index);
		}

		private void pItemsAdapter_OnStateChange(AdvanceListViewAdapter.AdapterState sender)
		{
			// NORMAL shows position 3 and hides 2; SEL_MULTI does the reverse, so the bulk delete
			// button appears only while selecting.
			if (sender == AdvanceListViewAdapter.AdapterState.NORMAL)
			{
				this.BottomBar.SetButtonVisibility(2, ViewStates.Gone);
				this.BottomBar.SetButtonVisibility(3, ViewStates.Visible);
			}
			else
			{
				if (sender == AdvanceListViewAdapter.AdapterState.SEL_MULTI)
				{
					this.BottomBar.SetButtonVisibility(2, ViewStates.Visible);
					this.BottomBar.SetButtonVisibility(3, ViewStates.Gone);
				}
			}
		}

		// =============
		// LIST OPTIONS
		// =============

		private void ShowPopupCMD(Object? anchor, int index)
		{
			// The row index rides on the popup's Tag so the menu callback and the delete
			// confirmation can find which entry was chosen.
			this.PopupCMD.Tag = index;
			this.PopupCMD.Show((View)anchor);
		}

		public void OnPopUpMenuItemClick(PopupWindows source, int pos, int actionId)
		{
			int index;

			// actionId matches the ids given to the popup items in OnCreate: 1 edits, 2 deletes.
			switch (actionId)
			{
				case 1:
					{
						//
						// Edit provider
						//
						index = (int)this.PopupCMD.Tag;

						this.EditProvider(index);

						break;
					}

				case 2:
					{
						//
						// Delete provider
						//
						index = (int)this.PopupCMD.Tag;

						this.DeleteProvider(index);

						break;
					}
			}
		}

		public void OnPopupDismiss()
		{
			this.pItemsAdapter.ClearSelection();
		}

		#endregion Event handlers

		#region Adapter class

		/// <summary>
		/// Row adapter that lets AdvanceListViewAdapter build each row from the item layout plus
		/// the shared context menu layout, then fills in the provider fields.
		/// </summary>
		private class ProviderListAdapter : AdvanceListViewAdapter
		{
			#region Private members

			/// <summary>
			/// Kept to reach the activity's Resources for the APN label.
			/// </summary>
			private Providers pOwner;

			#endregion Private members

			#region Constructors

			public ProviderListAdapter(Providers owner, Context ctx, ListView lstv, ArrayList items, int res_layout) : base(owner, ctx, lstv, items, res_layout, Resource.Layout.list_adv_context_menu)
			{
				this.pOwner = owner;
			}

			#endregion Constructors

			#region Public subroutines

			public override View? GetView(int position, View? convertView, ViewGroup? parent)
			{
				// The base class creates or reuses the row; fields are filled only when it returns
				// a view.
				View? item = base.GetView(position, convertView, parent);

				if (item != null)
				{
					Profile.GSMProvider pvalue = this.GetItem(position) as Profile.GSMProvider;

					ImageView? ivlogo = item.FindViewById<ImageView>(Resource.Id.listitem_provider_logo);

					ivlogo!.SetImageResource(Resource.Drawable.ic_gsm);

					TextView? txtname = item.FindViewById<TextView>(Resource.Id.listitem_provider_name);
					TextView? txtapn = item.FindViewById<TextView>(Resource.Id.listitem_provider_apn);

					txtname.Text = pvalue.Name;
					// The label text from resources is followed directly by the APN, with no
					// separator added here.
					txtapn.Text = this.pOwner.Resources.GetString(Resource.String.listitem_provider_apn) + pvalue.APN;
				}

				return item;
			}

			#endregion Public subroutines
		}

		#endregion Adapter class
	}
}
