/*
 * Wraps the Java class com/jalrevex/graphview/LineGraphView so C# code can construct it, read and
 * set its background, data-point and drawing options, and call drawSeries through JNI. Each member
 * caches its JNI method ID in a static field on first use. Calls dispatch virtually when the
 * object's runtime type is exactly LineGraphView and nonvirtually against ThresholdClass
 * otherwise, so a C# subclass reaches this class's Java implementation instead of looping back
 * into its own override. The n_ methods run the opposite way: Java invokes them through delegates
 * built by the Get...Handler methods, and they forward to the managed members.
 */
using System;
using Android.Runtime;

namespace Com.Jalrevex.Graphview {
	[global::Android.Runtime.RegisterAttribute ("com/jalrevex/graphview/LineGraphView", DoNotGenerateAcw=true)]
	public class LineGraphView : global::Com.Jalrevex.Graphview.GraphView {
		/// <summary>
		/// JNI reference to the Java class, filled in by FindClass through the ref argument on the
		/// first read of class_ref and reused afterwards.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/jalrevex/graphview/LineGraphView", ref java_class_handle);
			}
		}
		/// <summary>
		/// Together with ThresholdType this tells each accessor which class to target when a call
		/// must bypass a subclass override and run the LineGraphView implementation.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (LineGraphView); }
		}

		/// <summary>
		/// Wraps an existing Java object; transfer states how the given JNI reference is owned once
		/// it is wrapped.
		/// </summary>
		protected LineGraphView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{}

		/// <summary>
		/// Method ID of the Java (Context, AttributeSet) constructor, looked up once and shared by
		/// all instances created directly as LineGraphView.
		/// </summary>
		static IntPtr id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_;
		[global::Android.Runtime.RegisterAttribute (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
		public LineGraphView (global::Android.Content.Context p0, global::Android.Util.IAttributeSet p1)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero Handle means a Java peer is already attached to this managed instance, so
			// creating another Java object here would leave two peers.
			if (Handle != IntPtr.Zero)
				return;

			// For a C# subclass the object must be an instance of the subclass's own Java peer
			// class, so that class is found from GetType() and the signature rather than from the
			// cached ID.
			if (GetType () != typeof (LineGraphView)) {
				// StartCreateInstance allocates the Java object and SetHandle binds it before
				// FinishCreateInstance runs the Java constructor, so any override the constructor
				// calls already finds this managed instance.
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Landroid/content/Context;Landroid/util/AttributeSet;)V", new JValue (p0), new JValue (p1)),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Landroid/content/Context;Landroid/util/AttributeSet;)V", new JValue (p0), new JValue (p1));
				return;
			}

			// Only the exact LineGraphView path reaches here; the ID lookup is deferred until the
			// first such construction.
			if (id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_ == IntPtr.Zero)
				id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;Landroid/util/AttributeSet;)V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_, new JValue (p0), new JValue (p1)),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_content_Context_Landroid_util_AttributeSet_, new JValue (p0), new JValue (p1));
			// Keeps p0 and p1 reachable until the JNI calls that used their handles have returned.
			GC.KeepAlive (p0);
			GC.KeepAlive (p1);
		}

		/// <summary>
		/// Method ID of the (Context, String) constructor, cached the same way as the other
		/// constructor's ID.
		/// </summary>
		static IntPtr id_ctor_Landroid_content_Context_Ljava_lang_String_;
		[global::Android.Runtime.RegisterAttribute (".ctor", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
		public LineGraphView (global::Android.Content.Context p0, string p1)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			// The managed string is converted to a new Java string whose local reference is
			// deleted on both return paths below.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			if (GetType () != typeof (LineGraphView)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Landroid/content/Context;Ljava/lang/String;)V", new JValue (p0), new JValue (native_p1)),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Landroid/content/Context;Ljava/lang/String;)V", new JValue (p0), new JValue (native_p1));
				// Releases the Java string's local reference once the constructor has run; without
				// it references pile up in the current JNI frame.
				JNIEnv.DeleteLocalRef (native_p1);
				return;
			}

			if (id_ctor_Landroid_content_Context_Ljava_lang_String_ == IntPtr.Zero)
				id_ctor_Landroid_content_Context_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;Ljava/lang/String;)V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_content_Context_Ljava_lang_String_, new JValue (p0), new JValue (native_p1)),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_content_Context_Ljava_lang_String_, new JValue (p0), new JValue (native_p1));
			JNIEnv.DeleteLocalRef (native_p1);
			// p1 needs no KeepAlive because only the separately created Java string was handed to
			// Java.
			GC.KeepAlive (p0);
		}

		/// <summary>
		/// Delegate Java uses to reach the managed BackgroundColor getter, created once and reused.
		/// </summary>
		static Delegate cb_getBackgroundColor;
