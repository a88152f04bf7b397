// Widget part of the Android.App.AlertDialog stand-in: the typed button and list accessors and the
// adapter overloads of the builder (item texts are read from the adapter's item views).
using System;
using Android.Content;
using Android.Widget;

namespace Android.App
{
	public partial class AlertDialog
	{
		private ListView m_listView;

		public Button GetButton(int whichButton) { return GetButtonView(whichButton) as Button; }

		/// <summary>The dialog's list (holding its adapter), or null when it has no list.</summary>
		public ListView ListView
		{
			get
			{
				if (m_listView == null && items != null)
				{
					m_listView = new ListView(Context);
					IListAdapter a = adapter as IListAdapter;
					if (a != null)
						m_listView.Adapter = a;
				}
				return m_listView;
			}
		}

		public partial class Builder
		{
			public Builder SetAdapter(IListAdapter adapter, EventHandler<DialogClickEventArgs> handler)
			{
				return SetItemsFrom(adapter, Texts(adapter), -1, false, handler);
			}

			public Builder SetSingleChoiceItems(IListAdapter adapter, int checkedItem, EventHandler<DialogClickEventArgs> handler)
			{
				return SetItemsFrom(adapter, Texts(adapter), checkedItem, true, handler);
			}

			/// <summary>The text each item shows: that of the first text view of its item view.</summary>
			private string[] Texts(IListAdapter adapter)
			{
				string[] texts = new string[adapter.Count];
				ListView parent = new ListView(Context);
				for (int i = 0; i < texts.Length; i++)
				{
					Android.Views.View v = adapter.GetView(i, null, parent);
					TextView t = v as TextView ?? FirstText(v as Android.Views.ViewGroup);
					texts[i] = t != null ? t.Text : Convert.ToString(adapter.GetItem(i));
				}
				return texts;
			}

			private static TextView FirstText(Android.Views.ViewGroup g)
			{
				for (int i = 0; g != null && i < g.ChildCount; i++)
				{
					Android.Views.View c = g.GetChildAt(i);
					TextView t = c as TextView ?? FirstText(c as Android.Views.ViewGroup);
					if (t != null && t.Visibility == Android.Views.ViewStates.Visible)
						return t;
				}
				return null;
			}
		}
	}
}
