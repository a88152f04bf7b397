/*
 * Scrolls a ListView just enough to bring a given row into view, by selecting the row that should
 * end up first.
 */
using Android.Widget;

namespace MIRITIA.Components.UI
{
    public class ListViewUtils
    {
        public static void EnsureVisible(ListView listView, int pos)
        {
            if (listView == null)
            {
                return;
            }
            // Positions outside the adapter's range are ignored; the adapter must already be set.
            if (pos < 0 || pos >= listView.Adapter.Count)
            {
                return;
            }

            int firstPos = listView.FirstVisiblePosition;
            int lastPos = listView.LastVisiblePosition;

            if (pos < firstPos)
            {
                listView.SetSelection(pos);
            }
            else if (pos >= lastPos && lastPos > -1)
            {
                // Rows at or past the last visible one are placed near the bottom: first 10, last
                // 19 and pos 25 give 1 + 25 - 9 = 17 as the new first row. lastPos is -1 when
                // nothing is laid out, which falls through to plain selection.
                listView.SetSelection(1 + pos - (lastPos - firstPos));
            }
            else
            {
                listView.SetSelection(pos);
            }
        }
    }
}