#pragma warning disable 0169
		/// <summary>
		/// Named in the RegisterAttribute on the getter; the runtime calls it to obtain the
		/// delegate it registers as the native method.
		/// </summary>
		static Delegate GetGetBackgroundColorHandler ()
		{
			if (cb_getBackgroundColor == null)
				cb_getBackgroundColor = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetBackgroundColor);
			return cb_getBackgroundColor;
		}

		/// <summary>
		/// Maps the Java this pointer to its managed wrapper without taking ownership of the
		/// reference, then reads the virtual property so a C# override supplies the value.
		/// </summary>
		static int n_GetBackgroundColor (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Jalrevex.Graphview.LineGraphView __this = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.LineGraphView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.BackgroundColor;
		}
#pragma warning restore 0169

		static IntPtr id_getBackgroundColor;
		public virtual int BackgroundColor {
			[global::Android.Runtime.RegisterAttribute ("getBackgroundColor", "()I", "GetGetBackgroundColorHandler")]
			get {
				if (id_getBackgroundColor == IntPtr.Zero)
					id_getBackgroundColor = JNIEnv.GetMethodID (class_ref, "getBackgroundColor", "()I");
				// On an exact LineGraphView the call goes through normal Java virtual dispatch;
				// for a subclass the nonvirtual call pins LineGraphView's own getter, since the
				// subclass's Java override would call back into C#.
				if (GetType () == ThresholdType)
					return JNIEnv.CallIntMethod  (Handle, id_getBackgroundColor);
				else
					return JNIEnv.CallNonvirtualIntMethod  (Handle, ThresholdClass, id_getBackgroundColor);
			}
		}

		/// <summary>
		/// Delegate for Java calls to the DataPointsRadius getter; the setter has its own in
		/// cb_setDataPointsRadius_F.
		/// </summary>
		static Delegate cb_getDataPointsRadius;
#pragma warning disable 0169
		static Delegate GetGetDataPointsRadiusHandler ()
		{
			if (cb_getDataPointsRadius == null)
				cb_getDataPointsRadius = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, float>) n_GetDataPointsRadius);
			return cb_getDataPointsRadius;
		}

		/// <summary>
		/// Reverse path for the getter; returns whatever the managed property yields, including a
		/// subclass override.
		/// </summary>
		static float n_GetDataPointsRadius (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Jalrevex.Graphview.LineGraphView __this = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.LineGraphView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.DataPointsRadius;
		}
#pragma warning restore 0169

		static Delegate cb_setDataPointsRadius_F;
#pragma warning disable 0169
		static Delegate GetSetDataPointsRadius_FHandler ()
		{
			if (cb_setDataPointsRadius_F == null)
				cb_setDataPointsRadius_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, float>) n_SetDataPointsRadius_F);
			return cb_setDataPointsRadius_F;
		}

		/// <summary>
		/// Writes the value Java passed into the managed property, letting a C# override of the
		/// setter take effect.
		/// </summary>
		static void n_SetDataPointsRadius_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			global::Com.Jalrevex.Graphview.LineGraphView __this = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.LineGraphView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.DataPointsRadius = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Getter and setter IDs are cached separately because each is a distinct Java method
		/// looked up by its own signature.
		/// </summary>
		static IntPtr id_getDataPointsRadius;
		static IntPtr id_setDataPointsRadius_F;
		public virtual float DataPointsRadius {
			[global::Android.Runtime.RegisterAttribute ("getDataPointsRadius", "()F", "GetGetDataPointsRadiusHandler")]
			get {
				if (id_getDataPointsRadius == IntPtr.Zero)
					id_getDataPointsRadius = JNIEnv.GetMethodID (class_ref, "getDataPointsRadius", "()F");
				if (GetType () == ThresholdType)
					return JNIEnv.CallFloatMethod  (Handle, id_getDataPointsRadius);
				else
					return JNIEnv.CallNonvirtualFloatMethod  (Handle, ThresholdClass, id_getDataPointsRadius);
			}
			[global::Android.Runtime.RegisterAttribute ("setDataPointsRadius", "(F)V", "GetSetDataPointsRadius_FHandler")]
			set {
				if (id_setDataPointsRadius_F == IntPtr.Zero)
					id_setDataPointsRadius_F = JNIEnv.GetMethodID (class_ref, "setDataPointsRadius", "(F)V");
				// Same dispatch rule as the getter; the float is wrapped in a JValue array as the
				// argument list.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_setDataPointsRadius_F, new JValue[] { new JValue (value) });
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setDataPointsRadius_F, new JValue[] { new JValue (value) });
			}
		}

		static Delegate cb_getDrawBackground;
