/*
 * Checks the system layer around the data folder. Values set through the current project or the
 * sync settings must come back from a fresh WSSystem.Open of the same folder. Other tests cover
 * how the sync wizard lists applications for each function and remembers the last one, how data
 * range items compare, and how images become stored cards. They also check that the card-inserted
 * event reaches its subscribers, how exported image files are named, and that a card survives
 * merging and a binary round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using WCSQLDB;
using WSBKernel;
using WSBSync;
using WSBSystem;
using Xunit;

public class SystemTests : DataFolderTest
{
    [Fact]
    public void Start_ReopensTheDataFolder_AndFillsTheCollectionWithTheCurrentLabelsCards()
    {
        StoreCard("Ann", "Lee");
        // A card stored under label 2 must stay out of the current label's collection.
        StoreCard("Bob", "Elsewhere", (WCLabelID)2);
        Sys.GetSyncSetting().OutlookSetting.OLFolderName = "Clients";
        ((DataExchangeUserSetting)Sys.GetSyncSetting().GoogleSetting).ID = "ann@example.com";
        // Each setting is saved to its file so the reopened system below reads these values from
        // disk.
        for (int i = 0; i < Sys.GetSyncSetting().Count; i++)
            Sys.GetSyncSetting().GetByIdx(i).SaveToFile();
        Guid dbid = DBID;

        WSSystem sys = WSSystem.Open(m_Folder);
        CardCollection coll = sys.GetGlobalObj().CardCollection;
        // Refresh loads the cards before they are read from the collection.
        coll.Refresh();
        List<WSCard> cards = null;
        coll.GetCollectionCards(ref cards);
        Assert.Equal("Ann Lee", Assert.Single(cards).Tag);
        Assert.Equal(1, coll.GetCount());
        // A freshly opened collection has no selected cards.
        Assert.Empty(coll.GetSelectCards());
        Assert.Equal(dbid, sys.GetCurrProject().DBID);
        Assert.Equal("Clients", sys.GetSyncSetting().OutlookSetting.OLFolderName);
        Assert.Equal("ann@example.com", ((DataExchangeUserSetting)sys.GetSyncSetting().GoogleSetting).ID);
    }

    [Fact]
    public void Settings_AreWrittenAtOnceAndReadBack_AndTheRecognitionLanguageDefaultsToTheKernelsFirst()
    {
        string strValue;
        Sys.GetCurrProject().GetSettingValue("Sync.setting", "ExportText", "IsOpenFolderAfterExport", out strValue);
        // A key that was never set reads back as null.
        Assert.Null(strValue);
        Assert.Equal(Sys.GetKernelSet()[0].uID, Sys.GetCurrProject().LangFront);

        Sys.GetCurrProject().SetSettingValue("Sync.setting", "ExportText", "IsOpenFolderAfterExport", "True");
        Sys.GetCurrProject().SetSettingValue("Sync.setting", "OLImport", "OLEntryID", "Contacts");
        Sys.GetCurrProject().LangFront = WRECOG_CharSet.RCS_CHARSET_949_KOREAN;

        // There is no explicit save between these setters and the reopen, so each SetSettingValue
        // and LangFront assignment must reach disk as soon as it is made.
        WSProject project = WSSystem.Open(m_Folder).GetCurrProject();
        project.GetSettingValue("Sync.setting", "ExportText", "IsOpenFolderAfterExport", out strValue);
        Assert.Equal("True", strValue);
        project.GetSettingValue("Sync.setting", "OLImport", "OLEntryID", out strValue);
        Assert.Equal("Contacts", strValue);
        Assert.Equal(WRECOG_CharSet.RCS_CHARSET_949_KOREAN, project.LangFront);
    }

    [Fact]
    public void Wizard_ListsTheApplicationsOfEachFunction_AndRemembersTheLastOne()
    {
        AppSettingGroup group = Sys.GetSyncSetting();
        var imports = new List<string>();
        var exports = new List<string>();
        for (int i = 0; i < group.Count; i++)
        {
            if (group.GetByIdx(i).IsSupportFunc(SNSupportFunc.SYNC_Function_ImpPIM))
                imports.Add(group.GetByIdx(i).ToString());
            if (group.GetByIdx(i).IsSupportFunc(SNSupportFunc.SYNC_Function_ExpFooter))
                exports.Add(group.GetByIdx(i).ToString());
        }
        // Text File only appears in the export list, because it supports export but not import.
        Assert.Equal(new[] { "Microsoft Outlook", "Card Images", "WCXF File" }, imports);
        Assert.Equal(new[] { "Microsoft Outlook", "Card Images", "WCXF File", "Text File" }, exports);
        Assert.True(group.OutlookSetting.IsSupportTargetLabel(Sys.GetProduct().GetAllProductByIdx(0)));

        // The last chosen application is stored under the function's enum name as the key, and the
        // APPID name as the value.
        Sys.GetCurrProject().SetSettingValue("Sync.setting", "LastSelectAP", SNSupportFunc.SYNC_Function_ExpFooter.ToString(), APPID.Internet.ToString());
        string strAP;
        Sys.GetCurrProject().GetSettingValue("Sync.setting", "LastSelectAP", SNSupportFunc.SYNC_Function_ExpFooter.ToString(), out strAP);
        Assert.Equal(APPID.Internet, (APPID)Enum.Parse(typeof(APPID), strAP));
        // Remembering a choice for export leaves the import function's entry unset.
        Sys.GetCurrProject().GetSettingValue("Sync.setting", "LastSelectAP", SNSupportFunc.SYNC_Function_ImpPIM.ToString(), out strAP);
        Assert.Null(strAP);
    }

    [Fact]
    public void DataRangeItems_AreEqualByKind_AndLabelsByLabel()
    {
        XDataRangeItem label1 = new XDataRangeItem { ItemID = UI_DataRange.UIDR_Label, nLabelID = WCLabelID.CI_WC_SYS_WORK };
        XDataRangeItem label1Too = new XDataRangeItem { ItemID = UI_DataRange.UIDR_Label, nLabelID = WCLabelID.CI_WC_SYS_WORK };
        XDataRangeItem label2 = new XDataRangeItem { ItemID = UI_DataRange.UIDR_Label, nLabelID = (WCLabelID)2 };
        XDataRangeItem inView = new XDataRangeItem { ItemID = UI_DataRange.UIDR_InView, nLabelID = WCLabelID.CI_WC_SYS_WORK };
        // A label item compares by both kind and nLabelID. Other kinds compare by kind alone, so
        // inView equals inViewToo even though their nLabelID differs.
        XDataRangeItem inViewToo = new XDataRangeItem { ItemID = UI_DataRange.UIDR_InView };

        Assert.True(label1 == label1Too);
        Assert.True(label1 != label2);
        Assert.True(inView == inViewToo);
        Assert.True(label1 != inView);
        Assert.True(label1 != null);
        // Two null operands are equal, so != is false.
        Assert.False(null != (XDataRangeItem)null);
        Assert.Equal("Selected Record", new XDataRangeItem().ToString());
    }

    /// <summary>
    /// Runs one recognition and returns the event that announces it, with the handler subscribed
    /// before the call so the event cannot be missed.
    /// </summary>
    CardEventArgs Recognize(XRecogParam param)
    {
        CardEventArgs got = null;
        var done = new ManualResetEventSlim();
        Sys.GetEvent().OnCardInserted += (sender, e) => { got = e; done.Set(); };
        ulong nRecogID = Sys.AutoRecogCardtoDB(param);
        // The returned ID is also written into param.RecogID.
        Assert.Equal(nRecogID, param.RecogID);
        // The event is awaited for up to 5000 ms, and its ulRecogID ties it to this particular
        // call.
        Assert.True(done.Wait(5000));
        Assert.Equal(nRecogID, got.ulRecogID);
        return got;
    }

    [Fact]
    public void ImageImport_StoresEachImageAsACard_AndAnnouncesIt()
    {
        CardCollection coll = Sys.GetGlobalObj().CardCollection;
        string strImage = Path.Combine(m_Folder, "card.jpg");
        File.WriteAllBytes(strImage, new byte[] { 0xFF, 0xD8, 1, 2 });

        CardEventArgs e = Recognize(new XRecogParam { FrontFile = strImage, FrontCharset = WRECOG_CharSet.RCS_CHARSET_949_KOREAN,
            LabelID = coll.GetCurrentLabel(), CateID = coll.GetCurrentAddCategoryID() });
        WSCard aCard = Assert.Single(e.rCardList);
        WSCard stored = Assert.Single(CardsOfLabel());
        Assert.Equal(aCard.CardID, stored.CardID);
        Assert.Equal(WRECOG_CharSet.RCS_CHARSET_949_KOREAN, stored.FrontRecogCharSet);
        Assert.Equal(coll.GetCurrentAddCategoryID(), stored.Category[0].ID);
        // The stored card points at its own copy of the image, at a different path but with the
        // same bytes.
        Assert.NotEqual(strImage, stored.Front_Pic);
        Assert.Equal(File.ReadAllBytes(strImage), File.ReadAllBytes(stored.Front_Pic));

        // A missing image still raises the event, but with an empty card list, and nothing new is
        // stored.
        e = Recognize(new XRecogParam { FrontFile = Path.Combine(m_Folder, "missing.jpg"), LabelID = coll.GetCurrentLabel() });
        Assert.Empty(e.rCardList);
        Assert.Single(CardsOfLabel());
    }

    [Fact]
    public void ImageExport_NamesEachSideBySequenceAndName_WithRetriesAndNoName()
    {
        StoreCard("Ann", "Lee");
        WSCard named = CardsOfLabel()[0];
        WSCard unnamed = new WSCard(CARD_USE_FOR.CUR_NAMECARD);
        Assert.True(Sys.GetDB().AddCard(DBID, unnamed).Success);

        // The name is built as sequence, padded to SeqDigits, then F or B for the side, an
        // underscore, the card name and .jpg: for Seq 7 with 3 digits this gives 007F_Ann Lee.jpg.
        EXportImageCard front = new EXportImageCard { Seq = 7, SeqDigits = 3, FrontSide = true, Card = named };
        Assert.Equal("007F_Ann Lee.jpg", front.FileName);
        // A retry number is put in brackets before the extension.
        Assert.Equal("007F_Ann Lee(2).jpg", front.GetFileNameAddSeq(2));
        Assert.Equal("7B_Ann Lee.jpg", new EXportImageCard { Seq = 7, SeqDigits = 0, FrontSide = false, Card = named }.FileName);
        // Padding never cuts digits (12 with 1 digit stays 12), and a card with no name uses
        // NoName.
        Assert.Equal("12B_NoName.jpg", new EXportImageCard { Seq = 12, SeqDigits = 1, FrontSide = false, Card = unnamed }.FileName);
        // With no card the name is empty.
        Assert.Equal("", new EXportImageCard { Seq = 1, FrontSide = true }.FileName);
    }

    [Fact]
    public void GoogleTestButton_StoresMergesClonesAndAnnouncesItsSampleCard()
    {
        WSCard sample = new WSCard(CARD_USE_FOR.CUR_NAMECARD, WCSpecCategory.ToSpecString(WCSpecCate.SEARCHDB),
            WCLabelID.CI_WC_SYS_WORK, CARD_STATUS.CS_UPDATE, CARD_SIDE_TYPE.CST_SINGLE, CARD_CREATE_TYPE.CCT_SCANNED);
        int n = sample.Name.AddEmpty();
        sample.Name[n].FirstName = "alexddd";
        sample.Phone.SetFieldString(WCFieldID.WSFIELD176, "241241234");
        WSField addr = new WSField(WCFieldID.WSFIELD128);
        ((WXAddressObject)addr.GetBinInfo()).SetCountryKey(((WXAddressObject)addr.GetBinInfo()).GetCountryKeyCell(0).Key);
        sample.Address.Add(addr);
        sample.CorporationNum = new WSField(WCFieldID.WSFIELD1056, "ddd");
        sample.PackExtraInfo();
        WSField date = new WSField(WCFieldID.WSFIELD8320);
        date.SetValue(DateTime.Now);
        sample.SetField(ref date);
        Assert.True(Sys.GetDB().AddCard(DBID, sample).Success);

        WSCard other = new WSCard(CARD_USE_FOR.CUR_NAMECARD);
        other.Phone.SetFieldString(WCFieldID.WSFIELD184, "aoff9");
        // MergeCard reports true after taking the other card's phone field.
        Assert.True(sample.MergeCard(other));

        var stream = new MemoryStream();
        new BinaryFormatter().Serialize(stream, sample);
        stream.Position = 0;
        WSCard clone = (WSCard)new BinaryFormatter().Deserialize(stream);
        // The clone's first category ID is set back to the sample's spec string before their text
        // is compared.
        clone.Category[0].ID = WCSpecCategory.ToSpecString(WCSpecCate.SEARCHDB);
        Assert.Equal(sample.ToText(), clone.ToText());

        CardEventArgs got = null;
        Sys.GetEvent().OnCardInserted += (sender, e) => got = e;
        Sys.GetEvent().NotifyCardInserted(this, sample);
        // The same instance reaches the handler before NotifyCardInserted returns, with a
        // recognition ID of 0 because no recognition ran.
        Assert.Same(sample, Assert.Single(got.rCardList));
        Assert.Equal(0UL, got.ulRecogID);
    }
}
