/*
 * Drives the Outlook contact bridge against a live Outlook session and the test data folder.
 * Single-contact tests write a card through WSAOutlookImp, read it back and check each field
 * survives. Sync runs one full pass, listing the contacts into WSyncAppCards and then reading and
 * writing a WSyncMap, so repeated calls show what a second pass still finds to do. The remaining
 * tests build WSyncMapItem objects by hand to pin down which Sync_Action each pair of side states
 * gets, including the newer-side rule when both sides changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Office.Interop.Outlook;
using WSBKernel;
using WSBSyncAPP;
using WSBSystem;
using Xunit;

public class OutlookTests : DataFolderTest
{
    AppSetting Setting
    {
        // Read on each access, so every test sees the same shared setting object that Init can
        // update.
        get { return Sys.GetSyncSetting().OutlookSetting; }
    }

    WSAOutlookImp InitOutlook()
    {
        WSAOutlookImp imp = new WSAOutlookImp();
        // The three setting fields are passed by ref, so Init can write the store, entry and
        // folder it resolved straight back into the shared setting.
        Assert.True(imp.Init(ref Setting.OLStoreID, ref Setting.OLEntryID, ref Setting.OLFolderName));
        return imp;
    }

    static List<ContactItem> Contacts()
    {
        return new Application().Session.Contacts;
    }

    static ContactItem AddContact(string strFirst)
    {
        // Saved at once so the contact has an EntryID that later tests can use.
        ContactItem ct = (ContactItem)new Items(new Application().Session).Add(null);
        ct.FirstName = strFirst;
        ct.Save();
        return ct;
    }

    /// <summary>
    /// One sync as WAOutlookSync runs it: Start reads the folder into WSyncAppCards, Synchronize writes.
    /// </summary>
    WSyncMap Sync()
    {
        WSAOutlookImp imp = InitOutlook();
        WSyncAppCards appCards = new WSyncAppCards();
        int nCount;
        imp.GetContactCount(out nCount);
        // A contact whose ID lookup fails is left out of appCards, so the map never sees it.
        for (int i = 0; i < nCount; i++)
        {
            WSyncAPPCard appCard = new WSyncAPPCard();
            if (imp.GetContactIDByIndex(i, out appCard.strAppID, out appCard.dtAppUpdateTime))
                appCards.AddCard(ref appCard);
        }
        WSyncMap map = ReadSync(appCards, Setting);
        // The same imp that listed the contacts applies the writes.
        WriteSync(map, ref imp, Setting);
        return map;
    }

    [Fact]
    public void CardSetIntoAContact_ReadsBackTheSame()
    {
        WSCard aCard = NewCard("Ann", "Lee");
        aCard.Name[0].MiddleName = "M";
        int n = aCard.Organization.AddEmpty();
        aCard.Organization[n].Company = "Acme";
        aCard.Organization[n].Department = "Sales";
        aCard.Organization[n].Position = "CEO";
        WSField addr = new WSField(WCFieldID.WCF_BUSINESS_ADDRESS_OBJECT);
        ((WXAddressObject)addr.GetBinInfo()).Street = "1 Main St";
        ((WXAddressObject)addr.GetBinInfo()).city = "Taipei";
        ((WXAddressObject)addr.GetBinInfo()).strCountry = "Taiwan";
        aCard.Address.Add(addr);
        aCard.SetFieldString(WCFieldID.WCF_TEL_BUSINESS_NUMBER, "02-1234");
        aCard.SetFieldString(WCFieldID.WCF_TEL_PHONE_MOBILE, "0900");
        aCard.SetFieldString(WCFieldID.WCF_TEL_HOME_FAX, "02-9999");
        aCard.SetFieldString(WCFieldID.WCF_EMAIL_ADDRESS_2, "ann@example.com");
        aCard.SetFieldString(WCFieldID.WCF_WEB_PAGE, "www.example.com");
        aCard.Note = "met at fair";
        aCard.Category.AddCate(null, "Clients");
        aCard.Category.AddCate(null, "Friends");
        WSField birth = new WSField(WCFieldID.WCF_BIRTHDATE_DATE);
        birth.SetValue(new DateTime(1980, 5, 17));
        aCard.SetField(ref birth);
        aCard.Front_Pic = "front.jpg";

        WSAOutlookImp imp = InitOutlook();
        string strID;
        Assert.True(imp.CreateContact(out strID));
        DateTime dtUpdate = new DateTime();
        Assert.True(imp.SetContactByCard(strID, aCard, ref dtUpdate));
        // A second write from a fresh imp must also succeed, and the single attachment checked
        // below shows that rewriting the same picture does not add a second one.
        Assert.True(InitOutlook().SetContactByCard(strID, aCard, ref dtUpdate));
        // The time handed back through dtUpdate must equal the contact's own last-modified time,
        // since sync compares these times later.
        Assert.Equal(Contacts()[0].LastModificationTime, dtUpdate);
        Assert.Equal("front.jpg", Assert.Single(Contacts()[0].AttachmentList).Source);

        WSCard back = new WSCard(CARD_USE_FOR.CUF_FOR_OUTLOOK);
        Assert.True(InitOutlook().GetContactByCard(strID, ref back));
        Assert.Equal(aCard.Name[0].ToString(), back.Name[0].ToString());
        Assert.Equal(aCard.Organization[0].ToString(), back.Organization[0].ToString());
        // The address comes back as one string, with street, city and country joined by a comma
        // and a space.
        Assert.Equal("1 Main St, Taipei, Taiwan", back.GetFieldString(WCFieldID.WCF_BUSINESS_ADDRESS_OBJECT));
        foreach (WCFieldID nID in new[] { WCFieldID.WCF_TEL_BUSINESS_NUMBER, WCFieldID.WCF_TEL_PHONE_MOBILE, WCFieldID.WCF_TEL_HOME_FAX,
            WCFieldID.WCF_EMAIL_ADDRESS_2, WCFieldID.WCF_WEB_PAGE, WCFieldID.WCF_NOTES })
            Assert.Equal(aCard.GetFieldString(nID), back.GetFieldString(nID));
        Assert.Equal(new[] { "Clients", "Friends" }, new[] { back.Category[0].Name, back.Category[1].Name });
        Assert.Equal(new DateTime(1980, 5, 17), back.GetField(WCFieldID.WCF_BIRTHDATE_DATE).ToDateTimeValue());
        Assert.Equal("Outlook.json", Setting.OLStoreID);
    }

    [Fact]
    public void ContactGoneBeforeTheWrite_IsNeitherSetNorCopiedIntoACard()
    {
        string strID = AddContact("Xena").EntryID;
        WSAOutlookImp imp = InitOutlook();
        // The contact is deleted through imp, so both later calls find no contact for this ID.
        Assert.True(imp.DeleteContact(strID));
        DateTime dtUpdate = new DateTime();
        Assert.False(imp.SetContactByCard(strID, NewCard("Ann", "Lee"), ref dtUpdate));
        WSyncMapItem item = new WSyncMapItem { AppCard = new WSyncAPPCard { strAppID = strID } };
        item.AppWMC.strID = strID;
        // Copying the missing contact into a card must fail and store nothing under the current
        // label.
        Assert.False(item.AddWC(ref imp, Setting.CurrTargetLabel));
        Assert.Empty(CardsOfLabel());
    }

    [Fact]
    public void ContactCategories_SeparatedByCommaAndSpace_ReadAsTheirNames()
    {
        ContactItem ct = AddContact("Xena");
        ct.Categories = "Clients, Friends";
        ct.Save();
        WSCard back = new WSCard(CARD_USE_FOR.CUF_FOR_OUTLOOK);
        Assert.True(InitOutlook().GetContactByCard(ct.EntryID, ref back));
        Assert.Equal(new[] { "Clients", "Friends" }, new[] { back.Category[0].Name, back.Category[1].Name });
    }

    /// <summary>
    /// This stub reads back and fills nothing: GetContactByCard and SetContactByCard always fail,
    /// while CreateContact records the ID "new" and DeleteContact removes it.
    /// </summary>
    class AppThatCantFillContacts : WSASyncInterface
    {
        public List<string> Contacts = new List<string>();
        public bool OpenContactByID(string strID) { return true; }
        public bool GetContactByCard(string strID, ref WSCard rCard) { return false; }
        public bool CreateContact(out string strTempID) { Contacts.Add(strTempID = "new"); return true; }
        public bool SetContactByCard(string strID, WSCard rCard, ref DateTime daUpdateTime) { return false; }
        public bool DeleteContact(string strID) { return Contacts.Remove(strID); }
    }

    [Fact]
    public void ContactThatCantBeFilled_IsRemovedAgain()
    {
        WSyncMapItem item = new WSyncMapItem { WCCard = new WSyncCard(NewCard("Ann", "Lee")) };
        AppThatCantFillContacts app = new AppThatCantFillContacts();
        // AddAP creates the contact and then fails to fill it, so the empty list shows the new
        // contact was deleted again.
        Assert.False(item.AddAP(ref app));
        Assert.Empty(app.Contacts);
    }

    [Fact]
    public void MalformedMapFile_IsNotLoaded_AndIsLeftClosed()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Setting.SyncMapFile));
        File.WriteAllText(Setting.SyncMapFile, "no map");
        Assert.False(new WSyncMap().LoadFromFile(Setting.SyncMapFile));
        // Opening with FileShare.None throws if any handle is still open, so this line checks that
        // the failed load closed the file.
        File.Open(Setting.SyncMapFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
    }

    [Fact]
    public void Sync_AddsNewEntriesBothWays_ThenCarriesEditsAndDeletionsOver()
    {
        WSCard cardA = StoreCard("Ann", "Card");
        WSCard cardB = StoreCard("Bob", "Card");
        ContactItem ctX = AddContact("Xena");
        ContactItem ctY = AddContact("Yuri");

        // The first pass adds two entries each way, so both sides end with four, and a second pass
        // straight after has nothing left to do.
        AssertCounts(Sync(), 2, 2, 0, 0, 0, 0);
        Assert.Equal(4, Contacts().Count);
        Assert.Equal(4, CardsOfLabel().Count);
        Assert.False(Sync().IsNeedAction());

        // One edit and one deletion are made on each side, so the next pass should report one of
        // each kind below.
        cardA.SetFieldString(WCFieldID.WCF_TEL_PHONE_MOBILE, "0911");
        Assert.True(Sys.GetDB().SetCard(DBID, cardA).Success);
        Assert.True(Sys.GetDB().DeleteCard(DBID, cardB).Success);
        ContactItem x = Contacts().Find(c => c.FirstName == "Xena");
        x.JobTitle = "Pilot";
        x.Save();
        Contacts().Find(c => c.FirstName == "Yuri").Delete();

        AssertCounts(Sync(), 0, 0, 1, 1, 1, 1);
        Assert.Equal("0911", Contacts().Find(c => c.FirstName == "Ann").MobileTelephoneNumber);
        Assert.Null(Contacts().Find(c => c.FirstName == "Bob"));
        List<WSCard> cards = CardsOfLabel();
        // Bob's card is gone and Yuri's deletion removed his card, so only Ann and the edited Xena
        // remain.
        Assert.Equal(new[] { "Ann", "Xena" }, cards.ConvertAll(c => c.Name[0].FirstName));
        Assert.Equal("Pilot", cards[1].Organization[0].Position);
        Assert.False(Sync().IsNeedAction());
    }

    /// <summary>
    /// CAS_DELETED is modelled as a side that still has a mapped ID but no card, and CAS_NOCARD as
    /// a side with neither. Any other status becomes a card carrying that status.
    /// </summary>
    static WSyncMapItem Item(Card_ACTION_STATUS nApp, Card_ACTION_STATUS nWC)
    {
        WSyncMapItem item = new WSyncMapItem();
        if (nApp == Card_ACTION_STATUS.CAS_DELETED)
            item.AppWMC.strID = "contact";
        else if (nApp != Card_ACTION_STATUS.CAS_NOCARD)
            item.AppCard = new WSyncAPPCard { m_cas = nApp };
        if (nWC == Card_ACTION_STATUS.CAS_DELETED)
            item.WorldcardWMC.strID = "card";
        else if (nWC != Card_ACTION_STATUS.CAS_NOCARD)
            item.WCCard = new WSyncCard(null) { m_cas = nWC };
        return item;
    }

    [Theory]
    [InlineData(Card_ACTION_STATUS.CAS_DELETED, Card_ACTION_STATUS.CAS_DELETED, Sync_Action.SA_NOCHANGE)]
    [InlineData(Card_ACTION_STATUS.CAS_DELETED, Card_ACTION_STATUS.CAS_MODIFY, Sync_Action.SA_DELETE_WC)]
    [InlineData(Card_ACTION_STATUS.CAS_DELETED, Card_ACTION_STATUS.CAS_NOCHANGE, Sync_Action.SA_DELETE_WC)]
    [InlineData(Card_ACTION_STATUS.CAS_DELETED, Card_ACTION_STATUS.CAS_NOCARD, Sync_Action.SA_NOCHANGE)]
    [InlineData(Card_ACTION_STATUS.CAS_MODIFY, Card_ACTION_STATUS.CAS_DELETED, Sync_Action.SA_DELETE_AP)]
    [InlineData(Card_ACTION_STATUS.CAS_MODIFY, Card_ACTION_STATUS.CAS_NOCHANGE, Sync_Action.SA_MODIFY_WC)]
    [InlineData(Card_ACTION_STATUS.CAS_MODIFY, Card_ACTION_STATUS.CAS_NOCARD, Sync_Action.SA_NOCHANGE)]
    [InlineData(Card_ACTION_STATUS.CAS_NEW, Card_ACTION_STATUS.CAS_NOCARD, Sync_Action.SA_ADD_WC)]
    [InlineData(Card_ACTION_STATUS.CAS_NEW, Card_ACTION_STATUS.CAS_NEW, Sync_Action.SA_NOCHANGE)]
    [InlineData(Card_ACTION_STATUS.CAS_NOCARD, Card_ACTION_STATUS.CAS_NEW, Sync_Action.SA_ADD_AP)]
    [InlineData(Card_ACTION_STATUS.CAS_NOCARD, Card_ACTION_STATUS.CAS_NOCARD, Sync_Action.SA_NOCHANGE)]
    [InlineData(Card_ACTION_STATUS.CAS_NOCHANGE, Card_ACTION_STATUS.CAS_DELETED, Sync_Action.SA_DELETE_AP)]
    [InlineData(Card_ACTION_STATUS.CAS_NOCHANGE, Card_ACTION_STATUS.CAS_MODIFY, Sync_Action.SA_MODIFY_AP)]
    [InlineData(Card_ACTION_STATUS.CAS_NOCHANGE, Card_ACTION_STATUS.CAS_NOCHANGE, Sync_Action.SA_NOCHANGE)]
    public void MapCards_DecidesEachItemsAction(Card_ACTION_STATUS nApp, Card_ACTION_STATUS nWC, Sync_Action nExpected)
    {
        WSyncMap map = new WSyncMap();
        WSyncMapItem item = Item(nApp, nWC);
        map.Add(ref item);
        // MapCards sets each item's action and CalculateAMD runs after it, in this order, before
        // the action is read.
        map.MapCards();
        map.CalculateAMD();
        Assert.Equal(nExpected, item.m_SyncAction);
        // The map needs action exactly when this item got anything other than SA_NOCHANGE.
        Assert.Equal(nExpected != Sync_Action.SA_NOCHANGE, map.IsNeedAction());
    }

    [Fact]
    public void MapCards_EditedOnBothSides_TheNewerSideWins()
    {
        WSyncMap map = new WSyncMap();
        WSyncMapItem cardNewer = Item(Card_ACTION_STATUS.CAS_MODIFY, Card_ACTION_STATUS.CAS_MODIFY);
        // Here the card side (February) is newer than the contact (January), so the card is copied
        // to Outlook: SA_MODIFY_AP.
        cardNewer.WorldcardWMC.dtLastModifyTime = new DateTime(2026, 2, 1);
        cardNewer.AppWMC.dtLastModifyTime = new DateTime(2026, 1, 1);
        WSyncMapItem contactNewer = Item(Card_ACTION_STATUS.CAS_MODIFY, Card_ACTION_STATUS.CAS_MODIFY);
        // The contact is dated February, while the card side keeps the default DateTime, so the
        // contact wins: SA_MODIFY_WC.
        contactNewer.AppWMC.dtLastModifyTime = new DateTime(2026, 2, 1);
        map.Add(ref cardNewer);
        map.Add(ref contactNewer);
        map.MapCards();
        Assert.Equal(Sync_Action.SA_MODIFY_AP, cardNewer.m_SyncAction);
        Assert.Equal(Sync_Action.SA_MODIFY_WC, contactNewer.m_SyncAction);
    }
}