#pragma warning disable 0169
		static Delegate GetGetDrawBackgroundHandler ()
		{
			if (cb_getDrawBackground == null)
				cb_getDrawBackground = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetDrawBackground);
			return cb_getDrawBackground;
		}

		static bool n_GetDrawBackground (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Jalrevex.Graphview.LineGraphView __this = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.LineGraphView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.DrawBackground;
		}
#pragma warning restore 0169

		static Delegate cb_setDrawBackground_Z;
#pragma warning disable 0169
		static Delegate GetSetDrawBackground_ZHandler ()
		{
			if (cb_setDrawBackground_Z == null)
				cb_setDrawBackground_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetDrawBackground_Z);
			return cb_setDrawBackground_Z;
		}

		static void n_SetDrawBackground_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Jalrevex.Graphview.LineGraphView __this = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.LineGraphView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.DrawBackground = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getDrawBackground;
		static IntPtr id_setDrawBackground_Z;
		/// <summary>
		/// Boolean flag backed by Java getDrawBackground and setDrawBackground; each access makes a
		/// JNI call, so the value is not held on the managed side.
		/// </summary>
		public virtual bool DrawBackground {
			[global::Android.Runtime.RegisterAttribute ("getDrawBackground", "()Z", "GetGetDrawBackgroundHandler")]
			get {
				if (id_getDrawBackground == IntPtr.Zero)
					id_getDrawBackground = JNIEnv.GetMethodID (class_ref, "getDrawBackground", "()Z");
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod  (Handle, id_getDrawBackground);
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_getDrawBackground);
			}
			[global::Android.Runtime.RegisterAttribute ("setDrawBackground", "(Z)V", "GetSetDrawBackground_ZHandler")]
			set {
				if (id_setDrawBackground_Z == IntPtr.Zero)
					id_setDrawBackground_Z = JNIEnv.GetMethodID (class_ref, "setDrawBackground", "(Z)V");
				// The virtual branch passes the single JValue directly while the nonvirtual branch
				// builds an array; both hand Java one boolean argument.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_setDrawBackground_Z, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setDrawBackground_Z, new JValue[] { new JValue (value) });
			}
		}

		static Delegate cb_getDrawDataPoints;
#pragma warning disable 0169
		static Delegate GetGetDrawDataPointsHandler ()
		{
			if (cb_getDrawDataPoints == null)
				cb_getDrawDataPoints = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetDrawDataPoints);
			return cb_getDrawDataPoints;
		}

		static bool n_GetDrawDataPoints (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Jalrevex.Graphview.LineGraphView __this = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.LineGraphView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.DrawDataPoints;
		}
#pragma warning restore 0169

		static Delegate cb_setDrawDataPoints_Z;
