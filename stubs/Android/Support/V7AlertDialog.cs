// Stand-in for Android.Support.V7.App.AlertDialog: a dialog window over the current activity whose
// title, message, list and buttons are plain views the host can read and press.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.App
{
	public partial class AlertDialog : Android.App.Dialog, IDialogInterface
	{
		private readonly Dictionary<int, Button> m_buttons = new Dictionary<int, Button>();

		protected AlertDialog(Context context) : base(context) { }

		public ListView ListView { get; private set; }

		/// <summary>The button of a DialogButtonType value (-1 positive, -2 negative, -3 neutral), or null.</summary>
		public Button GetButton(int whichButton)
		{
			Button b;
			return m_buttons.TryGetValue(whichButton, out b) ? b : null;
		}

		public void SetMessage(string message)
		{
			TextView tv = FindViewById<TextView>(Android.Resource.Id.Message);
			if (tv != null)
				tv.Text = message;
		}

		public partial class Builder : Java.Lang.Object
		{
			private readonly Context m_context;
			private string m_title;
			private string m_message;
			private View m_view;
			private bool m_cancelable = true;
			private IListAdapter m_adapter;
			private int m_checkedItem = -1;
			private bool m_singleChoice;
			private EventHandler<DialogClickEventArgs> m_itemHandler;
			private readonly List<Tuple<int, string, EventHandler<DialogClickEventArgs>>> m_buttons = new List<Tuple<int, string, EventHandler<DialogClickEventArgs>>>();

			public Builder(Context context) { m_context = context; }
			public Builder(Context context, int themeResId) { m_context = context; }

			public Context Context { get { return m_context; } }

			public Builder SetTitle(string title) { m_title = title; return this; }
			public Builder SetTitle(int titleId) { m_title = m_context.Resources.GetString(titleId); return this; }
			public Builder SetMessage(string message) { m_message = message; return this; }
			public Builder SetMessage(Java.Lang.ICharSequence message) { m_message = message == null ? null : message.ToString(); return this; }
			public Builder SetIcon(int iconId) { return this; }
			public Builder SetIcon(Drawable icon) { return this; }
			public Builder SetView(View view) { m_view = view; return this; }
			public Builder SetCancelable(bool cancelable) { m_cancelable = cancelable; return this; }

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { return AddButton((int)DialogButtonType.Positive, text, handler); }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { return AddButton((int)DialogButtonType.Negative, text, handler); }
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { return AddButton((int)DialogButtonType.Neutral, text, handler); }

			private Builder AddButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				m_buttons.RemoveAll(b => b.Item1 == which);
				m_buttons.Add(Tuple.Create(which, text, handler));
				return this;
			}

			public Builder SetAdapter(IListAdapter adapter, EventHandler<DialogClickEventArgs> handler)
			{
				m_adapter = adapter; m_itemHandler = handler; m_singleChoice = false; return this;
			}

			public Builder SetSingleChoiceItems(IListAdapter adapter, int checkedItem, EventHandler<DialogClickEventArgs> handler)
			{
				m_adapter = adapter; m_checkedItem = checkedItem; m_itemHandler = handler; m_singleChoice = true; return this;
			}

			public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
			{
				return SetSingleChoiceItems(new ArrayAdapter<string>(m_context, Android.Resource.Layout.SimpleListItemSingleChoice, items), checkedItem, handler);
			}

			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
			{
				return SetAdapter(new ArrayAdapter<string>(m_context, Android.Resource.Layout.SimpleListItem1, items), handler);
			}

			/// <summary>Lays the dialog out as views: title, message, custom view, list, buttons.</summary>
			public AlertDialog Create()
			{
				AlertDialog dialog = new AlertDialog(m_context);
				dialog.SetCancelable(m_cancelable);
				LinearLayout root = new LinearLayout(m_context) { Orientation = Orientation.Vertical };
				if (m_title != null)
					root.AddView(new TextView(m_context) { Id = Android.Resource.Id.Title, Text = m_title });
				if (m_message != null)
					root.AddView(new TextView(m_context) { Id = Android.Resource.Id.Message, Text = m_message });
				if (m_view != null)
					root.AddView(m_view);
				if (m_adapter != null)
				{
					ListView list = new ListView(m_context) { Id = Android.Resource.Id.List };
					if (m_singleChoice)
					{
						list.ChoiceMode = ChoiceMode.Single;
						list.SetItemChecked(m_checkedItem, true);
					}
					list.Adapter = m_adapter;
					EventHandler<DialogClickEventArgs> handler = m_itemHandler;
					bool dismissOnPick = !m_singleChoice;
					list.ItemClick += (s, e) =>
					{
						if (handler != null)
							handler(dialog, new DialogClickEventArgs(e.Position));
						if (dismissOnPick)
							dialog.Dismiss();
					};
					dialog.ListView = list;
					root.AddView(list);
				}
				LinearLayout buttons = new LinearLayout(m_context) { Orientation = Orientation.Horizontal };
				foreach (Tuple<int, string, EventHandler<DialogClickEventArgs>> b in m_buttons)
				{
					int which = b.Item1;
					EventHandler<DialogClickEventArgs> handler = b.Item3;
					Button button = new Button(m_context) { Text = b.Item2 ?? "" };
					button.Id = which == (int)DialogButtonType.Positive ? Android.Resource.Id.Button1 : which == (int)DialogButtonType.Negative ? Android.Resource.Id.Button2 : Android.Resource.Id.Button3;
					button.Click += (s, e) =>
					{
						if (handler != null)
							handler(dialog, new DialogClickEventArgs(which));
						dialog.Dismiss();
					};
					dialog.m_buttons[which] = button;
					buttons.AddView(button);
				}
				root.AddView(buttons);
				dialog.SetContentView(root);
				return dialog;
			}

			public AlertDialog Show()
			{
				AlertDialog d = Create();
				d.Show();
				return d;
			}
		}
	}
}
