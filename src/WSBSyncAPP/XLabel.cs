/*
 * A WPF label that shows the counts of a WSUpdateResult, and each setter redraws it at once. It
 * shows 0 when the count is 0, the count alone while there are no successes, and success/count
 * otherwise; for example, 3 successes of 10 shows 3/10.
 */
using System;

using System.Windows.Controls;
namespace WSBSyncAPP
{
	public class XLabel : Label
	{
		private WSUpdateResult m_Result ;
		public void UpdateValue(WSUpdateResult rResult)
		{
			m_Result = rResult;
			UpdateContent();
		}

		public XLabel()
		{
			Content = "";
			m_Result = new WSUpdateResult();
		}

		public UInt64 FailValue
		{
			get
			{
				return m_Result.nFail;
			}
			set
			{
				m_Result.nFail = value;
				UpdateContent();
			}
		}

		public UInt64 CurrentValue
		{
			get
			{
				return m_Result.nSuccess;
			}
			set
			{
				m_Result.nSuccess= value;
				UpdateContent();
			}
		}

		private void UpdateContent()
		{
			if(m_Result.nCount==0)
			{
				Content="0";
			}
			else
			{
				if(m_Result.nSuccess==0)
				{
					Content = m_Result.nCount.ToString();
				}
				else
				{
					Content = m_Result.nSuccess.ToString() + "/" + m_Result.nCount.ToString();
				}
			}
		}
		public UInt64 MaxValue
		{
			get
			{
				return m_Result.nCount;
			}
			set
			{
				m_Result.nCount = value;
				UpdateContent();
			}
		}

	}
}
