/*
 * Wraps a Java chart-series class and its nested style class so C# code can create, configure and
 * query them through the Android.Runtime JNI bridge. Each outbound member lazily looks up and
 * caches a Java class, method or field ID in a static field, then calls into Java on the object's
 * Handle. Each inbound path runs through a cached delegate from a handler method, which finds the
 * managed peer for a Java `this` and calls the matching virtual member. Managed subclasses are
 * handled separately in constructors and calls, so that Java overrides and managed overrides do
 * not call each other in a loop.
 */
using System;
using Android.Runtime;

namespace Com.Jalrevex.Graphview
{
	/// <summary>
	/// DoNotGenerateAcw tells the build not to emit a Java wrapper class for this type, because the
	/// Java class it names already exists.
	/// </summary>
	[global::Android.Runtime.Register ("com/jalrevex/graphview/GraphViewSeries", DoNotGenerateAcw=true)]
	public class GraphViewSeries : global::Java.Lang.Object
	{
		/// <summary>
		/// Holds the global class reference once FindClass has filled it; it starts as zero until
		/// the first access of class_ref.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				// FindClass takes the handle by ref, so the first call resolves the class and
				// stores it, and later calls reuse the stored handle.
				return JNIEnv.FindClass ("com/jalrevex/graphview/GraphViewSeries", ref java_class_handle);
			}
		}

		/// <summary>
		/// Together with ThresholdType, this decides below whether a Java call may dispatch
		/// virtually or must target this exact Java class.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (GraphViewSeries); }
		}

		/// <summary>
		/// Used when a Java object already exists and needs a managed wrapper; transfer says
		/// whether this wrapper takes over the given reference.
		/// </summary>
		protected GraphViewSeries (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Cached constructor ID for the (String, style, data array) signature; zero means it has
		/// not been looked up yet.
		/// </summary>
		static IntPtr id_ctor_Ljava_lang_String_Lcom_jalrevex_graphview_GraphViewSeries_GraphViewSeriesStyle_arrayLcom_jalrevex_graphview_GraphViewDataInterface_;
		[global::Android.Runtime.Register (".ctor", "(Ljava/lang/String;Lcom/jalrevex/graphview/GraphViewSeries$GraphViewSeriesStyle;[Lcom/jalrevex/graphview/GraphViewDataInterface;)V", "")]
		public unsafe GraphViewSeries (string p0, global::Com.Jalrevex.Graphview.GraphViewSeries.GraphViewSeriesStyle p1, global::Com.Jalrevex.Graphview.IGraphViewDataInterface[] p2) : base (
			IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means a Java object is already bound to this instance, so no
			// second Java object is created.
			if (Handle != IntPtr.Zero)
				return;

			// NewString makes a Java string as a local reference; it is deleted once construction
			// has finished.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			// NewArray copies the managed elements into a new Java array, so Java sees a snapshot
			// taken at this point and not the C# array itself.
			IntPtr native_p2 = JNIEnv.NewArray (p2);
			// A managed subclass has its own Java class, so the instance is created from GetType()
			// with a signature string instead of the cached constructor ID of the base class.
			if (GetType () != typeof (GraphViewSeries)) {
				SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "(Ljava/lang/String;Lcom/jalrevex/graphview/GraphViewSeries$GraphViewSeriesStyle;[Lcom/jalrevex/graphview/GraphViewDataInterface;)V", new JValue (native_p0), new JValue (p1), new JValue (native_p2)),
						JniHandleOwnership.TransferLocalRef);
				// The handle is set between StartCreateInstance and FinishCreateInstance, so this
				// managed object is already bound to the new Java object when the Java constructor
				// runs.
				global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "(Ljava/lang/String;Lcom/jalrevex/graphview/GraphViewSeries$GraphViewSeriesStyle;[Lcom/jalrevex/graphview/GraphViewDataInterface;)V", new JValue (native_p0), new JValue (p1), new JValue (native_p2));
				JNIEnv.DeleteLocalRef (native_p0);
				// Only a non-null p2 produced a Java array. CopyArray writes any element Java
				// replaced back into p2; for example, a new element 0 in the Java array shows up
				// in p2[0].
				if (p2 != null) {
					JNIEnv.CopyArray (native_p2, p2);
					JNIEnv.DeleteLocalRef (native_p2);
				}
				return;
			}

			// The method ID is looked up once per process and then reused by every later
			// construction of this exact type.
			if (id_ctor_Ljava_lang_String_Lcom_jalrevex_graphview_GraphViewSeries_GraphViewSeriesStyle_arrayLcom_jalrevex_graphview_GraphViewDataInterface_ == IntPtr.Zero)
				id_ctor_Ljava_lang_String_Lcom_jalrevex_graphview_GraphViewSeries_GraphViewSeriesStyle_arrayLcom_jalrevex_graphview_GraphViewDataInterface_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Ljava/lang/String;Lcom/jalrevex/graphview/GraphViewSeries$GraphViewSeriesStyle;[Lcom/jalrevex/graphview/GraphViewDataInterface;)V");
			// TransferLocalRef hands the local reference from StartCreateInstance to this wrapper,
			// which then owns it.
			SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor_Ljava_lang_String_Lcom_jalrevex_graphview_GraphViewSeries_GraphViewSeriesStyle_arrayLcom_jalrevex_graphview_GraphViewDataInterface_, new JValue (native_p0), new JValue (p1), new JValue (native_p2)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Ljava_lang_String_Lcom_jalrevex_graphview_GraphViewSeries_GraphViewSeriesStyle_arrayLcom_jalrevex_graphview_GraphViewDataInterface_, new JValue (native_p0), new JValue (p1), new JValue (native_p2));
			JNIEnv.DeleteLocalRef (native_p0);
			if (p2 != null) {
				JNIEnv.CopyArray (native_p2, p2);
				JNIEnv.DeleteLocalRef (native_p2);
				// KeepAlive keeps the style and data wrappers reachable until after the Java
				// constructor has used their handles.
				global::System.GC.KeepAlive (p1);
				global::System.GC.KeepAlive (p2);
			}
		}

		/// <summary>
		/// Cached ID for the constructor that takes only a data array.
		/// </summary>
		static IntPtr id_ctor_arrayLcom_jalrevex_graphview_GraphViewDataInterface_;
		[global::Android.Runtime.Register (".ctor", "([Lcom/jalrevex/graphview/GraphViewDataInterface;)V", "")]
		public unsafe GraphViewSeries (global::Com.Jalrevex.Graphview.IGraphViewDataInterface[] p0) : base (
			IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			// With a null p0 no Java array is built, and the Java constructor receives a null
			// array.
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			// This follows the same subclass path as the three-argument constructor: create by
			// runtime type and signature, then copy the array back.
			if (GetType () != typeof (GraphViewSeries)) {
				SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "([Lcom/jalrevex/graphview/GraphViewDataInterface;)V", new JValue (native_p0)),
						JniHandleOwnership.TransferLocalRef);
				global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "([Lcom/jalrevex/graphview/GraphViewDataInterface;)V", new JValue (native_p0));
				if (p0 != null) {
					JNIEnv.CopyArray (native_p0, p0);
					JNIEnv.DeleteLocalRef (native_p0);
				}
				return;
			}

			if (id_ctor_arrayLcom_jalrevex_graphview_GraphViewDataInterface_ == IntPtr.Zero)
				id_ctor_arrayLcom_jalrevex_graphview_GraphViewDataInterface_ = JNIEnv.GetMethodID (class_ref, "<init>", "([Lcom/jalrevex/graphview/GraphViewDataInterface;)V");
			SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor_arrayLcom_jalrevex_graphview_GraphViewDataInterface_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_arrayLcom_jalrevex_graphview_GraphViewDataInterface_, new JValue (native_p0));
			// Copy-back and deletion of the local array reference happen only when there was a
			// managed array to start from.
			if (p0 != null) {
				JNIEnv.CopyArray (native_p0, p0);
				JNIEnv.DeleteLocalRef (native_p0);
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Caches the delegate that Java-side overrides of getStyle call into; it is built on first
		/// request.
		/// </summary>
		static Delegate cb_getStyle;
#pragma warning disable 0169
		/// <summary>
		/// The Register attribute on Style names this method, and the runtime reaches it through
		/// that name and not from C# code.
		/// </summary>
		static Delegate GetGetStyleHandler ()
		{
			if (cb_getStyle == null)
				cb_getStyle = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetStyle);
			return cb_getStyle;
		}

		/// <summary>
		/// Resolves the managed peer without taking ownership of Java's reference. It then reads
		/// the possibly overridden Style and returns a new local reference for Java to consume.
		/// </summary>
		static IntPtr n_GetStyle (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Jalrevex.Graphview.GraphViewSeries __this = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.GraphViewSeries> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Style);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID of the Java getStyle method, shared by every instance.
		/// </summary>
		static IntPtr id_getStyle;
		public virtual global::Com.Jalrevex.Graphview.GraphViewSeries.GraphViewSeriesStyle Style
		{
			[global::Android.Runtime.Register ("getStyle", "()Lcom/jalrevex/graphview/GraphViewSeries$GraphViewSeriesStyle;", "GetGetStyleHandler")]
			get {
				if (id_getStyle == IntPtr.Zero)
					id_getStyle = JNIEnv.GetMethodID (class_ref, "getStyle", "()Lcom/jalrevex/graphview/GraphViewSeries$GraphViewSeriesStyle;");

				// If the runtime type is this class, the call dispatches virtually. For a managed
				// subclass, the Java base method is called non-virtually; otherwise Java would
				// dispatch to the subclass's override, which routes back into the managed
				// override.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.GraphViewSeries.GraphViewSeriesStyle> (JNIEnv.CallObjectMethod  (Handle, id_getStyle), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.GraphViewSeries.GraphViewSeriesStyle> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getStyle), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Delegate cache for Java calls to addGraphView on a managed subclass; it stays null until
		/// the handler is first requested.
		/// </summary>
		static Delegate cb_addGraphView_Lcom_jalrevex_graphview_GraphView_;
#pragma warning disable 0169
		static Delegate GetAddGraphView_Lcom_jalrevex_graphview_GraphView_Handler ()
		{
			if (cb_addGraphView_Lcom_jalrevex_graphview_GraphView_ == null)
				cb_addGraphView_Lcom_jalrevex_graphview_GraphView_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_AddGraphView_Lcom_jalrevex_graphview_GraphView_);
			return cb_addGraphView_Lcom_jalrevex_graphview_GraphView_;
		}

		/// <summary>
		/// Both this and the argument are looked up with DoNotTransfer, because the references
		/// belong to the Java caller for the duration of the call.
		/// </summary>
		static void n_AddGraphView_Lcom_jalrevex_graphview_GraphView_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Jalrevex.Graphview.GraphViewSeries __this = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.GraphViewSeries> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// GetObject turns the GraphView handle into its managed wrapper, so the managed
			// override receives a typed object.
			global::Com.Jalrevex.Graphview.GraphView p0 = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.GraphView> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AddGraphView (p0);
		}
