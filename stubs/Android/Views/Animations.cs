// Stand-in for Android.Views.Animations: transformations hold a matrix; nothing animates here.
namespace Android.Views.Animations
{
	public enum TransformationTypes { Identity = 0, Alpha = 1, Matrix = 2, Both = 3 }

	public partial class Transformation : Java.Lang.Object
	{
		public Android.Graphics.Matrix Matrix { get; } = new Android.Graphics.Matrix();
		public TransformationTypes TransformationType { get; set; }
		public float Alpha { get; set; } = 1f;
		public void Clear() { Matrix.Reset(); Alpha = 1f; }
	}
}
