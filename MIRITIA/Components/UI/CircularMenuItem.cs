/*
 * Describes one menu entry: its type, icon, normal and pressed colors and an Int16 id, all fixed
 * by the constructor, plus the FloatingActionButton it is bound to and an optional list of child
 * entries.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;

namespace MIRITIA.Components.UI
{
	public class CircularMenuItem
	{
		public CircularMenuItemType Type;
		public int ColorNormal;
		public int ColorPressed;
		public int Icon;
		public Int16 MenuID;
		internal FloatingActionButton Button;

		/// <summary>
		/// Stays null until AddChild is first called, so readers should check HasChilds, which
		/// treats null and empty alike.
		/// </summary>
		public List<CircularMenuItem> Childs;


		public CircularMenuItem(CircularMenuItemType type, int icon, int colorNormal, int colorPressed, Int16 id)
		{
			this.Type = type;
			this.ColorNormal = colorNormal;
			this.ColorPressed = colorPressed;
			this.Icon = icon;
			this.MenuID = id;
			this.Childs = null;
		}
		public bool HasChilds
		{ get { return this.Childs != null && this.Childs.Count > 0; } }

		/// <summary>
		/// Creates the list on first use and appends without checking for duplicates or null.
		/// </summary>
		internal void AddChild(CircularMenuItem item)
		{
			if (this.Childs == null)
				this.Childs = new List<CircularMenuItem>();
			this.Childs.Add(item);
		}

	}
}
