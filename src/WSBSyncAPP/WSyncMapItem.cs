/*
 * Links one app contact and one kernel card as a sync pair. The IDs and last-modify times of both
 * sides are kept in the two contact records of the base type. The status properties report each
 * side's card status, or deleted when an ID is recorded but no card is loaded. The add, update and
 * delete methods copy one side into the other through the system database or a WSASyncInterface
 * instance. On success they refresh the recorded ID and time, so the next comparison sees the pair
 * as in step.
 */
using System;

namespace WSBSyncAPP
{
	#region 同步对应关系

	/// <summary>
	/// 同步对应关系
	/// </summary>
	public class WSyncMapItem : WSyncMapItemBase
	{
		/// <summary>
		/// 手机名片
		/// </summary>
		public WSyncAPPCard AppCard;
		/// <summary>
		/// ShotCard名片
		/// </summary>
		public WSyncCard WCCard;
		/// <summary>
		/// 是否已经有同步关系存在
		/// </summary>
		public bool bSyncLinkExist = false;
		public Sync_Action m_SyncAction;
		#region 接口
		/// <summary>
		/// 同步关系初始化
		/// </summary>
		public WSyncMapItem()
		{
			// Both contact records are created up front so the status properties and add methods
			// can read strID without a null check.
			WorldcardWMC = new WSyncMapContact();
			AppWMC = new WSyncMapContact();
			
			m_SyncAction = Sync_Action.SA_NOCHANGE;
		}

		public void FromBase(WSyncMapItemBase aBaseItem)
		{
			this.AppWMC = aBaseItem.AppWMC;
			this.WorldcardWMC =aBaseItem.WorldcardWMC;
		}

		public void ToBase(ref WSyncMapItemBase aBaseItem)
		{
			aBaseItem.AppWMC = AppWMC;
			aBaseItem.WorldcardWMC =WorldcardWMC;
		}

		#region 同步状态接口
		public Card_ACTION_STATUS CardActionStatusApp
		{
			get
			{
				if(AppCard!= null)
					return AppCard.m_cas;
				else
				{
					// A recorded ID with no loaded card is reported as deleted; no recorded ID
					// means this side has no card at all.
					if(AppWMC.strID != null )
						return Card_ACTION_STATUS.CAS_DELETED;
					else
						return Card_ACTION_STATUS.CAS_NOCARD;
				}

			}
		}
		public Card_ACTION_STATUS CardActionStatusWC
		{
			get
			{
				if (WCCard != null)
					return WCCard.m_cas;
				else
				{
					if(WorldcardWMC.strID != null )
						return Card_ACTION_STATUS.CAS_DELETED;
					else
						return Card_ACTION_STATUS.CAS_NOCARD;
				}
			}
		}
		#endregion

		public bool DeleteWC()
		{
			if(WCCard != null && WCCard.m_Card != null )
			{
				Guid CpID = WSBSystem.WSSystem.GetSystem().GetCurrProject().DBID;
				if(WSBSystem.WSSystem.GetSystem().GetDB().DeleteCard(CpID,WCCard.m_Card).RetCode==0)
				{
					return true;
				}
			}
			return false;
		}

