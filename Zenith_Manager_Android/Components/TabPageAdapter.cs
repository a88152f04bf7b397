/*
 * Feeds a view pager with fragments and tab titles kept in two parallel lists, where index i of
 * each belongs to the same page. AddFragment appends to both lists so they stay the same length.
 * The pager reads pages through GetItem and Count, and reads tab labels through
 * GetPageTitleFormatted, which upper-cases the stored title.
 */
using Java.Lang;
using System.Collections.Generic;

namespace Zenith_Manager_Android.Components
{
    public class TabPageAdapter : Android.Support.V4.App.FragmentPagerAdapter
    {
        private List<Android.Support.V4.App.Fragment> m_Fragments = new List<Android.Support.V4.App.Fragment>();
        private List<string> m_Titles = new List<string>();

        public TabPageAdapter(Android.Support.V4.App.FragmentManager fm) : base(fm)
        {
        }

        public void AddFragment(Android.Support.V4.App.Fragment fragment, string title)
        {
            m_Fragments.Add(fragment);
            m_Titles.Add(title);
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            return m_Fragments[position];
        }

        public override int Count
        {
            get
            {
                return m_Fragments.Count;
            }
        }

        /// <summary>
        /// Returns true for every position, in range or not.
        /// </summary>
        public bool IsVisible(int position)
        {
            return true;
        }

        public void SetTitle(string title, int position)
        {
            // A position at or past the number of titles is ignored.
            if (position < m_Titles.Count)
            {
                m_Titles[position] = title;
            }
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            // ToUpper uses the current culture. The result is wrapped in Java.Lang.String because
            // the pager expects an ICharSequence.
            return new String(m_Titles[position].ToUpper());
        }
    }
}
