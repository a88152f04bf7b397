// Stand-in for Android.Views.LayoutInflater: builds views from the app's embedded layout XML
// (layout/<name>.xml). A tag is an Android widget short name or the full .NET name of a view class;
// views are made through their (Context, IAttributeSet) constructors.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public partial class LayoutInflater : Java.Lang.Object
    {
        public const string AndroidNs = "http://schemas.android.com/apk/res/android";

        public partial interface IFactory : Android.Runtime.IJavaObject
        {
            View OnCreateView(string name, Context context, IAttributeSet attrs);
        }

        readonly Context context;
        public LayoutInflater(Context context) { this.context = context; }
        protected LayoutInflater(LayoutInflater original, Context newContext) { context = newContext; }

        public Context Context { get { return context; } }
        public IFactory Factory { get; set; }

        public static LayoutInflater From(Context context)
        {
            if (context == null) throw new Java.Lang.NullPointerException("context");
            var a = context as Android.App.Activity;
            return a != null ? a.LayoutInflater : new LayoutInflater(context);
        }

        public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            XElement top = LoadLayout(resource);
            return Inflate(top, root, attachToRoot);
        }

        public View Inflate(System.Xml.XmlReader parser, ViewGroup root) { return Inflate(XElement.Load(parser), root, root != null); }

        View Inflate(XElement top, ViewGroup root, bool attachToRoot)
        {
            if (top.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                AddChildren(top, root);
                return root;
            }
            var attrs = new XmlAttributeSet(top);
            View view = CreateView(top, attrs, root);
            if (root != null)
            {
                ViewGroup.LayoutParams p = root.GenerateLayoutParams(attrs);
                if (attachToRoot) root.AddView(view, p);
                else view.LayoutParameters = p;
            }
            var group = view as ViewGroup;
            if (group != null) AddChildren(top, group);
            view.FinishInflate();
            return attachToRoot && root != null ? root : view;
        }

        void AddChildren(XElement parent, ViewGroup group)
        {
            foreach (XElement e in parent.Elements())
            {
                string tag = e.Name.LocalName;
                if (tag == "requestFocus" || tag == "tag") continue;
                if (tag == "include")
                {
                    int layout = Android.Content.Res.Resources.System.ResolveReference((string)e.Attribute("layout"));
                    XElement included = LoadLayout(layout);
                    if (included.Name.LocalName == "merge") { AddChildren(included, group); continue; }
                    // the include's own id and layout_* attributes win over the included root's
                    foreach (XAttribute a in e.Attributes())
                        if (a.Name.LocalName == "id" || a.Name.LocalName.StartsWith("layout_") || a.Name.LocalName == "visibility")
                            included.SetAttributeValue(a.Name, a.Value);
                    Inflate(included, group, true);
                    continue;
                }
                Inflate(e, group, true);
            }
        }

        View CreateView(XElement e, XmlAttributeSet attrs, ViewGroup parent)
        {
            string name = e.Name.LocalName;
            if (name == "view") name = (string)e.Attribute("class");
            View view = null;
            if (Factory != null) view = Factory.OnCreateView(name, context, attrs);
            if (view == null)
            {
                var activity = context as IFactory;
                if (activity != null) view = activity.OnCreateView(name, context, attrs);
            }
            if (view == null) view = OnCreateView(name, attrs);
            if (view == null)
            {
                Type t = FindViewType(name);
                if (t == null) throw new InflateException("Binary XML file: Error inflating class " + name);
                view = Instantiate(t, attrs);
            }
            int id = attrs.GetIdAttributeResourceValue(View.NoId);
            if (id != View.NoId && view.Id == View.NoId) view.Id = id;
            return view;
        }

        protected virtual View OnCreateView(string name, IAttributeSet attrs) { return null; }

        public View CreateView(string name, string prefix, IAttributeSet attrs)
        {
            Type t = FindViewType(prefix == null ? name : prefix + name);
            return t == null ? null : Instantiate(t, attrs);
        }

        View Instantiate(Type t, IAttributeSet attrs)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            try
            {
                ConstructorInfo c = t.GetConstructor(all, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
                if (c != null) return (View)c.Invoke(new object[] { context, attrs });
                c = t.GetConstructor(all, null, new[] { typeof(Context), typeof(IAttributeSet), typeof(int) }, null);
                if (c != null) return (View)c.Invoke(new object[] { context, attrs, 0 });
                c = t.GetConstructor(all, null, new[] { typeof(Context) }, null);
                if (c != null) return (View)c.Invoke(new object[] { context });
            }
            catch (TargetInvocationException ex)
            {
                throw new InflateException("Binary XML file: Error inflating class " + t.FullName + ": " + ex.InnerException.Message, ex.InnerException);
            }
            throw new InflateException("Binary XML file: Error inflating class " + t.FullName + ": no (Context, IAttributeSet) constructor");
        }

        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        /// <summary>A short name is looked up in Android.Widget, Android.Views, Android.Webkit of the stand-in;
        /// a dotted name is a .NET class name (namespace case ignored) in any loaded assembly.</summary>
        public static Type FindViewType(string name)
        {
            lock (typeCache)
            {
                Type t;
                if (typeCache.TryGetValue(name, out t)) return t;
                if (!name.Contains("."))
                {
                    Assembly stub = typeof(View).Assembly;
                    foreach (string ns in new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." })
                        if ((t = stub.GetType(ns + name)) != null) break;
                }
                else
                {
                    string plain = name.Replace('$', '+');
                    foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        if (a.IsDynamic) continue;
                        t = a.GetType(plain) ?? a.GetType(plain, false, true);
                        if (t != null && typeof(View).IsAssignableFrom(t)) break;
                        t = null;
                    }
                }
                typeCache[name] = t;
                return t;
            }
        }

        /// <summary>The root element of the layout resource with that id (layout/&lt;name&gt;.xml).</summary>
        internal static XElement LoadLayout(int resource)
        {
            string name = Android.Content.Res.Resources.System.GetResourceEntryName(resource);
            using (Stream s = Android.App.Host.OpenResource("layout/" + name + ".xml"))
            {
                if (s == null) throw new Android.Content.Res.Resources.NotFoundException("Layout resource " + name + " (#0x" + resource.ToString("x") + ") is not embedded as layout/" + name + ".xml");
                return XDocument.Load(s).Root;
            }
        }
    }

    public partial class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message) { }
        public InflateException(string message, Exception cause) : base(message) { }
    }
}

