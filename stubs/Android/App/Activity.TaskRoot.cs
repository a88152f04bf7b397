// Stand-in for Android.App.Activity, the part MainActivity asks at start: whether it is the root
// (the first activity) of its task.
using System.Linq;

namespace Android.App
{
    public partial class Activity
    {
        public bool IsTaskRoot { get { return Host.Activities.FirstOrDefault() == this; } }
    }
}
