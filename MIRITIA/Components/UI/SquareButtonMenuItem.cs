/*
 * Keeps an icon and Int16 id fixed at construction and read-only, beside a separately assigned
 * IconButton.
 */
using System;

namespace MIRITIA.Components.UI
{
	public class SquareButtonMenuItem
	{
		private int m_Icon;
		private Int16 m_Id;

		public IconButton Button;

		public int Icon { get { return this.m_Icon; } }
		public Int16 ID { get { return this.m_Id; } }

		public SquareButtonMenuItem(int icon, Int16 id)
		{
			this.m_Icon = icon;
			this.m_Id = id;
		}
	}
}
