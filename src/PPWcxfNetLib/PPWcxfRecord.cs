/*
 * Plain data classes that hold one WCXF card as nested lists, with no logic of their own.
 * PPWcxfRecord is the root; each repeated part is a list of group objects, and those groups hold
 * lists of strings per type, so a card's work phone numbers are reached through m_Phone, then one
 * of its PPWcxf_Field_Phone entries, then m_Phone_Work. IM and address data go one level further,
 * through the L3 classes. Every list field, and every PPWcxf_Field_DateType field of the record,
 * starts as a new object rather than null, while string, int and byte-array fields start at their
 * defaults.
 */
using System.Collections.Generic;

namespace Sollano.W7S.PPWcxfNetLib
{
    /// <summary>
    /// One card of a WCXF file. A date with year 0 means none.
    /// </summary>
    public class PPWcxfRecord
    {
        /// <summary>
        /// A card can carry several names, each a full set of parts; nothing here marks one of them
        /// as the main name.
        /// </summary>
        public List<PPWcxf_Field_Name> m_Name = new List<PPWcxf_Field_Name>();
        public List<PPWcxf_Field_Company> m_Company = new List<PPWcxf_Field_Company>();
        /// <summary>
        /// Positions and departments are flat string lists kept apart from m_Company, so nothing
        /// pairs a position with a particular company.
        /// </summary>
        public List<string> m_PositionList = new List<string>();
        public List<string> m_DepartmentList = new List<string>();
        /// <summary>
        /// Each entry groups numbers by type, so a reader walks both this list and the type lists
        /// inside each entry.
        /// </summary>
        public List<PPWcxf_Field_Phone> m_Phone = new List<PPWcxf_Field_Phone>();
        public List<PPWcxf_Field_Email> m_Email = new List<PPWcxf_Field_Email>();
        public List<PPWcxf_Field_URL> m_URL = new List<PPWcxf_Field_URL>();
        /// <summary>
        /// Three levels deep: this list, then the work, home and other lists of each entry, then
        /// the per-service lists of each PPWcxf_Field_IML3.
        /// </summary>
        public List<PPWcxf_Field_IM> m_IM = new List<PPWcxf_Field_IM>();
        /// <summary>
        /// Skype names sit in their own list, outside m_IM and its per-service lists.
        /// </summary>
        public List<string> m_SkypeList = new List<string>();
        public List<PPWcxf_Field_Address> m_Address = new List<PPWcxf_Field_Address>();
        public List<PPWcxf_Field_Date> m_Date = new List<PPWcxf_Field_Date>();
        /// <summary>
        /// A single date, unlike anniversaries and other dates, which are lists under m_Date.
        /// </summary>
        public PPWcxf_Field_DateType m_Birthday = new PPWcxf_Field_DateType();
        public List<string> m_GroupList = new List<string>();
        public List<string> m_NickNameList = new List<string>();
        public PPWcxf_Field_DateType m_CreateTime = new PPWcxf_Field_DateType();
        public PPWcxf_Field_DateType m_ModifiedTime = new PPWcxf_Field_DateType();
        /// <summary>
        /// Null until set; unlike most parts, the note is one string with no list around it.
        /// </summary>
        public string m_Note;
        public int m_RecogLang_Front;
        public int m_RecogLang_Back;
        public string m_UniqueID;
        /// <summary>
        /// Each image has its own size field, set apart from the array itself.
        /// </summary>
        public byte[] m_FrontImage;
        public int m_FrontImageSize;
        public byte[] m_BackImage;
        public int m_BackImageSize;
        public byte[] m_Photo;
        public int m_PhotoSize;
    }

    public class PPWcxf_Field_Name
    {
        public string m_Name_First;
        public string m_Name_Middle;
        public string m_Name_Last;
        public string m_Name_Full;
        public string m_Name_Prefix;
        public string m_Name_Suffix;
        public string m_Name_PhoneticFirst;
        public string m_Name_PhoneticMiddle;
        public string m_Name_PhoneticLast;
        public string m_Name_PhoneticFull;
    }

    public class PPWcxf_Field_Company
    {
        public string m_Company_Name;
        public string m_Company_Phonetic;
    }

    public class PPWcxf_Field_Phone
    {
        public List<string> m_Phone_Work = new List<string>();
        public List<string> m_Phone_Home = new List<string>();
        public List<string> m_Phone_Other = new List<string>();
        public List<string> m_Phone_Main = new List<string>();
        public List<string> m_Phone_Mobile = new List<string>();
        public List<string> m_Phone_iPhone = new List<string>();
        public List<string> m_Phone_Pager = new List<string>();
        public List<string> m_Phone_WorkFax = new List<string>();
        public List<string> m_Phone_HomeFax = new List<string>();
        public List<string> m_Phone_GoogleVoice = new List<string>();
    }

    public class PPWcxf_Field_Email
    {
        public List<string> m_Work = new List<string>();
        public List<string> m_Home = new List<string>();
        public List<string> m_Other = new List<string>();
    }

    public class PPWcxf_Field_URL
    {
        public List<string> m_Work = new List<string>();
        public List<string> m_Home = new List<string>();
        public List<string> m_Other = new List<string>();
        public List<string> m_Blog = new List<string>();
        public List<string> m_Profile = new List<string>();
        public List<string> m_HomePage = new List<string>();
    }

    public class PPWcxf_Field_IM
    {
        public List<PPWcxf_Field_IML3> m_Work = new List<PPWcxf_Field_IML3>();
        public List<PPWcxf_Field_IML3> m_Home = new List<PPWcxf_Field_IML3>();
        public List<PPWcxf_Field_IML3> m_Other = new List<PPWcxf_Field_IML3>();
    }

    public class PPWcxf_Field_IML3
    {
        public List<string> m_AIM = new List<string>();
        public List<string> m_GoogleTalk = new List<string>();
        public List<string> m_ICQ = new List<string>();
        public List<string> m_Jabber = new List<string>();
        public List<string> m_MSN = new List<string>();
        public List<string> m_QQ = new List<string>();
        public List<string> m_YahooMessenger = new List<string>();
    }

    public class PPWcxf_Field_Address
    {
        public List<PPWcxf_Field_AddressL3> m_Work = new List<PPWcxf_Field_AddressL3>();
        public List<PPWcxf_Field_AddressL3> m_Home = new List<PPWcxf_Field_AddressL3>();
        public List<PPWcxf_Field_AddressL3> m_Other = new List<PPWcxf_Field_AddressL3>();
    }

    public class PPWcxf_Field_AddressL3
    {
        public string m_Street;
        public string m_City;
        public string m_State;
        public string m_ZIP;
        public string m_Country;
        public string m_CountryCode;
        /// <summary>
        /// An int, so any number fits here; ADDR_FMT names the values 1 to 5 for address formats,
        /// and a cast to it carries this field across.
        /// </summary>
        public int m_Format;
    }

    public class PPWcxf_Field_Date
    {
        public List<PPWcxf_Field_DateType> m_Anniversary = new List<PPWcxf_Field_DateType>();
        public List<PPWcxf_Field_DateType> m_Other = new List<PPWcxf_Field_DateType>();
    }

    public class PPWcxf_Field_DateType
    {
        /// <summary>
        /// All six parts are plain ints with no range check, so a month of 13 or a day of 0 is
        /// stored as given.
        /// </summary>
        public int m_Year;
        public int m_Month;
        public int m_Day;
        public int m_Hour;
        public int m_Minute;
        public int m_Second;
    }
}