#pragma warning restore 0169

		static IntPtr id_addGraphView_Lcom_jalrevex_graphview_GraphView_;
		[global::Android.Runtime.Register ("addGraphView", "(Lcom/jalrevex/graphview/GraphView;)V", "GetAddGraphView_Lcom_jalrevex_graphview_GraphView_Handler")]
		public virtual unsafe void AddGraphView (global::Com.Jalrevex.Graphview.GraphView p0)
		{
			// The ID is resolved against class_ref, the Java base class, so the same ID also
			// serves the non-virtual call made for subclasses.
			if (id_addGraphView_Lcom_jalrevex_graphview_GraphView_ == IntPtr.Zero)
				id_addGraphView_Lcom_jalrevex_graphview_GraphView_ = JNIEnv.GetMethodID (class_ref, "addGraphView", "(Lcom/jalrevex/graphview/GraphView;)V");
			// Choosing between virtual and non-virtual dispatch follows the rule described for the
			// Style getter.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_addGraphView_Lcom_jalrevex_graphview_GraphView_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_addGraphView_Lcom_jalrevex_graphview_GraphView_, new JValue (p0));
			// Keeps p0 alive until the JNI call returns, so its Java handle stays valid while Java
			// uses it.
			global::System.GC.KeepAlive (p0);
		}

		/// <summary>
		/// Handler cache for the two-argument appendData (data item, boolean) overload.
		/// </summary>
		static Delegate cb_appendData_Lcom_jalrevex_graphview_GraphViewDataInterface_Z;
