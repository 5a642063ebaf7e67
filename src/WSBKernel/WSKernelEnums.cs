/*
 * Integer IDs for the card kernel. Field category and field IDs share one numbering: a category is
 * a multiple of 16 and its fields add an index, so WCF_TEL_BUSINESS2_NUMBER 177 is the second
 * field of PHOW 176 and WCF_EMAIL_ADDRESS_3 354 the third of EMAILW 352; clearing the low four
 * bits of a field ID gives its category. Many enums give one value several names: Enum.Parse of
 * any alias yields the same value, while ToString of such a value returns one of them with no
 * fixed choice.
 */
using System;

namespace WSBKernel
{
    /// <summary>
    /// Field categories. A category ID is a multiple of 16; its fields are the category ID plus
    /// their index in it. Several names stand for one value where callers spell it differently.
    /// </summary>
    public enum WCFieldCateID
    {
        WSFC_NAME = 32,

        ADRW = 128, WCFIELD_CATE_ADDR_BUSINESS = 128,
        ADRH = 144, WCFIELD_CATE_ADDR_HOME = 144,
        ADRO = 160, WCFIELD_CATE_ADDR_OTHER = 160,

        PHOW = 176, WCFIELD_CATE_PHONE_BUSINESS = 176, WSFC_PHONE = 176,
        PHOH = 192, WCFIELD_CATE_PHONE_HOME = 192,
        PHOO = 208, WCFIELD_CATE_PHONE_OTHER = 208,
        PHPE = 224, WCFIELD_CATE_PHONE_PAGER = 224,
        FXW = 240, WCFIELD_CATE_PHONE_WORK_FAX = 240,
        FXH = 256, WCFIELD_CATE_PHONE_HOME_FAX = 256,
        PHMA = 272, WCFIELD_CATE_PHONE_COMPANY = 272,
        IPHN = 288, WCFIELD_CATE_PHONE_IPHONE = 288,
        PHMO = 304, WCFIELD_CATE_PHONE_MOBILE = 304,
        GVO = 320, WCFIELD_CATE_PHONE_GOOGLEVOICE = 320,
        RADIO = 336,

        EMAILW = 352, WCFIELD_CATE_EMAIL_WORK = 352,
        EMAILH = 368, WCFIELD_CATE_EMAIL_HOME = 368,
        EMAILO = 384, WCFIELD_CATE_EMAIL_OTHER = 384,

        WEBW = 400, WCFIELD_CATE_WEB_BUSINESS = 400,
        WEBH = 416, WCFIELD_CATE_WEB_HOME = 416,
        WEBO = 432, WCFIELD_CATE_WEB_OTHER = 432,
        BLG = 448, WCFIELD_CATE_WEB_BLOG = 448,
        PFL = 464, WCFIELD_CATE_WEB_PROFILE = 464,
        U_HPG = 480, WCFIELD_CATE_WEB_HOMEPAGE = 480,

        PHAS = 496,
        TYY = 512,

        /// <summary>
        /// The nickname, date and IM categories sit above 8192, apart from the phone, mail and web
        /// range below 512.
        /// </summary>
        WCFIELD_CATE_NICKNAME = 8208,

        DBIRTH = 8320, WCFIELD_CATE_DATE_BIRTHDAY = 8320,
        DANN = 8336, WCFIELD_CATE_DATE_ANNIVERSARY = 8336,
        DTO = 8352, WCFIELD_CATE_DATE_OTHER = 8352,

        AIM = 8448, WCFIELD_CATE_IM_AIM = 8448,
        GMS = 8464, WCFIELD_CATE_IM_GTALK = 8464,
        YMS = 8480, WCFIELD_CATE_IM_YAHOO = 8480,
        MSN = 8496, WCFIELD_CATE_IM_MSN = 8496,
        QQ = 8512, WCFIELD_CATE_IM_QQ = 8512,
        SKP = 8528, WCFIELD_CATE_IM_SKYPE = 8528,
        ICQ = 8544, WCFIELD_CATE_IM_ICQ = 8544,
        JID = 8560, WCFIELD_CATE_IM_JABBER = 8560
    }

    /// <summary>
    /// Field IDs: WSFIELDn is the field whose ID is n; the other names are the fields they describe.
    /// </summary>
    public enum WCFieldID
    {
        /// <summary>
        /// Only these values are named; other field IDs can still be cast to this type from their
        /// numbers.
        /// </summary>
        WSFIELD32 = 32,

        WSFIELD128 = 128, WCF_BUSINESS_ADDRESS_OBJECT = 128,
        WCF_HOME_ADDRESS_OBJECT = 144,
        WCF_OTHER_ADDRESS_OBJECT = 160,

