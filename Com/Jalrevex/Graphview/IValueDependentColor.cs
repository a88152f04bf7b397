using Java.Interop;
using Android.Runtime;

namespace Com.Jalrevex.Graphview {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.jalrevex.graphview']/interface[@name='ValueDependentColor']"
	[Register ("com/jalrevex/graphview/ValueDependentColor", "", "Com.Jalrevex.Graphview.IValueDependentColorInvoker")]
	public partial interface IValueDependentColor : IJavaObject {
		// Metadata.xml XPath method reference: path="/api/package[@name='com.jalrevex.graphview']/interface[@name='ValueDependentColor']/method[@name='get' and count(parameter)=1 and parameter[1][@type='com.jalrevex.graphview.GraphViewDataInterface']]"
		[Register ("get", "(Lcom/jalrevex/graphview/GraphViewDataInterface;)I", "GetGet_Lcom_jalrevex_graphview_GraphViewDataInterface_Handler:Com.Jalrevex.Graphview.IValueDependentColorInvoker, GraphView")]
		int Get (global::Com.Jalrevex.Graphview.IGraphViewDataInterface p0);

	}

}