#pragma warning disable 0169
		static Delegate GetAppendData_Lcom_jalrevex_graphview_GraphViewDataInterface_ZHandler ()
		{
			if (cb_appendData_Lcom_jalrevex_graphview_GraphViewDataInterface_Z == null)
				cb_appendData_Lcom_jalrevex_graphview_GraphViewDataInterface_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, bool>) n_AppendData_Lcom_jalrevex_graphview_GraphViewDataInterface_Z);
			return cb_appendData_Lcom_jalrevex_graphview_GraphViewDataInterface_Z;
		}

		/// <summary>
		/// Converts the data handle to the managed interface type, then forwards the boolean
		/// unchanged to the managed AppendData.
		/// </summary>
		static void n_AppendData_Lcom_jalrevex_graphview_GraphViewDataInterface_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, bool p1)
		{
			global::Com.Jalrevex.Graphview.GraphViewSeries __this = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.GraphViewSeries> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Jalrevex.Graphview.IGraphViewDataInterface p0 = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.IGraphViewDataInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AppendData (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// This ID belongs to the (data, boolean) signature and is kept apart from the
		/// three-argument overload's ID below, since JNI tells overloads apart only by signature.
		/// </summary>
		static IntPtr id_appendData_Lcom_jalrevex_graphview_GraphViewDataInterface_Z;
		[global::Android.Runtime.Register ("appendData", "(Lcom/jalrevex/graphview/GraphViewDataInterface;Z)V", "GetAppendData_Lcom_jalrevex_graphview_GraphViewDataInterface_ZHandler")]
		public virtual unsafe void AppendData (global::Com.Jalrevex.Graphview.IGraphViewDataInterface p0, bool p1)
		{
			// The lookup happens on first use, and every later call reuses the cached ID.
			if (id_appendData_Lcom_jalrevex_graphview_GraphViewDataInterface_Z == IntPtr.Zero)
				id_appendData_Lcom_jalrevex_graphview_GraphViewDataInterface_Z = JNIEnv.GetMethodID (class_ref, "appendData", "(Lcom/jalrevex/graphview/GraphViewDataInterface;Z)V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_appendData_Lcom_jalrevex_graphview_GraphViewDataInterface_Z, new JValue (p0), new JValue (p1));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_appendData_Lcom_jalrevex_graphview_GraphViewDataInterface_Z, new JValue (p0), new JValue (p1));
			global::System.GC.KeepAlive (p0);
		}

		/// <summary>
		/// Handler cache for the three-argument appendData overload, which adds an int to the
		/// boolean.
		/// </summary>
		static Delegate cb_appendData_Lcom_jalrevex_graphview_GraphViewDataInterface_ZI;
#pragma warning disable 0169
		static Delegate GetAppendData_Lcom_jalrevex_graphview_GraphViewDataInterface_ZIHandler ()
		{
			if (cb_appendData_Lcom_jalrevex_graphview_GraphViewDataInterface_ZI == null)
				cb_appendData_Lcom_jalrevex_graphview_GraphViewDataInterface_ZI = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, bool, int>) n_AppendData_Lcom_jalrevex_graphview_GraphViewDataInterface_ZI);
			return cb_appendData_Lcom_jalrevex_graphview_GraphViewDataInterface_ZI;
		}

		/// <summary>
		/// Java supplies the boolean and int as plain values, so only the data item needs
		/// converting to a managed wrapper.
		/// </summary>
		static void n_AppendData_Lcom_jalrevex_graphview_GraphViewDataInterface_ZI (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, bool p1, int p2)
		{
			global::Com.Jalrevex.Graphview.GraphViewSeries __this = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.GraphViewSeries> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Jalrevex.Graphview.IGraphViewDataInterface p0 = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.IGraphViewDataInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AppendData (p0, p1, p2);
		}
#pragma warning restore 0169

		static IntPtr id_appendData_Lcom_jalrevex_graphview_GraphViewDataInterface_ZI;
		/// <summary>
		/// Same pattern as the two-argument overload, with the int passed as a third JValue.
		/// </summary>
		[global::Android.Runtime.Register ("appendData", "(Lcom/jalrevex/graphview/GraphViewDataInterface;ZI)V", "GetAppendData_Lcom_jalrevex_graphview_GraphViewDataInterface_ZIHandler")]
		public virtual unsafe void AppendData (global::Com.Jalrevex.Graphview.IGraphViewDataInterface p0, bool p1, int p2)
		{
			if (id_appendData_Lcom_jalrevex_graphview_GraphViewDataInterface_ZI == IntPtr.Zero)
				id_appendData_Lcom_jalrevex_graphview_GraphViewDataInterface_ZI = JNIEnv.GetMethodID (class_ref, "appendData", "(Lcom/jalrevex/graphview/GraphViewDataInterface;ZI)V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_appendData_Lcom_jalrevex_graphview_GraphViewDataInterface_ZI, new JValue (p0), new JValue (p1), new JValue (p2));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_appendData_Lcom_jalrevex_graphview_GraphViewDataInterface_ZI, new JValue (p0), new JValue (p1), new JValue (p2));
			// Only p0 needs KeepAlive, since p1 and p2 are value types copied into the JValue
			// arguments.
			global::System.GC.KeepAlive (p0);
		}

		/// <summary>
		/// Handler cache for removeGraphView calls that come from Java.
		/// </summary>
		static Delegate cb_removeGraphView_Lcom_jalrevex_graphview_GraphView_;
#pragma warning disable 0169
		static Delegate GetRemoveGraphView_Lcom_jalrevex_graphview_GraphView_Handler ()
		{
			if (cb_removeGraphView_Lcom_jalrevex_graphview_GraphView_ == null)
				cb_removeGraphView_Lcom_jalrevex_graphview_GraphView_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_RemoveGraphView_Lcom_jalrevex_graphview_GraphView_);
			return cb_removeGraphView_Lcom_jalrevex_graphview_GraphView_;
		}

		/// <summary>
		/// Mirrors the addGraphView callback: it resolves both wrappers without taking ownership,
		/// then calls the virtual managed method.
		/// </summary>
		static void n_RemoveGraphView_Lcom_jalrevex_graphview_GraphView_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Jalrevex.Graphview.GraphViewSeries __this = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.GraphViewSeries> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Jalrevex.Graphview.GraphView p0 = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.GraphView> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.RemoveGraphView (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for removeGraphView, shared across instances.
		/// </summary>
		static IntPtr id_removeGraphView_Lcom_jalrevex_graphview_GraphView_;
		[global::Android.Runtime.Register ("removeGraphView", "(Lcom/jalrevex/graphview/GraphView;)V", "GetRemoveGraphView_Lcom_jalrevex_graphview_GraphView_Handler")]
		public virtual unsafe void RemoveGraphView (global::Com.Jalrevex.Graphview.GraphView p0)
		{
			if (id_removeGraphView_Lcom_jalrevex_graphview_GraphView_ == IntPtr.Zero)
				id_removeGraphView_Lcom_jalrevex_graphview_GraphView_ = JNIEnv.GetMethodID (class_ref, "removeGraphView", "(Lcom/jalrevex/graphview/GraphView;)V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_removeGraphView_Lcom_jalrevex_graphview_GraphView_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_removeGraphView_Lcom_jalrevex_graphview_GraphView_, new JValue (p0));
			// Holds the GraphView wrapper until Java has finished with its handle.
			global::System.GC.KeepAlive (p0);
		}

		/// <summary>
		/// Handler cache for resetData calls from Java on a managed subclass.
		/// </summary>
		static Delegate cb_resetData_arrayLcom_jalrevex_graphview_GraphViewDataInterface_;
#pragma warning disable 0169
		static Delegate GetResetData_arrayLcom_jalrevex_graphview_GraphViewDataInterface_Handler ()
		{
			if (cb_resetData_arrayLcom_jalrevex_graphview_GraphViewDataInterface_ == null)
				cb_resetData_arrayLcom_jalrevex_graphview_GraphViewDataInterface_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_ResetData_arrayLcom_jalrevex_graphview_GraphViewDataInterface_);
			return cb_resetData_arrayLcom_jalrevex_graphview_GraphViewDataInterface_;
		}

		/// <summary>
		/// Java passes a reference to its own array, which must be converted into a managed copy
		/// before the managed override can use it.
		/// </summary>
		static void n_ResetData_arrayLcom_jalrevex_graphview_GraphViewDataInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Jalrevex.Graphview.GraphViewSeries __this = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.GraphViewSeries> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// GetArray builds a new managed array from the Java array; later changes to one are
			// not seen by the other until copied.
			global::Com.Jalrevex.Graphview.IGraphViewDataInterface[] p0 = (global::Com.Jalrevex.Graphview.IGraphViewDataInterface[]) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (global::Com.Jalrevex.Graphview.IGraphViewDataInterface));
			__this.ResetData (p0);
			// After the override runs, its changes to the managed copy are written back into the
			// caller's Java array.
			if (p0 != null)
				JNIEnv.CopyArray (p0, native_p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for resetData, taking a data-item array.
		/// </summary>
		static IntPtr id_resetData_arrayLcom_jalrevex_graphview_GraphViewDataInterface_;
		[global::Android.Runtime.Register ("resetData", "([Lcom/jalrevex/graphview/GraphViewDataInterface;)V", "GetResetData_arrayLcom_jalrevex_graphview_GraphViewDataInterface_Handler")]
		public virtual unsafe void ResetData (global::Com.Jalrevex.Graphview.IGraphViewDataInterface[] p0)
		{
			if (id_resetData_arrayLcom_jalrevex_graphview_GraphViewDataInterface_ == IntPtr.Zero)
				id_resetData_arrayLcom_jalrevex_graphview_GraphViewDataInterface_ = JNIEnv.GetMethodID (class_ref, "resetData", "([Lcom/jalrevex/graphview/GraphViewDataInterface;)V");
			// A fresh Java array is built for every call. A null p0 gives no Java array, and Java
			// receives null.
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_resetData_arrayLcom_jalrevex_graphview_GraphViewDataInterface_, new JValue (native_p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_resetData_arrayLcom_jalrevex_graphview_GraphViewDataInterface_, new JValue (native_p0));
			// Writes any element changes Java made back into p0, then frees the local array
			// reference; both steps are skipped for a null p0.
			if (p0 != null) {
				JNIEnv.CopyArray (native_p0, p0);
				JNIEnv.DeleteLocalRef (native_p0);
			}
			// Runs whether or not p0 is null, so the array stays reachable until the call and the
			// copy-back are done.
			global::System.GC.KeepAlive (p0);
		}

		/// <summary>
		/// Managed wrapper for the nested Java style class; like the outer class, no Java wrapper
		/// is emitted for it.
		/// </summary>
		[global::Android.Runtime.Register ("com/jalrevex/graphview/GraphViewSeries$GraphViewSeriesStyle", DoNotGenerateAcw=true)]
		public class GraphViewSeriesStyle : global::Java.Lang.Object
		{
			/// <summary>
			/// Field IDs for the Java int fields behind Color and Thickness, looked up on first
			/// access.
			/// </summary>
			static IntPtr color_jfieldId;
			static IntPtr thickness_jfieldId;

			/// <summary>
			/// This class keeps its own class handle, separate from the outer class's handle,
			/// because it wraps a different Java class.
			/// </summary>
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/jalrevex/graphview/GraphViewSeries$GraphViewSeriesStyle", ref java_class_handle);
				}
			}

			/// <summary>
			/// These overrides point dispatch checks in this class at the nested Java class and its
			/// exact managed type.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (GraphViewSeriesStyle); }
			}

			/// <summary>
			/// Wraps an existing Java style object, for example one returned by
			/// GraphViewSeries.Style.
			/// </summary>
			protected GraphViewSeriesStyle (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Cached ID of the no-argument Java constructor.
			/// </summary>
			static IntPtr id_ctor;
			[global::Android.Runtime.Register (".ctor", "()V", "")]
			public unsafe GraphViewSeriesStyle () : base (
				IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Returns early when the instance is already bound to a Java object, as in the
				// outer constructors.
				if (Handle != IntPtr.Zero)
					return;

				// A managed subclass is instantiated through its own Java class. With no arguments
				// there is nothing to free or copy back.
				if (GetType () != typeof (GraphViewSeriesStyle)) {
					SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}

				// The lookup happens only for the exact type; subclass construction goes through
				// the signature string above.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			}

			/// <summary>
			/// Cached ID of the (int, int) constructor. The two ints are passed as values, so no
			/// references need to be freed.
			/// </summary>
			static IntPtr id_ctor_II;
			[global::Android.Runtime.Register (".ctor", "(II)V", "")]
			public unsafe GraphViewSeriesStyle (int p0, int p1) : base (
				IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (Handle != IntPtr.Zero)
					return;

				// Follows the same subclass branch as the no-argument constructor, with both ints
				// passed through to the Java constructor.
				if (GetType () != typeof (GraphViewSeriesStyle)) {
					SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "(II)V", new JValue (p0), new JValue (p1)),
							JniHandleOwnership.TransferLocalRef);
					global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "(II)V", new JValue (p0), new JValue (p1));
					return;
				}

				// First construction of the exact type resolves and stores the ID.
				if (id_ctor_II == IntPtr.Zero)
					id_ctor_II = JNIEnv.GetMethodID (class_ref, "<init>", "(II)V");
				SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor_II, new JValue (p0), new JValue (p1)), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_II, new JValue (p0), new JValue (p1));
			}
			/// <summary>
			/// Color reads and writes the Java field directly; no Java getter or setter runs, so
			/// Java overrides do not apply.
			/// </summary>
			[global::Android.Runtime.Register ("color")]
			public int Color {
				get {
					// The getter and setter share one cached ID, so whichever runs first performs
					// the lookup.
					if (color_jfieldId == IntPtr.Zero)
						color_jfieldId = JNIEnv.GetFieldID (class_ref, "color", "I");
					// Reads the current value each time; nothing is cached on the managed side, so
					// changes made by Java are seen at once.
					return JNIEnv.GetIntField (Handle, color_jfieldId);
				}
				// Writes straight into the Java object's field.
				set {
					if (color_jfieldId == IntPtr.Zero)
						color_jfieldId = JNIEnv.GetFieldID (class_ref, "color", "I");
					JNIEnv.SetField (Handle, color_jfieldId, value);
				}
			}

			/// <summary>
			/// Thickness works the same way as Color, using its own cached field ID.
			/// </summary>
			[global::Android.Runtime.Register ("thickness")]
			public int Thickness {
				get {
					if (thickness_jfieldId == IntPtr.Zero)
						thickness_jfieldId = JNIEnv.GetFieldID (class_ref, "thickness", "I");
					return JNIEnv.GetIntField (Handle, thickness_jfieldId);
				}
				set {
					if (thickness_jfieldId == IntPtr.Zero)
						thickness_jfieldId = JNIEnv.GetFieldID (class_ref, "thickness", "I");
					JNIEnv.SetField (Handle, thickness_jfieldId, value);
				}
			}
			
			/// <summary>
			/// Delegate cache used when Java calls getValueDependentColor on a managed subclass.
			/// </summary>
			static Delegate cb_getValueDependentColor;
