// Stand-in for Android.Runtime: no Java VM, so JNI calls do nothing and hand back zero handles.
using System;
using System.Reflection;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
    }

    public partial interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Field | AttributeTargets.Struct | AttributeTargets.Enum, AllowMultiple = false)]
    public sealed partial class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
        public string Name { get; set; }
        public string Signature { get; set; }
        public string Connector { get; set; }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed partial class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed partial class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; set; }
        public bool IsApplication { get; set; }
    }

    /// <summary>Finds the application's resource designer and lets it set the library designers' ids.</summary>
    public static partial class ResourceIdManager
    {
        static bool done;
        static readonly object sync = new object();

        public static void UpdateIdValues()
        {
            lock (sync)
            {
                if (done) return;
                Type designer = FindApplicationDesigner();
                // no application assembly loaded yet: a later call does the work
                if (designer == null) return;
                done = true;
                MethodInfo update = designer.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                if (update != null) update.Invoke(null, null);
            }
        }

        /// <summary>The class named by the assembly attribute ResourceDesigner(..., IsApplication = true).</summary>
        public static Type FindApplicationDesigner()
        {
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                foreach (ResourceDesignerAttribute a in asm.GetCustomAttributes<ResourceDesignerAttribute>())
                    if (a.IsApplication)
                    {
                        Type t = asm.GetType(a.FullName);
                        if (t != null) return t;
                    }
            }
            return null;
        }
    }

    public partial struct JValue
    {
        public static readonly JValue Zero = new JValue(IntPtr.Zero);
        readonly object value;
        public JValue(IntPtr value) { this.value = value; }
        public JValue(IJavaObject value) { this.value = value; }
        public JValue(bool value) { this.value = value; }
        public JValue(sbyte value) { this.value = value; }
        public JValue(char value) { this.value = value; }
        public JValue(short value) { this.value = value; }
        public JValue(int value) { this.value = value; }
        public JValue(long value) { this.value = value; }
        public JValue(float value) { this.value = value; }
        public JValue(double value) { this.value = value; }
    }

    /// <summary>JNI entry points; with no VM each does nothing and answers zero.</summary>
    public static partial class JNIEnv
    {
        public static IntPtr Handle { get { return IntPtr.Zero; } }
        public static IntPtr FindClass(string classname) { return IntPtr.Zero; }
        public static IntPtr FindClass(string classname, ref IntPtr cachedJniClassHandle) { return cachedJniClassHandle; }
        public static IntPtr GetMethodID(IntPtr kls, string name, string signature) { return IntPtr.Zero; }
        public static IntPtr GetFieldID(IntPtr kls, string name, string signature) { return IntPtr.Zero; }
        public static IntPtr StartCreateInstance(Type type, string jniCtorSignature, params JValue[] constructorParameters) { return IntPtr.Zero; }
        public static IntPtr StartCreateInstance(IntPtr jclass, IntPtr constructorId, params JValue[] constructorParameters) { return IntPtr.Zero; }
        public static void FinishCreateInstance(IntPtr instance, string jniCtorSignature, params JValue[] constructorParameters) { }
        public static void FinishCreateInstance(IntPtr instance, IntPtr jclass, IntPtr constructorId, params JValue[] constructorParameters) { }
        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) { }
        public static int CallIntMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return 0; }
        public static float CallFloatMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return 0; }
        public static bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return false; }
        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return IntPtr.Zero; }
        public static void CallNonvirtualVoidMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { }
        public static int CallNonvirtualIntMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return 0; }
        public static float CallNonvirtualFloatMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return 0; }
        public static bool CallNonvirtualBooleanMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return false; }
        public static IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return IntPtr.Zero; }
        public static int GetIntField(IntPtr jobject, IntPtr jfieldID) { return 0; }
        public static void SetField(IntPtr jobject, IntPtr jfieldID, int value) { }
        public static void SetField(IntPtr jobject, IntPtr jfieldID, float value) { }
        public static void SetField(IntPtr jobject, IntPtr jfieldID, bool value) { }
        public static void SetField(IntPtr jobject, IntPtr jfieldID, IntPtr value) { }
        public static IntPtr NewString(string text) { return IntPtr.Zero; }
        public static IntPtr NewArray(Array array) { return IntPtr.Zero; }
        public static IntPtr NewArray<T>(T[] array) { return IntPtr.Zero; }
        public static Array GetArray(IntPtr array_ptr, JniHandleOwnership transfer, Type element_type) { return element_type == null ? null : Array.CreateInstance(element_type, 0); }
        public static void CopyArray(Array src, IntPtr dest) { }
        public static void CopyArray(IntPtr src, Array dest) { }
        public static void DeleteLocalRef(IntPtr jobject) { }
        public static IntPtr ToLocalJniHandle(IJavaObject value) { return value == null ? IntPtr.Zero : value.Handle; }
        public static string GetString(IntPtr value, JniHandleOwnership transfer) { return null; }
    }

    public static partial class JNINativeWrapper
    {
        public static Delegate CreateDelegate(Delegate dlg) { return dlg; }
    }

    public static partial class TypeManager
    {
        public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups) { }
        public static string LookupTypeMapping(string[] mappings, string javaType)
        {
            if (mappings == null) return null;
            foreach (string m in mappings)
            {
                int colon = m.IndexOf(':');
                if (colon > 0 && m.Substring(0, colon) == javaType) return m.Substring(colon + 1);
            }
            return null;
        }
    }

    public partial class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception e) { Exception = e; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    /// <summary>Process-wide hook for exceptions that would end the app.</summary>
    public static partial class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>Offers an exception to the handlers; true if one of them handled it.</summary>
        public static bool RaiseUnhandled(Exception e)
        {
            var handler = UnhandledExceptionRaiser;
            if (handler == null) return false;
            var args = new RaiseThrowableEventArgs(e);
            handler(null, args);
            return args.Handled;
        }
    }
}
