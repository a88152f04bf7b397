using MIRITIA;
using MIRITIA.Core;
using MIRITIA.Communication;

using Android.Content;
using Android.Views;

namespace MIRITIA.Instruments.TPS
{
	/// <summary>
	/// Zoom90 driver over the BTLR link; it has the same sequence-number and capability rules as
	/// TPS_ZalnoLixZoom90, and changes to one should be made in the other too.
	/// </summary>
	public class TPS_ZalnoLixZoom90BTLR : TPS_ZalnoLixZoom80BTLR
	{
		private bool m_bSupportRLAndLaserPoint = false;

		public TPS_ZalnoLixZoom90BTLR(Context context, InstrumentProfileTPS profile)
			: base(context, profile)
		{
			m_bSupportRLAndLaserPoint = true;
		}

		protected override string SequenceNumber
		{
			get
			{
				// A new sequence number is taken only when m_bAskNext is set; otherwise the last
				// one is repeated.
				if (m_bAskNext)
				{
					int iLast = m_seqNumberGenerator.NextSequenceNumber;
					m_iLastSequenceNumber = iLast;
					m_bAskNext = false;
					return "," + iLast.ToString();
				}
				else
				{
					return "," + m_iLastSequenceNumber.ToString();
				}
			}
		}

		protected override void RequestTPSInfo()
		{
			base.RequestTPSInfo();

			int iRes;
			string[] asRet;

			if (SendCommand("%R1Q,5140" + SequenceNumber + ":5" + Common.CR,
				out iRes, out asRet))
			{//Laser pointer supported if BAP is available
				// Only a fourth field equal to "73" turns support off; any other reply keeps the
				// constructor's true.
				if (asRet.Length >= 4)
				{
					m_bSupportRLAndLaserPoint = (asRet[3] != "73");
				}
			}
		}

		public override bool SupportRL()
		{
			return m_bSupportRLAndLaserPoint;
		}

		public override bool SupportRLLongRange()
		{
			return m_bSupportRLAndLaserPoint;
		}

		public override bool SupportLaserPointer()
		{
			return m_bSupportRLAndLaserPoint;
		}
	}
}