#pragma warning disable 0169
			static Delegate GetGetValueDependentColorHandler ()
			{
				if (cb_getValueDependentColor == null)
					cb_getValueDependentColor = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetValueDependentColor);
				return cb_getValueDependentColor;
			}

			/// <summary>
			/// Returns the managed override's result as a new local reference for the Java caller.
			/// </summary>
			static IntPtr n_GetValueDependentColor (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Jalrevex.Graphview.GraphViewSeries.GraphViewSeriesStyle __this = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.GraphViewSeries.GraphViewSeriesStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.ValueDependentColor);
			}
#pragma warning restore 0169

			/// <summary>
			/// Delegate cache for Java calls to setValueDependentColor.
			/// </summary>
			static Delegate cb_setValueDependentColor_Lcom_jalrevex_graphview_ValueDependentColor_;
#pragma warning disable 0169
			static Delegate GetSetValueDependentColor_Lcom_jalrevex_graphview_ValueDependentColor_Handler ()
			{
				if (cb_setValueDependentColor_Lcom_jalrevex_graphview_ValueDependentColor_ == null)
					cb_setValueDependentColor_Lcom_jalrevex_graphview_ValueDependentColor_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetValueDependentColor_Lcom_jalrevex_graphview_ValueDependentColor_);
				return cb_setValueDependentColor_Lcom_jalrevex_graphview_ValueDependentColor_;
			}

			/// <summary>
			/// Wraps the incoming Java reference as the managed interface type, then runs the
			/// managed setter, which may be overridden.
			/// </summary>
			static void n_SetValueDependentColor_Lcom_jalrevex_graphview_ValueDependentColor_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Com.Jalrevex.Graphview.GraphViewSeries.GraphViewSeriesStyle __this = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.GraphViewSeries.GraphViewSeriesStyle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Com.Jalrevex.Graphview.IValueDependentColor p0 = global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.IValueDependentColor> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.ValueDependentColor = p0;
			}
