/*
 * Tests the card model on its own, with no database. It covers how a field ID splits into a
 * category and an offset and which group then shows the field. It also covers how groups set,
 * replace and remove fields, how merging and categories treat duplicates, and what address objects
 * and the text export produce. GroupOf turns a group name, as WSField.GroupOf gives it, into the
 * card's group, so a single theory can check every group.
 */
using System;
using WSBKernel;
using Xunit;

public class KernelTests : DataFolderTest
{
    /// <summary>
    /// Any name not listed here, such as UserDefine, gives the UserDefine group.
    /// </summary>
    static WSFieldGroup GroupOf(WSCard aCard, string strGroup)
    {
        switch (strGroup)
        {
            case "Address": return aCard.Address;
            case "Phone": return aCard.Phone;
            case "EMail": return aCard.EMail;
            case "Web": return aCard.Web;
            case "Ims": return aCard.Ims;
            case "Date": return aCard.Date;
            case "NickName": return aCard.NickName;
            default: return aCard.UserDefine;
        }
    }

    /// <summary>
    /// Each case pairs a field ID with its category; in the last, the category is 784 itself, so
    /// the offset is 0 and the field lands in UserDefine.
    /// </summary>
    [Theory]
    [InlineData(128, WCFieldCateID.ADRW, "Address")]
    [InlineData(161, WCFieldCateID.ADRO, "Address")]
    [InlineData(191, WCFieldCateID.PHOW, "Phone")]
    [InlineData(272, WCFieldCateID.PHMA, "Phone")]
    [InlineData(305, WCFieldCateID.PHMO, "Phone")]
    [InlineData(497, WCFieldCateID.PHAS, "Phone")]
    [InlineData(353, WCFieldCateID.EMAILW, "EMail")]
    [InlineData(480, WCFieldCateID.U_HPG, "Web")]
    [InlineData(8528, WCFieldCateID.SKP, "Ims")]
    [InlineData(8336, WCFieldCateID.DANN, "Date")]
    [InlineData(8208, WCFieldCateID.WCFIELD_CATE_NICKNAME, "NickName")]
    [InlineData(784, (WCFieldCateID)784, "UserDefine")]
    public void FieldID_GivesCategoryAndGroup_AndTheGroupSeesTheFieldSetByID(int nID, WCFieldCateID nCate, string strGroup)
    {
        // The field is built from category plus offset, and the asserts check that both the full
        // ID and the category come back from it.
        WSField f = new WSField(nCate, nID - (int)nCate, "v");
        Assert.Equal((WCFieldID)nID, f.ID);
        Assert.Equal(nCate, f.GetCateID());
        Assert.Equal(strGroup, WSField.GroupOf(nCate));

        WSCard aCard = new WSCard(CARD_USE_FOR.CUR_NAMECARD);
        aCard.SetField(ref f);
        WSFieldGroup group = GroupOf(aCard, strGroup);
        Assert.Equal(1, group.Count);
        // Same rather than Equal: the group hands out the card's own field object, not a copy.
        Assert.Same(aCard[(WCFieldID)nID], group[0]);
    }

    [Fact]
    public void FieldsOutsideTheListedGroups_StayOutOfThem()
    {
        WSCard aCard = new WSCard(CARD_USE_FOR.CUR_NAMECARD);
        aCard.Note = "note";
        aCard.CorporationNum = new WSField(WCFieldID.WSFIELD1056, "123");
        // The note and the 1056 field belong to no listed group, so the group counts add up to
        // zero.
        Assert.Equal(0, aCard.Phone.Count + aCard.EMail.Count + aCard.Web.Count + aCard.Ims.Count + aCard.Address.Count
            + aCard.Date.Count + aCard.NickName.Count + aCard.UserDefine.Count);
        Assert.Equal("123", aCard.GetFieldString(WCFieldID.WSFIELD1056));
        // A field the card lacks reads as an empty string, not null.
        Assert.Equal("", aCard.GetFieldString(WCFieldID.WCF_TEL_HOME_NUMBER));
    }

    [Fact]
    public void SetFieldString_ReplacesTheFieldOfItsID_AndAnEmptyTextRemovesIt()
    {
        WSCard aCard = new WSCard(CARD_USE_FOR.CUR_NAMECARD);
        aCard.Phone.SetFieldString(WCFieldID.WSFIELD191, "off16");
        aCard.Phone.SetFieldString(WCFieldID.WSFIELD190, "off15");
        aCard.Phone.SetFieldString(WCFieldID.WSFIELD191, "aoff16");
        // Setting 191 a second time replaced it in place, so two fields remain and the replacement
        // stays at index 0.
        Assert.Equal(2, aCard.Phone.Count);
        Assert.Equal("aoff16", aCard.Phone[0].ToString());

        // Set through the card, a null text removes the field from the Phone group as well.
        aCard.SetFieldString(WCFieldID.WSFIELD191, null);
        Assert.Equal(1, aCard.Phone.Count);
        Assert.Null(aCard.Field(WCFieldID.WSFIELD191));
    }

