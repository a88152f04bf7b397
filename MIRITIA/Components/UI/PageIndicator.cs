using System;
using Android.Support.V4.View;

namespace MIRITIA.Components.UI
{
    /// <summary>
    /// A view showing which page of a ViewPager is current.
    /// </summary>
    public interface PageIndicator
    {
        void SetViewPager(ViewPager view);
        void SetViewPager(ViewPager view, int initialPosition);
        void SetCurrentItem(int item);
        void NotifyDataSetChanged();
    }
}
