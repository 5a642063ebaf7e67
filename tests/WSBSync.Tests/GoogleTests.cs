/*
 * Runs the Google contacts stub through whole syncs with the card database. Sync feeds each
 * contact's URL and update time into WSyncGoogleCards and then uses ReadSync and WriteSync with
 * the Google setting. Each call therefore both plans and applies the actions and saves the map
 * that the next call starts from.
 */
using System;
using GoogleContactPlugin.GoogleContactImpl;
using GoogleContactPlugin.GoogleContactInterface;
using WSBKernel;
using WSBSyncAPP;
using WSBSystem;
using Xunit;

public class GoogleTests : DataFolderTest
{
    const string ACCOUNT = "ann@example.com";

    AppSetting Setting
    {
        get { return Sys.GetSyncSetting().GoogleSetting; }
    }

    /// <summary>
    /// One sync as SyncProcDlg runs it after its log-on: the contacts into WSyncGoogleCards, then Synchronize.
    /// </summary>
    WSyncMap Sync(IGoogleContactInterface google)
    {
        WSyncGoogleCards googleCards = new WSyncGoogleCards();
        int nCount = 0;
        google.GetContactCount(ref nCount);
        for (int i = 0; i < nCount; ++i)
        {
            WSyncGoogleCard googleCard = new WSyncGoogleCard();
            // A contact whose URL can't be read is skipped rather than added empty.
            if (google.GetContactURIByIndex(i, ref googleCard.strGoogleURL, ref googleCard.dtGoogleUpdateTime))
                googleCards.AddCard(ref googleCard);
        }
        WSyncMap map = ReadSync(googleCards, Setting);
        WriteSync(map, ref google, Setting);
        return map;
    }

    [Fact]
    public void LogOn_TheFirstSetsThePassword_AndAWrongOneIsRefused()
    {
        Assert.True(new GoogleContactImpl().LogOn(ACCOUNT, "secret"));
        // Each log-on uses a new object, so the check runs against the password the first log-on
        // wrote to disk.
        Assert.False(new GoogleContactImpl().LogOn(ACCOUNT, "wrong"));
        Assert.True(new GoogleContactImpl().LogOn(ACCOUNT, "secret"));
        Assert.True(new GoogleContactImpl().LogOn("bob@example.com", "other"));
    }

    [Fact]
    public void Sync_AddsNewEntriesBothWays_ThenCarriesADeletionOver()
    {
        IGoogleContactInterface google = new GoogleContactImpl();
        Assert.True(google.LogOn(ACCOUNT, "secret"));
        string strURL;
        DateTime dtUpdate = new DateTime();
        Assert.True(google.CreateContact(out strURL));
        Assert.True(google.SetContactByCard(strURL, NewCard("Gina", "Google"), ref dtUpdate));
        WSCard local = StoreCard("Leo", "Local");

        // One add each way: Leo's card goes to Google and Gina's contact becomes a card.
        AssertCounts(Sync(google), 1, 1, 0, 0, 0, 0);
        Assert.Equal(new[] { "Leo", "Gina" }, CardsOfLabel().ConvertAll(c => c.Name[0].FirstName));
        int nCount = 0;
        google.GetContactCount(ref nCount);
        Assert.Equal(2, nCount);
        // The saved map now pairs both entries, so a second sync finds nothing to do.
        Assert.False(Sync(google).IsNeedAction());

        Assert.True(Sys.GetDB().DeleteCard(DBID, local).Success);
        // Deleting Leo's card gives a single delete on the Google side, leaving only Gina there.
        AssertCounts(Sync(google), 0, 0, 0, 0, 1, 0);
        google.GetContactCount(ref nCount);
        Assert.Equal(1, nCount);
        // GetContactByCard replaces the card it is given, so this card only supplies an ID and a
        // label.
        WSCard gina = new WSCard(CARD_USE_FOR.CUF_FOR_OUTLOOK);
        google.GetContactURIByIndex(0, ref strURL, ref dtUpdate);
        Assert.True(google.GetContactByCard(strURL, ref gina));
        Assert.Equal("Gina Google", gina.Name[0].Name);
    }
}