        WSFIELD176 = 176, WCF_TEL_BUSINESS_NUMBER = 176,
        WSFIELD177 = 177, WCF_TEL_BUSINESS2_NUMBER = 177,
        WSFIELD178 = 178, WSFIELD179 = 179, WSFIELD180 = 180, WSFIELD181 = 181,
        WSFIELD182 = 182, WSFIELD183 = 183, WSFIELD184 = 184, WSFIELD185 = 185,
        WSFIELD186 = 186, WSFIELD187 = 187, WSFIELD188 = 188, WSFIELD189 = 189,
        WSFIELD190 = 190, WSFIELD191 = 191,
        WCF_TEL_HOME_NUMBER = 192,
        WCF_TEL_HOME2_NUMBER = 193,
        WCF_TEL_OTHER_NUMBER = 208,
        WCF_TEL_PHONE_PAGER = 224,
        WCF_TEL_BUSINESS_FAX = 240,
        WCF_TEL_HOME_FAX = 256,
        WSFIELD272 = 272, WCF_TEL_COMPANY_NUMBER = 272,
        WSFIELD304 = 304, WCF_TEL_PHONE_MOBILE = 304,
        WSFIELD305 = 305,

        WSFIELD352 = 352, WCF_EMAIL_ADDRESS_1 = 352,
        WCF_EMAIL_ADDRESS_2 = 353,
        WCF_EMAIL_ADDRESS_3 = 354,

        WSFIELD400 = 400, WCF_HOMEPAGE_ADDRESS_BUSINESS = 400,
        WCF_HOMEPAGE_ADDRESS_PERSONAL = 416,
        WCF_WEB_PAGE = 480,

        WSFIELD768 = 768,
        WSFIELD784 = 784,
        WSFIELD1056 = 1056,
        WCF_NOTES = 1072,

        WSFIELD8208 = 8208, WCF_NICKNAME = 8208,

        WSFIELD8320 = 8320, WCF_BIRTHDATE_DATE = 8320,
        WCF_ANNIVERSARY_DATE = 8336,
        /// <summary>
        /// These two fall in the 16-block after DTO at 8352, created at its first index and
        /// modified at its second.
        /// </summary>
        WCFIELD_DATE_CREATED = 8368,
        WCFIELD_DATE_MODIFIED = 8369, WCF_LASTMODIFYTIME = 8369,

        WSFIELD8496 = 8496,
        WSFIELD8528 = 8528
    }

    public enum CARD_USE_FOR
    {
        /// <summary>
        /// Zero, the default of this enum, reads as CUR_NAMECARD and its aliases when a field of
        /// this type is left unset.
        /// </summary>
        CUR_NAMECARD = 0, CUF_FOR_WORLDCARD = 0, CARD_USE_FOR_SKYBUSINESSCARD = 0,
        CUF_FOR_OUTLOOK = 1, UF_SHORT = 1
    }

    public enum CARD_STATUS
    {
        CS_NORMAL = 0, CARD_STATUS_VERIFIED = 0,
        CS_EDIT = 1, CARD_STATUS_UNVERIFIED = 1,
        CS_UPDATE = 2
    }

    public enum CARD_SIDE_TYPE
    {
        CST_NONE = 0,
        CST_SINGLE = 1, CST_FRONT = 1, CARD_SIDE_TYPE_BUSSINESSCARD = 1
    }

    public enum CARD_CREATE_TYPE
    {
        CCT_SCANNED = 0,
        CT_IMPORT = 1, CARD_CREATE_TYPE_IMPORT = 1
    }

    /// <summary>
    /// Recognition languages, by code page.
    /// </summary>
    public enum WRECOG_CharSet
    {
        /// <summary>
        /// Values are Windows code pages: 932 for Japanese, 949 for Korean, 28592 for ISO 8859-2.
        /// </summary>
        RCS_CHARSET_932_JAPAN = 932,
        RCS_CHARSET_949_KOREAN = 949,
        RCS_CHARSET_ISO8859_2 = 28592
    }

    /// <summary>
    /// The product's contact labels.
    /// </summary>
    public enum WCLabelID
    {
        /// <summary>
        /// With label 1, WCSpecCategory.GetRoot gives 0x10000 + 1, or 65537.
        /// </summary>
        CI_WC_SYS_WORK = 1
    }

    /// <summary>
    /// Special categories. The root category of each label is computed by WCSpecCategory.GetRoot.
    /// </summary>
    public enum WCSpecCate : ulong
    {
        /// <summary>
        /// Root values from 0x10000 up come from GetRoot and have no names here.
        /// </summary>
        SEARCHDB = 1
    }

    /// <summary>
    /// Address formats; the values are those a WCXF file holds.
    /// </summary>
    public enum ADDR_FMT
    {
        /// <summary>
        /// No member has 0, so a new WXAddressObject, whose Fmt starts at the default, holds a
        /// value no name here carries.
        /// </summary>
        European = 1,
        Thai = 2,
        North_America = 3, ADDR_FMT_TW = 3, AF_STATE_ZIP_COUNTRY = 3,
        Chinese = 4, ADDR_FMT_JP = 4,
        Japanese = 5, ADDR_FMT_KR = 5
    }

    public enum SHARE_GROUP
    {
        /// <summary>
        /// The only member is 0, also the default.
        /// </summary>
        SG_ADDRESSBOOK
    }

    public enum AddrID
    {
        Addr_Line_1
    }
}
