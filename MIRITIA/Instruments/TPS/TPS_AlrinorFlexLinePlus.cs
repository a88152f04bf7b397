/*
 * Driver built on TPS_AlrinorGeoCOM that only switches on m_bFlexLinePlus when constructed and
 * inherits everything else.
 */
using MIRITIA.Core;
using MIRITIA.Communication;

using Android.Content;
using Android.Views;

namespace MIRITIA.Instruments.TPS
{
	public class TPS_AlrinorFlexLinePlus : TPS_AlrinorGeoCOM
	{
		public TPS_AlrinorFlexLinePlus(Context context, InstrumentProfileTPS profile)
			: base(context, profile)
		{
			m_bFlexLinePlus = true;
		}
	}
}
