using Java.Interop;
using Android.Runtime;

namespace Com.Jalrevex.Graphview {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.jalrevex.graphview']/interface[@name='GraphViewDataInterface']"
	[Register ("com/jalrevex/graphview/GraphViewDataInterface", "", "Com.Jalrevex.Graphview.IGraphViewDataInterfaceInvoker")]
	public partial interface IGraphViewDataInterface : IJavaObject {
		// Metadata.xml XPath method reference: path="/api/package[@name='com.jalrevex.graphview']/interface[@name='GraphViewDataInterface']/method[@name='getX' and count(parameter)=0]"
		[Register ("getX", "()D", "GetGetXHandler:Com.Jalrevex.Graphview.IGraphViewDataInterfaceInvoker, GraphView")]
		double GetX ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.jalrevex.graphview']/interface[@name='GraphViewDataInterface']/method[@name='getY' and count(parameter)=0]"
		[Register ("getY", "()D", "GetGetYHandler:Com.Jalrevex.Graphview.IGraphViewDataInterfaceInvoker, GraphView")]
		double GetY ();

	}
}
