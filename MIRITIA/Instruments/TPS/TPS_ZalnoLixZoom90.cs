/*
 * Zoom80 variant that supplies its own command sequence numbers and decides reflectorless and
 * laser pointer support from the instrument's answer.
 */
using Android.Content;

using MIRITIA.Core;
using MIRITIA.Communication;
using MIRITIA.Topo;

namespace MIRITIA.Instruments.TPS
{
	public class TPS_ZalnoLixZoom90 : TPS_ZalnoLixZoom80
	{
		private bool m_bSupportRLAndLaserPoint = false;

		public TPS_ZalnoLixZoom90(Context context, InstrumentProfileTPS profile)
			: base(context, profile)
		{
			m_bSupportRLAndLaserPoint = true;
		}

		/// <summary>
		/// Draws a new number only while m_bAskNext is set, and clears the flag when it does. Later
		/// reads return the same number, e.g. ",5", until the flag is set again.
		/// </summary>
		protected override string SequenceNumber
		{
			get
			{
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

		public override bool SupportNavLight
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The support flag starts true. It is cleared only when the reply has at least four fields
		/// and the fourth is 73; no reply keeps the current value.
		/// </summary>
		protected override void RequestTPSInfo()
		{
			base.RequestTPSInfo();

			int iRes;
			string[] asRet;

			if (SendCommand("%R1Q,5140" + SequenceNumber + ":5" + Common.CR,
				out iRes, out asRet))
			{//Laser pointer supported if BAP is available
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
