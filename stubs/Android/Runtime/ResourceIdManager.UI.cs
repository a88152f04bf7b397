// Library part of the ResourceIdManager stand-in: the resource designers of libraries (as Xamarin
// generates them), for a run with no application designer to give their names.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Android.Runtime
{
	public static partial class ResourceIdManager
	{
		/// <summary>Generated designer classes (named Resource, with a nested Id class) other than the application's.</summary>
		public static IList<Type> FindLibraryDesigners()
		{
			List<Type> found = new List<Type>();
			Type app = FindApplicationDesigner();
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (asm.IsDynamic || asm == typeof(ResourceIdManager).Assembly)
					continue;
				Type[] types;
				try { types = asm.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t == null || t == app || t.Name != "Resource" || t.IsNested || t.GetNestedType("Id") == null)
						continue;
					System.CodeDom.Compiler.GeneratedCodeAttribute g = t.GetCustomAttribute<System.CodeDom.Compiler.GeneratedCodeAttribute>();
					if (g != null && g.Tool == "Xamarin.Android.Build.Tasks")
						found.Add(t);
				}
			}
			return found;
		}
	}
}
