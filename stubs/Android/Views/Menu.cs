// Stand-in for Android.Views menus: IMenu/IMenuItem/ISubMenu kept as lists the host can show and press.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    [Flags]
    public enum ShowAsAction { Never = 0, IfRoom = 1, WithText = 4 }

    public partial interface IMenuItemOnMenuItemClickListener : IJavaObject { bool OnMenuItemClick(IMenuItem item); }

    public partial interface IMenu : IJavaObject
    {
        IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title);
        IMenuItem Add(int groupId, int itemId, int order, int titleRes);
        IMenuItem Add(Java.Lang.ICharSequence title);
        IMenuItem Add(int titleRes);
        ISubMenu AddSubMenu(int groupId, int itemId, int order, Java.Lang.ICharSequence title);
        ISubMenu AddSubMenu(Java.Lang.ICharSequence title);
        void Clear();
        void Close();
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        bool HasVisibleItems { get; }
        void RemoveItem(int id);
        void RemoveGroup(int groupId);
        void SetGroupVisible(int group, bool visible);
        void SetGroupEnabled(int group, bool enabled);
        int Size();
    }

    public partial interface ISubMenu : IMenu
    {
        IMenuItem Item { get; }
        ISubMenu SetIcon(int iconRes);
        ISubMenu SetHeaderTitle(Java.Lang.ICharSequence title);
        void ClearHeader();
    }

    public partial interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        int GroupId { get; }
        int Order { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        bool HasSubMenu { get; }
        ISubMenu SubMenu { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsCheckable { get; }
        bool IsChecked { get; }
        IMenuItem SetTitle(Java.Lang.ICharSequence title);
        IMenuItem SetTitle(int title);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetCheckable(bool checkable);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener);
        void SetShowAsAction([GeneratedEnum] ShowAsAction actionEnum);
        IMenuItem SetShowAsActionFlags([GeneratedEnum] ShowAsAction actionEnum);
        IMenuItem SetActionView(View view);
        View ActionView { get; }
        int IconResId { get; }
    }

    /// <summary>String forms of the menu calls, as the binding gives them.</summary>
    public static partial class MenuExtensions
    {
        public static IMenuItem Add(this IMenu menu, int groupId, int itemId, int order, string title) { return menu.Add(groupId, itemId, order, new Java.Lang.String(title ?? "")); }
        public static IMenuItem Add(this IMenu menu, string title) { return menu.Add(new Java.Lang.String(title ?? "")); }
        public static ISubMenu AddSubMenu(this IMenu menu, int groupId, int itemId, int order, string title) { return menu.AddSubMenu(groupId, itemId, order, new Java.Lang.String(title ?? "")); }
        public static ISubMenu AddSubMenu(this IMenu menu, string title) { return menu.AddSubMenu(new Java.Lang.String(title ?? "")); }
        public static IMenuItem SetTitle(this IMenuItem item, string title) { return item.SetTitle(new Java.Lang.String(title ?? "")); }
        public static ISubMenu SetHeaderTitle(this ISubMenu menu, string title) { return menu.SetHeaderTitle(new Java.Lang.String(title ?? "")); }
    }

    /// <summary>A menu as a list of items (the options menu, a submenu, a navigation menu).</summary>
    public partial class HostMenu : Java.Lang.Object, ISubMenu
    {
        readonly List<HostMenuItem> items = new List<HostMenuItem>();
        readonly Context context;
        internal HostMenuItem Parent;
        /// <summary>The activity whose OnOptionsItemSelected gets the presses.</summary>
        public Android.App.Activity Owner { get; set; }
        public string HeaderTitle { get; private set; }

        public HostMenu(Context context) { this.context = context; }

        public IList<HostMenuItem> Items { get { return items; } }
        public IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title)
        {
            var i = new HostMenuItem(this, groupId, itemId, order, title == null ? "" : title.ToString());
            int at = items.FindLastIndex(x => x.Order <= order);
            items.Insert(at + 1, i);
            return i;
        }
        public IMenuItem Add(int groupId, int itemId, int order, int titleRes) { return Add(groupId, itemId, order, context.GetTextFormatted(titleRes)); }
        public IMenuItem Add(Java.Lang.ICharSequence title) { return Add(0, 0, 0, title); }
        public IMenuItem Add(int titleRes) { return Add(0, 0, 0, titleRes); }
        public ISubMenu AddSubMenu(int groupId, int itemId, int order, Java.Lang.ICharSequence title)
        {
            var item = (HostMenuItem)Add(groupId, itemId, order, title);
            var sub = new HostMenu(context) { Parent = item, Owner = Owner };
            item.Sub = sub;
            return sub;
        }
        public ISubMenu AddSubMenu(Java.Lang.ICharSequence title) { return AddSubMenu(0, 0, 0, title); }
        public void Clear() { items.Clear(); }
        public void Close() { Android.App.Host.CloseWindow(this); }
        public IMenuItem FindItem(int id)
        {
            foreach (HostMenuItem i in items)
            {
                if (i.ItemId == id) return i;
                if (i.Sub != null) { IMenuItem s = i.Sub.FindItem(id); if (s != null) return s; }
            }
            return null;
        }
        public IMenuItem GetItem(int index) { return items[index]; }
        public bool HasVisibleItems { get { return items.Any(i => i.IsVisible); } }
        public void RemoveItem(int id) { items.RemoveAll(i => i.ItemId == id); }
        public void RemoveGroup(int groupId) { items.RemoveAll(i => i.GroupId == groupId); }
        public void SetGroupVisible(int group, bool visible) { foreach (var i in items) if (i.GroupId == group) i.SetVisible(visible); }
        public void SetGroupEnabled(int group, bool enabled) { foreach (var i in items) if (i.GroupId == group) i.SetEnabled(enabled); }
        public int Size() { return items.Count; }

        public IMenuItem Item { get { return Parent; } }
        public ISubMenu SetIcon(int iconRes) { if (Parent != null) Parent.SetIcon(iconRes); return this; }
        public ISubMenu SetHeaderTitle(Java.Lang.ICharSequence title) { HeaderTitle = title == null ? null : title.ToString(); return this; }
        public void ClearHeader() { HeaderTitle = null; }

        /// <summary>Presses the item: its own listener, else the owner activity's handler; an item with a
        /// submenu opens it. True if something took the press.</summary>
        public bool Perform(HostMenuItem item)
        {
            if (!item.IsEnabled) return false;
            Android.App.Host.CloseWindow(this);
            if (item.Listener != null && item.Listener.OnMenuItemClick(item)) return true;
            if (item.Sub != null) { item.Sub.Owner = Owner; Android.App.Host.ShowWindow(item.Sub); return true; }
            if (Owner == null) return false;
            return Owner.PerformOptionsItemSelected(item);
        }
    }

    public partial class HostMenuItem : Java.Lang.Object, IMenuItem
    {
        readonly HostMenu menu;
        internal HostMenu Sub;
        internal IMenuItemOnMenuItemClickListener Listener;
        string title;
        bool visible = true, enabled = true, checkable, @checked;
        View actionView;

        internal HostMenuItem(HostMenu menu, int groupId, int itemId, int order, string title)
        {
            this.menu = menu; GroupId = groupId; ItemId = itemId; Order = order; this.title = title;
        }

        public HostMenu Menu { get { return menu; } }
        public int ItemId { get; private set; }
        public int GroupId { get; private set; }
        public int Order { get; private set; }
        public string Title { get { return title; } }
        public Java.Lang.ICharSequence TitleFormatted { get { return new Java.Lang.String(title ?? ""); } }
        public bool HasSubMenu { get { return Sub != null; } }
        public ISubMenu SubMenu { get { return Sub; } }
        public bool IsVisible { get { return visible; } }
        public bool IsEnabled { get { return enabled; } }
        public bool IsCheckable { get { return checkable; } }
        public bool IsChecked { get { return @checked; } }
        public int IconResId { get; private set; }
        public ShowAsAction ShowAs { get; private set; }
        public View ActionView { get { return actionView; } }
        public IMenuItem SetTitle(Java.Lang.ICharSequence t) { title = t == null ? null : t.ToString(); return this; }
        public IMenuItem SetTitle(int t) { title = Android.App.Application.Context.GetString(t); return this; }
        public IMenuItem SetIcon(int iconRes) { IconResId = iconRes; return this; }
        public IMenuItem SetVisible(bool v) { visible = v; return this; }
        public IMenuItem SetEnabled(bool e) { enabled = e; return this; }
        public IMenuItem SetCheckable(bool c) { checkable = c; return this; }
        public IMenuItem SetChecked(bool c) { @checked = c; return this; }
        public IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener l) { Listener = l; return this; }
        public void SetShowAsAction([GeneratedEnum] ShowAsAction a) { ShowAs = a; }
        public IMenuItem SetShowAsActionFlags([GeneratedEnum] ShowAsAction a) { ShowAs = a; return this; }
        public IMenuItem SetActionView(View view) { actionView = view; return this; }
        public override string ToString() { return title; }
    }
}
