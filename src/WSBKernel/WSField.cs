/*
 * Holds one card field as text keyed by an ID whose high bits give its category; GroupOf maps that
 * category to the group name WSCard uses. Dates are kept as round-trip ("o") strings. An address
 * field also carries an address object, and its text then comes from that object.
 */
using System;
using System.Globalization;

namespace WSBKernel
{
    /// <summary>
    /// One field of a card: its ID, its text, and for an address its address object.
    /// </summary>
    [Serializable]
    public class WSField
    {
        string m_Value;
        readonly WXAddressObject m_Address;

        public WCFieldID ID { get; private set; }

        public WSField(WCFieldID nID) : this(nID, "")
        {
        }

        public WSField(WCFieldID nID, string strValue)
        {
            ID = nID;
            m_Value = strValue;
            // The address object is made only for categories in the "Address" range; ToString then
            // returns its text instead of m_Value.
            if (GroupOf(CateID) == "Address")
                m_Address = new WXAddressObject();
        }

        /// <summary>
        /// The ID is the category plus an index, so category 176 with index 2 gives ID 178.
        /// </summary>
        public WSField(WCFieldCateID nCate, int nIndex, string strValue) : this((WCFieldID)((int)nCate + nIndex), strValue)
        {
        }

        public WCFieldCateID CateID
        {
            // Clearing the low four bits gives the category: ID 178 becomes 176, and so does any
            // ID from 176 to 191.
            get { return (WCFieldCateID)((int)ID & ~15); }
        }

        internal string Group
        {
            get { return GroupOf(CateID); }
        }

        public WCFieldCateID GetCateID()
        {
            return CateID;
        }

        /// <summary>
        /// The address object of an address field, else null.
        /// </summary>
        public object GetBinInfo()
        {
            return m_Address;
        }

        public void SetValue(DateTime dtValue)
        {
            m_Value = dtValue.ToString("o", CultureInfo.InvariantCulture);
        }

        public DateTime ToDateTimeValue()
        {
            DateTime dt;
            // The "o" format with RoundtripKind keeps the DateTime's Kind. Text that does not
            // parse leaves dt at DateTime.MinValue.
            DateTime.TryParse(m_Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dt);
            return dt;
        }

        public override string ToString()
        {
            return m_Address != null ? m_Address.ToString() : (m_Value ?? "");
        }

        /// <summary>
        /// The card group that holds the fields of a category.
        /// </summary>
        public static string GroupOf(WCFieldCateID nCate)
        {
            // The tests run in order and the first match wins, so PHAS and TYY count as "Phone"
            // wherever their values lie. Any other category gives "".
            int n = (int)nCate;
            if (n >= 128 && n < 176) return "Address";
            if ((n >= 176 && n < 352) || nCate == WCFieldCateID.PHAS || nCate == WCFieldCateID.TYY) return "Phone";
            if (n >= 352 && n < 400) return "EMail";
            if (n >= 400 && n < 496) return "Web";
            if (n >= 768 && n < 800) return "UserDefine";
            if (n == 1056) return "CorporationNum";
            if (n == 1072) return "Note";
            if (n == 8208) return "NickName";
            if (n >= 8320 && n < 8368) return "Date";
            if (n == 8368) return "Time";
            if (n >= 8448 && n < 8576) return "Ims";
            return "";
        }
    }
}