#pragma warning disable 0169
		static Delegate GetSetDrawDataPoints_ZHandler ()
		{
			if (cb_setDrawDataPoints_Z == null)
				cb_setDrawDataPoints_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetDrawDataPoints_Z);
			return cb_setDrawDataPoints_Z;
		}

		static void n_SetDrawDataPoints_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Jalrevex.Graphview.LineGraphView __this = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.LineGraphView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.DrawDataPoints = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getDrawDataPoints;
		static IntPtr id_setDrawDataPoints_Z;
		/// <summary>
		/// Uses the same lazy ID lookup and dispatch as DrawBackground, against getDrawDataPoints
		/// and setDrawDataPoints.
		/// </summary>
		public virtual bool DrawDataPoints {
			[global::Android.Runtime.RegisterAttribute ("getDrawDataPoints", "()Z", "GetGetDrawDataPointsHandler")]
			get {
				if (id_getDrawDataPoints == IntPtr.Zero)
					id_getDrawDataPoints = JNIEnv.GetMethodID (class_ref, "getDrawDataPoints", "()Z");
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod  (Handle, id_getDrawDataPoints);
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_getDrawDataPoints);
			}
			[global::Android.Runtime.RegisterAttribute ("setDrawDataPoints", "(Z)V", "GetSetDrawDataPoints_ZHandler")]
			set {
				if (id_setDrawDataPoints_Z == IntPtr.Zero)
					id_setDrawDataPoints_Z = JNIEnv.GetMethodID (class_ref, "setDrawDataPoints", "(Z)V");
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_setDrawDataPoints_Z, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setDrawDataPoints_Z, new JValue[] { new JValue (value) });
			}
		}

		/// <summary>
		/// Delegate through which Java reaches the managed DrawSeries override, built on first
		/// request by the handler below.
		/// </summary>
		static Delegate cb_drawSeries_Landroid_graphics_Canvas_arrayLcom_jalrevex_graphview_GraphViewDataInterface_FFFDDDDFLcom_jalrevex_graphview_GraphViewSeries_GraphViewSeriesStyle_;
#pragma warning disable 0169
		static Delegate GetDrawSeries_Landroid_graphics_Canvas_arrayLcom_jalrevex_graphview_GraphViewDataInterface_FFFDDDDFLcom_jalrevex_graphview_GraphViewSeries_GraphViewSeriesStyle_Handler ()
		{
			if (cb_drawSeries_Landroid_graphics_Canvas_arrayLcom_jalrevex_graphview_GraphViewDataInterface_FFFDDDDFLcom_jalrevex_graphview_GraphViewSeries_GraphViewSeriesStyle_ == null)
				cb_drawSeries_Landroid_graphics_Canvas_arrayLcom_jalrevex_graphview_GraphViewDataInterface_FFFDDDDFLcom_jalrevex_graphview_GraphViewSeries_GraphViewSeriesStyle_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, float, float, float, double, double, double, double, float, IntPtr>) n_DrawSeries_Landroid_graphics_Canvas_arrayLcom_jalrevex_graphview_GraphViewDataInterface_FFFDDDDFLcom_jalrevex_graphview_GraphViewSeries_GraphViewSeriesStyle_);
			return cb_drawSeries_Landroid_graphics_Canvas_arrayLcom_jalrevex_graphview_GraphViewDataInterface_FFFDDDDFLcom_jalrevex_graphview_GraphViewSeries_GraphViewSeriesStyle_;
		}

		/// <summary>
		/// Parameters arrive as raw JNI values: object handles as IntPtr, primitives already as
		/// float and double in the Java declaration's order.
		/// </summary>
		static void n_DrawSeries_Landroid_graphics_Canvas_arrayLcom_jalrevex_graphview_GraphViewDataInterface_FFFDDDDFLcom_jalrevex_graphview_GraphViewSeries_GraphViewSeriesStyle_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, float p2, float p3, float p4, double p5, double p6, double p7, double p8, float p9, IntPtr native_p10)
		{
			global::Com.Jalrevex.Graphview.LineGraphView __this = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.LineGraphView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Graphics.Canvas p0 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Canvas> (native_p0, JniHandleOwnership.DoNotTransfer);
			// GetArray builds a managed array holding wrappers for the Java array's elements, so
			// element changes made in C# do not reach Java by themselves.
			global::Com.Jalrevex.Graphview.IGraphViewDataInterface[] p1 = (global::Com.Jalrevex.Graphview.IGraphViewDataInterface[]) JNIEnv.GetArray (native_p1, JniHandleOwnership.DoNotTransfer, typeof (global::Com.Jalrevex.Graphview.IGraphViewDataInterface));
			global::Com.Jalrevex.Graphview.GraphViewSeries.GraphViewSeriesStyle p10 = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.GraphViewSeries.GraphViewSeriesStyle> (native_p10, JniHandleOwnership.DoNotTransfer);
			__this.DrawSeries (p0, p1, p2, p3, p4, p5, p6, p7, p8, p9, p10);
			// Copies the managed array back into the Java array so replacements made by the
			// override are seen by the Java caller; a null array leaves nothing to copy.
			if (p1 != null)
				JNIEnv.CopyArray (p1, native_p1);
		}
