using System;
using Java.Interop;
using Android.Runtime;

namespace Com.Jalrevex.Graphview {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.jalrevex.graphview']/interface[@name='CustomLabelFormatter']"
	[Register ("com/jalrevex/graphview/CustomLabelFormatter", "", "Com.Jalrevex.Graphview.ICustomLabelFormatterInvoker")]
	public partial interface ICustomLabelFormatter : IJavaObject {
		// Metadata.xml XPath method reference: path="/api/package[@name='com.jalrevex.graphview']/interface[@name='CustomLabelFormatter']/method[@name='formatLabel' and count(parameter)=2 and parameter[1][@type='double'] and parameter[2][@type='boolean']]"
		[Register ("formatLabel", "(DZ)Ljava/lang/String;", "GetFormatLabel_DZHandler:Com.Jalrevex.Graphview.ICustomLabelFormatterInvoker, GraphView")]
		string FormatLabel (double p0, bool p1);

	}

}