namespace Android.Util
{
    public partial interface IAttributeSet : Android.Runtime.IJavaObject
    {
        int AttributeCount { get; }
        string ClassAttribute { get; }
        string IdAttribute { get; }
        string PositionDescription { get; }
        int StyleAttribute { get; }
        bool GetAttributeBooleanValue(string namespace_, string attribute, bool defaultValue);
        bool GetAttributeBooleanValue(int index, bool defaultValue);
        float GetAttributeFloatValue(string namespace_, string attribute, float defaultValue);
        float GetAttributeFloatValue(int index, float defaultValue);
        int GetAttributeIntValue(string namespace_, string attribute, int defaultValue);
        int GetAttributeIntValue(int index, int defaultValue);
        string GetAttributeName(int index);
        int GetAttributeNameResource(int index);
        int GetAttributeResourceValue(string namespace_, string attribute, int defaultValue);
        int GetAttributeResourceValue(int index, int defaultValue);
        string GetAttributeValue(string namespace_, string name);
        string GetAttributeValue(int index);
        int GetIdAttributeResourceValue(int defaultValue);
    }

    /// <summary>The attributes of one layout XML element.</summary>
    public sealed partial class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly XElement element;
        readonly List<XAttribute> attrs;
        public XmlAttributeSet(XElement element)
        {
            this.element = element;
            attrs = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
        }

        static Android.Content.Res.Resources R { get { return Android.Content.Res.Resources.System; } }

        public int AttributeCount { get { return attrs.Count; } }
        public string ClassAttribute { get { return (string)element.Attribute("class"); } }
        public string IdAttribute { get { return GetAttributeValue(Android.Views.LayoutInflater.AndroidNs, "id"); } }
        public string PositionDescription { get { return "<" + element.Name.LocalName + ">"; } }
        public int StyleAttribute { get { string s = (string)element.Attribute("style"); return s == null ? 0 : R.ResolveReference(s); } }

        XAttribute Find(string ns, string name)
        {
            // a null or unknown namespace matches the name in any namespace
            foreach (XAttribute a in attrs)
                if (a.Name.LocalName == name && (ns == null || a.Name.NamespaceName == ns)) return a;
            if (ns != null && ns != Android.Views.LayoutInflater.AndroidNs)
                foreach (XAttribute a in attrs)
                    if (a.Name.LocalName == name && a.Name.NamespaceName != Android.Views.LayoutInflater.AndroidNs) return a;
            return null;
        }

        public string GetAttributeValue(string namespace_, string name) { XAttribute a = Find(namespace_, name); return a == null ? null : a.Value; }
        public string GetAttributeValue(int index) { return attrs[index].Value; }
        public string GetAttributeName(int index) { return attrs[index].Name.LocalName; }
        public int GetAttributeNameResource(int index) { return R.AttributeId(attrs[index].Name.NamespaceName, attrs[index].Name.LocalName); }

        public bool GetAttributeBooleanValue(string ns, string attribute, bool defaultValue) { return Bool(GetAttributeValue(ns, attribute), defaultValue); }
        public bool GetAttributeBooleanValue(int index, bool defaultValue) { return Bool(attrs[index].Value, defaultValue); }
        public float GetAttributeFloatValue(string ns, string attribute, float defaultValue) { return Float(GetAttributeValue(ns, attribute), defaultValue); }
        public float GetAttributeFloatValue(int index, float defaultValue) { return Float(attrs[index].Value, defaultValue); }
        public int GetAttributeIntValue(string ns, string attribute, int defaultValue) { return Int(GetAttributeValue(ns, attribute), defaultValue); }
        public int GetAttributeIntValue(int index, int defaultValue) { return Int(attrs[index].Value, defaultValue); }
        public int GetAttributeResourceValue(string ns, string attribute, int defaultValue) { return Res(GetAttributeValue(ns, attribute), defaultValue); }
        public int GetAttributeResourceValue(int index, int defaultValue) { return Res(attrs[index].Value, defaultValue); }
        public int GetIdAttributeResourceValue(int defaultValue) { return Res(IdAttribute, defaultValue); }

        static bool Bool(string v, bool def) { if (v == null) return def; if (v.StartsWith("@")) v = R.ResolveValue(v); return v == null ? def : v == "true"; }
        static float Float(string v, float def)
        {
            if (v == null) return def;
            if (v.StartsWith("@")) v = R.ResolveValue(v);
            float f;
            return float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f) ? f : def;
        }
        static int Int(string v, int def)
        {
            if (v == null) return def;
            if (v.StartsWith("@")) v = R.ResolveValue(v);
            if (v == null) return def;
            if (v.StartsWith("#")) return (int)Convert.ToUInt32(v.Substring(1).PadLeft(8, 'F'), 16);
            if (v.StartsWith("0x")) return Convert.ToInt32(v.Substring(2), 16);
            int i;
            return int.TryParse(v, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out i) ? i : def;
        }
        static int Res(string v, int def) { if (v == null || !v.StartsWith("@")) return def; int id = R.ResolveReference(v); return id == 0 ? def : id; }
    }
}