		public bool UpdateWC<T>(ref T rAppInstance) where T : WSASyncInterface
		{
			if(AppCard != null && WCCard != null && WCCard.m_Card != null)
			{
				// The app contact is found by the ID stored in AppWMC, whereas UpdateAP uses
				// AppCard.strAppID.
				if(SetFieldAllWCField(ref rAppInstance,AppWMC.strID,ref WCCard.m_Card,false))
				{
                    WCCard.m_Card.UserFor = WSBKernel.CARD_USE_FOR.CUF_FOR_WORLDCARD;
					Guid CpID = WSBSystem.WSSystem.GetSystem().GetCurrProject().DBID;
					if(WSBSystem.WSSystem.GetSystem().GetDB().SetCard(CpID,WCCard.m_Card) .Success)
					{
						// Storing the saved card's modify time keeps the next CheckMatch from
						// flagging this card as modified again.
						WorldcardWMC.dtLastModifyTime = WCCard.m_Card.LastModifytime;
						return true;
					}
				}
			}
			return false;
		}
		public bool AddWC<T>(ref T rAppInstance,WSBKernel.WCLabelID wcLabelID) where T : WSASyncInterface
		{
			if(AppCard != null)
			{
				WSBKernel.WSCard NewCard = new WSBKernel.WSCard(WSBKernel.CARD_USE_FOR.CUF_FOR_OUTLOOK);
				NewCard.LabelID = wcLabelID;
				if(SetFieldAllWCField(ref rAppInstance,AppWMC.strID,ref NewCard,true))
				{
					Guid CpID = WSBSystem.WSSystem.GetSystem().GetCurrProject().DBID;
					WCSQLDB.WSResult wcr = WSBSystem.WSSystem.GetSystem().GetDB().AddCard(CpID,NewCard);
					if(wcr.RetCode == 0)
					{
						// The card ID only exists once AddCard succeeds, so the link is recorded
						// here; on failure the entry keeps no card-side ID.
						WorldcardWMC.strID = NewCard.CardID;	
						WorldcardWMC.dtLastModifyTime = NewCard.LastModifytime;
						return true;
					}
				}
			}
			return false;
		}

		private bool SetFieldAllWCField<T>(ref T rAppInstance,string strID,ref WSBKernel.WSCard rCard,bool bNewCard) where T : WSASyncInterface
		{
			if(!rAppInstance.OpenContactByID(strID))
				return false;
            if(!rAppInstance.GetContactByCard(strID, ref rCard))
				return false;
			
			return true;
		}

		public bool DeleteAPP<T>(ref T rAppInstance) where T : WSASyncInterface
		{
			if(AppCard!=null)
			{
				return rAppInstance.DeleteContact(AppCard.strAppID);
			}
			return false;
		}


		public bool UpdateAP<T>(ref T rAppInstance) where T : WSASyncInterface
		{
			if(AppCard != null &&WCCard!=null)
			{
				if(rAppInstance.OpenContactByID( AppCard.strAppID ))
				{

					// dtUIT starts at the current time and is passed by ref, so SetContactByCard
					// may change it; its final value becomes the app side's recorded modify time.
					DateTime dtUIT = DateTime.Now;
					if(SetFieldAllAPField(ref rAppInstance,AppCard.strAppID,ref dtUIT))
					{

						AppWMC.dtLastModifyTime = dtUIT;
						return true;
					}
					else
						return false;
				}
				else
					return false;
			}
			else
                return false;

		}

		public bool AddAP<T>(ref T rAppInstance) where T : WSASyncInterface
		{
			if(WCCard != null && WCCard.m_Card != null)
			{
				
				string strId ;
				
				if (rAppInstance.CreateContact(out strId))
				{

					
					DateTime dtUIT = DateTime.Now;
					
					if(SetFieldAllAPField(ref rAppInstance,strId,ref dtUIT))
					{
						AppWMC.strID = strId;
						AppWMC.dtLastModifyTime = dtUIT;
						return true;
					}
					else
					{
						// The contact created above is deleted again, so a failed fill does not
						// leave behind a contact whose ID the entry never recorded.
						rAppInstance.DeleteContact(strId);
						return false;
					}
				}
				else
					return false;
			}
			else
				return false;
		}

		private bool SetFieldAllAPField<T>(ref T rAppInstance,string strID,ref DateTime daUpdateTime) where T : WSASyncInterface
		{
			if(WCCard.m_Card != null)
			{
				return  rAppInstance.SetContactByCard(strID,WCCard.m_Card,ref daUpdateTime);
			}
			return false;
		}


		#endregion

	}
	#endregion
}
