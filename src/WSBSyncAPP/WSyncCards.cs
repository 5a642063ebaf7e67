/*
 * Wraps kernel cards for sync and pairs each one with an entry of a sync map. LoadFromCardList
 * must run before LinkMap. LinkMap scans the map in order for each card. A card with no matching
 * entry is marked new and added to the map as a fresh entry that holds its ID and modify time.
 */
using System.Collections.Generic;
using WSBKernel;

namespace WSBSyncAPP
{
	/// <summary>
	/// 用于和ShotCard数据库连接的卡片列表
	/// </summary>
	public class WSyncCards
	{
		private List<WSyncCard> m_rList;
		public WSyncCards()
		{
			m_rList = new List<WSyncCard>();
		}
		public void LoadFromCardList(ref List<WSBKernel.WSCard> rCard)
		{
			/*
			 * 仅仅用于加载
			 */
			foreach(WSBKernel.WSCard oCard in rCard)
			{
				WSyncCard wsc = new WSyncCard(oCard);
				m_rList.Add(wsc);
			}
		}
		public void LinkMap(ref WSyncMap rMap)
		{
			/*
			 * 和WSyncMap中的的一项比较
			 * 如果符合就加入
			 * 如果不符合，就直接放置
			 */
			foreach(WSyncCard wsc in m_rList)
			{
				bool bMatch  = false;
				for(int i=0;i< rMap.Count;i++)
				{
					if(wsc.CheckMatch(rMap[i]))
					{	
						// The first matching entry wins; CheckMatch has already set the card's
						// status and app ID before the link is stored.
						rMap[i].WCCard = wsc;
						bMatch = true;
						break;
					}
				}
				if(!bMatch)
				{
					//全新的一个
					wsc.m_cas = Card_ACTION_STATUS.CAS_NEW ;
					WSyncMapItem item = new WSyncMapItem();
					item.WCCard = wsc;
					item.WorldcardWMC.strID = wsc.m_Card.CardID ;
					item.WorldcardWMC.dtLastModifyTime = wsc.m_Card.LastModifytime;
					rMap.Add(ref item);
				}

			}
		}


	}
}