#pragma warning restore 0169

			/// <summary>
			/// The getter and setter of ValueDependentColor each have their own cached method ID,
			/// because they call two different Java methods.
			/// </summary>
			static IntPtr id_getValueDependentColor;
			static IntPtr id_setValueDependentColor_Lcom_jalrevex_graphview_ValueDependentColor_;
			/// <summary>
			/// Unlike Color and Thickness, this property goes through Java accessor methods, so a
			/// Java subclass or managed override can change its behaviour.
			/// </summary>
			public virtual global::Com.Jalrevex.Graphview.IValueDependentColor ValueDependentColor {
				[global::Android.Runtime.Register ("getValueDependentColor", "()Lcom/jalrevex/graphview/ValueDependentColor;", "GetGetValueDependentColorHandler")]
				get {
					if (id_getValueDependentColor == IntPtr.Zero)
						id_getValueDependentColor = JNIEnv.GetMethodID (class_ref, "getValueDependentColor", "()Lcom/jalrevex/graphview/ValueDependentColor;");

					// The getter takes ownership of the returned local reference through
					// TransferLocalRef, and dispatch follows the rule described for the Style
					// getter.
					if (GetType () == ThresholdType)
						return global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.IValueDependentColor> (JNIEnv.CallObjectMethod  (Handle, id_getValueDependentColor), JniHandleOwnership.TransferLocalRef);
					else
						return global::Java.Lang.Object.GetObject<global::Com.Jalrevex.Graphview.IValueDependentColor> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getValueDependentColor), JniHandleOwnership.TransferLocalRef);
				}
				[global::Android.Runtime.Register ("setValueDependentColor", "(Lcom/jalrevex/graphview/ValueDependentColor;)V", "GetSetValueDependentColor_Lcom_jalrevex_graphview_ValueDependentColor_Handler")]
				set {
					if (id_setValueDependentColor_Lcom_jalrevex_graphview_ValueDependentColor_ == IntPtr.Zero)
						id_setValueDependentColor_Lcom_jalrevex_graphview_ValueDependentColor_ = JNIEnv.GetMethodID (class_ref, "setValueDependentColor", "(Lcom/jalrevex/graphview/ValueDependentColor;)V");
					// The setter uses the same virtual or non-virtual choice, passing the new
					// value as an object reference.
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod  (Handle, id_setValueDependentColor_Lcom_jalrevex_graphview_ValueDependentColor_, new JValue (value));
					else
						JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setValueDependentColor_Lcom_jalrevex_graphview_ValueDependentColor_, new JValue (value));
					// Keeps the assigned value reachable until Java has stored or used its handle.
					global::System.GC.KeepAlive (value);
				}
			}
			
		}
	}
}