    [Fact]
    public void GroupIndexer_AppendsAtCount_AndReplacesBelow()
    {
        WSCard aCard = new WSCard(CARD_USE_FOR.CUR_NAMECARD);
        aCard.Ims.SetFieldString(WCFieldID.WSFIELD8528, "skype");
        // With one field, index 1 equals Count and so appends; index 0 below replaces; index 3 is
        // past Count and throws.
        aCard.Ims[1] = new WSField(WCFieldID.WSFIELD8496, "msn");
        aCard.UserDefine.SetFieldString(WCFieldID.WSFIELD768, "hello");
        aCard.Ims[0] = new WSField(WCFieldID.WSFIELD8528, "skype2");

        Assert.Equal(2, aCard.Ims.Count);
        Assert.Equal("skype2", aCard.Ims[0].ToString());
        Assert.Equal("msn", aCard.Ims[1].ToString());
        // UserDefine keeps its own list, untouched by the Ims writes.
        Assert.Equal("hello", aCard.UserDefine[0].ToString());
        Assert.Throws<ArgumentOutOfRangeException>(() => aCard.Ims[3] = new WSField(WCFieldID.WSFIELD8496, "x"));
    }

    [Fact]
    public void MergeCard_AddsWhatTheCardLacks_AndKeepsItsOwnValues()
    {
        WSCard aCard = NewCard("alex", "smith");
        aCard.Phone.SetFieldString(WCFieldID.WSFIELD187, "off12");
        aCard.Phone.SetFieldString(WCFieldID.WSFIELD188, "off13");
        WSCard other = NewCard("alex", "smith");
        other.Name.AddEmpty();
        other.Name[1].FirstName = "xxxxx";
        other.Phone.SetFieldString(WCFieldID.WSFIELD188, "aoff13");
        other.Phone.SetFieldString(WCFieldID.WSFIELD184, "aoff9");
        other.Category.AddCate(null, "Friends");

        // Merging adds the second name (alex smith is already there), phone 184 and the category,
        // but 188 keeps this card's off13; a second merge adds nothing and returns false.
        Assert.True(aCard.MergeCard(other));
        Assert.Equal(2, aCard.Name.Count);
        Assert.Equal("off13", aCard.GetFieldString(WCFieldID.WSFIELD188));
        Assert.Equal("aoff9", aCard.GetFieldString(WCFieldID.WSFIELD184));
        Assert.Equal("Friends", aCard.Category[0].Name);
        Assert.False(aCard.MergeCard(other));
    }

    [Fact]
    public void AddressObject_OnlyForAddressFields_WithTheCountryFromItsKey()
    {
        WSField addr = new WSField(WCFieldID.WCF_HOME_ADDRESS_OBJECT);
        WXAddressObject obj = (WXAddressObject)addr.GetBinInfo();
        obj.Street = "1 Main St";
        obj.SetCountryCode(MLG_COUNTRYCODE.strID.TW);

        // The country code fills both the key cell and the country name, and ToString joins the
        // street and the country with a comma.
        Assert.Equal("TW", obj.GetCountryKeyCell(0).Key);
        Assert.Equal("Taiwan", obj.country);
        Assert.Equal("1 Main St, Taiwan", addr.ToString());
        // Fields that are not addresses, date fields included, have no address object.
        Assert.Null(new WSField(WCFieldID.WCF_TEL_HOME_NUMBER, "1").GetBinInfo());
        Assert.Null(new WSField(WCFieldID.WCF_BIRTHDATE_DATE).GetBinInfo());
    }

    [Fact]
    public void Categories_AreAddedOnceByIDOrByName()
    {
        // The card starts in category #SPEC:1 with no name; adding that ID again neither adds nor
        // renames it, and the second Friends is a duplicate, so two remain.
        WSCard aCard = new WSCard(CARD_USE_FOR.CUR_NAMECARD, "#SPEC:1", WCLabelID.CI_WC_SYS_WORK, CARD_STATUS.CS_NORMAL, CARD_SIDE_TYPE.CST_NONE, CARD_CREATE_TYPE.CT_IMPORT);
        aCard.Category.AddCate("#SPEC:1", "Search");
        aCard.Category.AddCate(null, "Friends");
        aCard.Category.AddCate(null, "Friends");
        Assert.Equal(2, aCard.Category.Count);
        Assert.Equal("", aCard.Category[0].Name);
        aCard.Category.RemoveAll();
        Assert.Equal(0, aCard.Category.Count);
    }

    [Fact]
    public void TextExport_WritesEachNameOrganizationFieldAndCategoryOfTheCard()
    {
        WSCard aCard = NewCard("Ann", "Lee");
        int n = aCard.Organization.AddEmpty();
        aCard.Organization[n].Company = "Acme";
        aCard.Organization[n].Position = "CEO";
        aCard.Phone.SetFieldString(WCFieldID.WCF_TEL_PHONE_MOBILE, "0900");
        aCard.EMail.SetFieldString(WCFieldID.WCF_EMAIL_ADDRESS_1, "ann@example.com");
        WSField addr = new WSField(WCFieldID.WCF_BUSINESS_ADDRESS_OBJECT);
        ((WXAddressObject)addr.GetBinInfo()).city = "Taipei";
        aCard.Address.Add(addr);
        aCard.Note = "met at fair";
        aCard.Category.AddCate(null, "Clients");

        // Lines run name, organization as company then position, each field, note, then
        // categories; newlines are normalized so the expected text matches on any platform.
        Assert.Equal("Name: Ann Lee\nOrganization: Acme, CEO\nPhone: 0900\nEMail: ann@example.com\nAddress: Taipei\nNote: met at fair\nCategory: Clients\n",
            aCard.ToText().Replace(Environment.NewLine, "\n"));
    }
}
