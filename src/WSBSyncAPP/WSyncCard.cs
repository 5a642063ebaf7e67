/*
 * Wraps one kernel card with its sync state. CheckMatch pairs the card with a map entry by card ID
 * and copies that entry's app ID. It then sets the action status to modify if the card changed
 * after the time the entry recorded, and to no change otherwise.
 */
using System;

using WSBKernel;
using System.Windows.Controls;
namespace WSBSyncAPP
{
	public class WSyncCard
	{
		public WSBKernel.WSCard m_Card;
		public string strAppID;
		public DateTime dtAppLastModifyTime;
		public DateTime dtWorldcardLastModifyTime;
		public Card_ACTION_STATUS m_cas;
		public WSyncCard(WSBKernel.WSCard rCard)
		{
			m_Card = rCard;
		}

		/// <summary>
		/// 和WSyncMap中的的一项比较
		/// 如果符合就返回TRUE
		/// 如果不符合，就返回FALSE
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool CheckMatch(WSyncMapItem item)
		{
            if (item.WorldcardWMC.strID == null || m_Card.CardID == null)
                return false;
			if(item.WorldcardWMC.strID == m_Card.CardID)
			{
				strAppID = item.AppWMC.strID;
				dtWorldcardLastModifyTime = item.WorldcardWMC.dtLastModifyTime;
				if( dtWorldcardLastModifyTime < m_Card[WCFieldID.WCF_LASTMODIFYTIME].ToDateTimeValue())
				{
					m_cas = Card_ACTION_STATUS.CAS_MODIFY;
				}
				else
					m_cas =  Card_ACTION_STATUS.CAS_NOCHANGE;
				// The entry now holds the card's current time, so the next comparison treats the
				// card as unchanged until it is edited again.
				item.WorldcardWMC.dtLastModifyTime = m_Card[WCFieldID.WCF_LASTMODIFYTIME].ToDateTimeValue();
				return true;
			}
			else
				return false;
		}


	}
}