#pragma warning restore 0169

		static IntPtr id_drawSeries_Landroid_graphics_Canvas_arrayLcom_jalrevex_graphview_GraphViewDataInterface_FFFDDDDFLcom_jalrevex_graphview_GraphViewSeries_GraphViewSeriesStyle_;
		/// <summary>
		/// Forwards to Java drawSeries, overriding the base GraphView member; p0 is the canvas, p1
		/// the points and p10 the series style, with the numeric arguments passed through
		/// unchanged.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("drawSeries", "(Landroid/graphics/Canvas;[Lcom/jalrevex/graphview/GraphViewDataInterface;FFFDDDDFLcom/jalrevex/graphview/GraphViewSeries$GraphViewSeriesStyle;)V", "GetDrawSeries_Landroid_graphics_Canvas_arrayLcom_jalrevex_graphview_GraphViewDataInterface_FFFDDDDFLcom_jalrevex_graphview_GraphViewSeries_GraphViewSeriesStyle_Handler")]
		public override void DrawSeries (global::Android.Graphics.Canvas p0, global::Com.Jalrevex.Graphview.IGraphViewDataInterface[] p1, float p2, float p3, float p4, double p5, double p6, double p7, double p8, float p9, global::Com.Jalrevex.Graphview.GraphViewSeries.GraphViewSeriesStyle p10)
		{
			if (id_drawSeries_Landroid_graphics_Canvas_arrayLcom_jalrevex_graphview_GraphViewDataInterface_FFFDDDDFLcom_jalrevex_graphview_GraphViewSeries_GraphViewSeriesStyle_ == IntPtr.Zero)
				id_drawSeries_Landroid_graphics_Canvas_arrayLcom_jalrevex_graphview_GraphViewDataInterface_FFFDDDDFLcom_jalrevex_graphview_GraphViewSeries_GraphViewSeriesStyle_ = JNIEnv.GetMethodID (class_ref, "drawSeries", "(Landroid/graphics/Canvas;[Lcom/jalrevex/graphview/GraphViewDataInterface;FFFDDDDFLcom/jalrevex/graphview/GraphViewSeries$GraphViewSeriesStyle;)V");
			// The managed array is copied into a new Java array, since JNI cannot pass the C#
			// array itself.
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_drawSeries_Landroid_graphics_Canvas_arrayLcom_jalrevex_graphview_GraphViewDataInterface_FFFDDDDFLcom_jalrevex_graphview_GraphViewSeries_GraphViewSeriesStyle_, new JValue (p0), new JValue (native_p1), new JValue (p2), new JValue (p3), new JValue (p4), new JValue (p5), new JValue (p6), new JValue (p7), new JValue (p8), new JValue (p9), new JValue (p10));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_drawSeries_Landroid_graphics_Canvas_arrayLcom_jalrevex_graphview_GraphViewDataInterface_FFFDDDDFLcom_jalrevex_graphview_GraphViewSeries_GraphViewSeriesStyle_, new JValue (p0), new JValue (native_p1), new JValue (p2), new JValue (p3), new JValue (p4), new JValue (p5), new JValue (p6), new JValue (p7), new JValue (p8), new JValue (p9), new JValue (p10));
			// After Java returns, any elements it replaced are copied back into p1 and the
			// temporary Java array's local reference is released.
			if (p1 != null) {
				JNIEnv.CopyArray (native_p1, p1);
				JNIEnv.DeleteLocalRef (native_p1);
				// Keeps the arguments reachable until Java has finished with the handles taken
				// from them.
				GC.KeepAlive (p0);
				GC.KeepAlive (p1);
				GC.KeepAlive (p10);
			}
		}
	}
}
