/*
 * Supplies item positions for a Coverflow gallery over a plain list of Java objects, and can make
 * the gallery appear endless. With three or more objects it reports int.MaxValue items and maps
 * every position back into the list by remainder. It also sets the gallery's spacing and animation
 * on construction, but builds no item views itself.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Interop;

namespace MIRITIA.Components.UI
{
    public class CoverflowAdapter : BaseAdapter
    {
        private Activity m_context;
        private Coverflow m_gallery;
        private System.Collections.IList m_objects;

        public bool IsCircular;

        public CoverflowAdapter(Activity c, Coverflow gallery, System.Collections.IList objects)
        {
            this.m_context = c;
            this.m_gallery = gallery;
            this.m_objects = objects;
            // Negative spacing makes neighbouring items overlap by 50 px, and scrolling animates
            // over 500 ms.
            this.m_gallery.SetSpacing(-50);
            this.m_gallery.SetAnimationDuration(500);
            // This is a public field, so callers can change it after construction; Count and the
            // position mappings read it on every call.
            IsCircular = objects.Count >= 3;

        }

        public override int Count
        {
            get
            {
                if (IsCircular)
                {
                    return int.MaxValue;
                }
                return this.m_objects.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            if (IsCircular && position >= this.m_objects.Count)
            {
                // For example, with 5 objects, position 12 maps to 12 % 5 = 2.
                position %= this.m_objects.Count;
            }

            // Items must be Java.Lang.Object instances, or this cast throws.
            return (Java.Lang.Object)this.m_objects[position];
        }

        public override long GetItemId(int position)
        {
            if (IsCircular && position >= this.m_objects.Count && this.m_objects.Count > 0)
            {
                position %= this.m_objects.Count;
            }
            return position;
        }

        public int GetPosition(int position)
        {
            if (IsCircular && position >= this.m_objects.Count && this.m_objects.Count > 0)
            {
                position %= this.m_objects.Count;
            }
            return position;
        }


        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Returns the recycled view as given, creating nothing.
            return convertView;
        }

        public Activity Context
        {
            get { return this.m_context; }
        }

        public Coverflow Gallery
        {
            get { return this.m_gallery; }
        }
    }
}
