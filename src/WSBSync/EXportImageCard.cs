/*
 * Describes one picture to export, a card plus the side it comes from, and builds its output file
 * name from the row's sequence number, the side and the card's name for that side.
 */
using System;
using WSBKernel;

namespace WSBSync
{
    public class EXportImageCard
    {
        public int         SeqDigits
        {
            get;  
            set;  
        }

        public int         Seq
        {
            get;  
            set;  
        }


        /// <summary>
        /// Set by the copy worker to the name actually written, or to a failure message.
        /// </summary>
        public string      ExportedFileName 
        {
            get; 
            set; 
        }
        
        public WSCard      Card            
        {
            get;
            set;
        }

        public bool        FrontSide
        {
            get;
            set;
        }

        public string Side
        {
            get
            {
                if (FrontSide)
                    return "Front";
                else
                    return "Back";
            }

        }

        /// <summary>
        /// Suffix for duplicate names: 0 gives none, 2 gives (2).
        /// </summary>
        private string GetSeqWord(UInt64 nIdx)
        {
            if (nIdx > 0)
            {
                return "(" + nIdx.ToString() + ")";

            }

            return "";
            
        }

        /// <summary>
        /// The name is the sequence zero-padded to SeqDigits, then F_ or B_, the card's side name
        /// or NoName, the suffix and .jpg. Example: Seq 7, SeqDigits 3, front name Sales and nIdx 2
        /// give 007F_Sales(2).jpg. With no card it returns an empty string.
        /// </summary>
        public string  GetFileNameAddSeq( UInt64  nIdx)
        {
            if (FrontSide)
            {
                if (null != Card )
                {
                    string szName = Card.FrontName;

                    if ((null != szName) && (szName.Length > 0))
                    {
                        return Seq.ToString("d").PadLeft(SeqDigits, '0') + @"F_" + szName + GetSeqWord(nIdx) +".jpg";
                    }
                    else
                    {
                        return Seq.ToString("d").PadLeft(SeqDigits, '0') + @"F_NoName" + GetSeqWord(nIdx) + ".jpg";
                    }
                }
                else
                    return "";
            }
            else
            {

                if (null != Card)
                {
                    string szName = Card.BackName;

                    if ((null != szName) && (szName.Length > 0))
                    {
                        return Seq.ToString("d").PadLeft(SeqDigits, '0') + @"B_" + szName + GetSeqWord(nIdx)+ ".jpg";
                    }
                    else
                    {
                        return Seq.ToString("d").PadLeft(SeqDigits, '0') + @"B_NoName" + GetSeqWord(nIdx) + ".jpg";
                    }
                }
                else
                    return "";
            }
               
        }

        /// <summary>
        /// Base name without a suffix; the copy worker starts from it and adds (n) only on a clash.
        /// </summary>
        public String FileName
        {
            get
            {
              return  GetFileNameAddSeq(0);
            }
           
        }
       
       
       
        
    }
}
