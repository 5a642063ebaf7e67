/*
 * Tests the card database: adding, changing and deleting one card, counting and querying a label's
 * cards, and suspending a running query. RunQuery starts the callback form of GetCard and collects
 * each state and card the callback hands back. It waits up to five seconds for a state other than
 * COMMAND_PROCESS_OK, which marks the end of the query.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using WCSQLDB;
using WSBKernel;
using Xunit;

public class DatabaseTests : DataFolderTest
{
    [Fact]
    public void AddCard_GivesAnIDAndStamps_SetCardRestamps_DeleteCardRemoves()
    {
        WSCard aCard = NewCard("Ann", "Lee");
        DateTime dtBefore = DateTime.Now;
        Assert.True(Sys.GetDB().AddCard(DBID, aCard).Success);
        Assert.False(string.IsNullOrEmpty(aCard.CardID));
        Assert.InRange(aCard.LastModifytime, dtBefore, DateTime.Now);
        Assert.Equal(aCard.LastModifytime, aCard[WCFieldID.WCF_LASTMODIFYTIME].ToDateTimeValue());
        Assert.Equal("Ann Lee", aCard.Tag);
        // The card now carries an ID, so a second add of the same card is refused.
        Assert.False(Sys.GetDB().AddCard(DBID, aCard).Success);

        DateTime dtAdded = aCard.LastModifytime;
        aCard.Note = "edited";
        Assert.True(Sys.GetDB().SetCard(DBID, aCard).Success);
        WSCard stored = Assert.Single(CardsOfLabel());
        Assert.Equal("edited", stored.Note);
        Assert.True(stored.LastModifytime > dtAdded);

        Assert.Equal(0, Sys.GetDB().DeleteCard(DBID, aCard).RetCode);
        Assert.Empty(CardsOfLabel());
        // Once deleted, the card has no stored row left to change, so SetCard fails.
        Assert.False(Sys.GetDB().SetCard(DBID, aCard).Success);
    }

    List<Tuple<SQLCommandState, WSCard>> RunQuery(Action<Guid> onFirstCard)
    {
        var results = new List<Tuple<SQLCommandState, WSCard>>();
        var done = new ManualResetEventSlim();
        Guid guQueryID = Guid.Empty;
        Sys.GetDB().InitialQueryCondiction();
        Sys.GetDB().SetQueryLabelID(WCLabelID.CI_WC_SYS_WORK);
        // The callback can arrive after GetCard returns, so the test blocks on done until a state
        // other than COMMAND_PROCESS_OK shows the query finished or was suspended.
        Sys.GetDB().GetCard(DBID, Sys.GetDB().CompleteQueryCondiction(), ref guQueryID, (Guid id, ref WSCard aCard, SQLCommandState state) =>
        {
            Assert.Equal(guQueryID, id);
            results.Add(Tuple.Create(state, aCard));
            // onFirstCard runs only on the first callback, letting a test act while the query is
            // still running.
            if (results.Count == 1)
                onFirstCard(id);
            if (state != SQLCommandState.COMMAND_PROCESS_OK)
                done.Set();
        });
        // GetCard fills guQueryID through the ref; every callback must carry this same ID.
        Assert.NotEqual(Guid.Empty, guQueryID);
        Assert.True(done.Wait(5000));
        return results;
    }

    [Fact]
    public void LabelQuery_CountsTheLabelsCards_AndBringsEachWithSuccessOnTheLast()
    {
        StoreCard("A", "1");
        StoreCard("B", "2");
        StoreCard("C", "3");
        // Stored under a label other than the work label, so it must not be counted or returned
        // below.
        StoreCard("D", "4", (WCLabelID)2);
        int nCount = 0;
        Sys.GetDB().GetCardNumber(DBID, (int)WCLabelID.CI_WC_SYS_WORK, WCSpecCategory.ToSpecString(WCSpecCategory.GetRoot(WCLabelID.CI_WC_SYS_WORK)), ref nCount);
        Assert.Equal(3, nCount);
        // The same call with the SEARCHDB category finds none of these cards and sets the count
        // back to 0.
        Sys.GetDB().GetCardNumber(DBID, (int)WCLabelID.CI_WC_SYS_WORK, WCSpecCategory.ToSpecString(WCSpecCate.SEARCHDB), ref nCount);
        Assert.Equal(0, nCount);

        var results = RunQuery(id => { });
        // Three callbacks, one card each: PROCESSING with A, OK with B, and SQL_FINISH with C,
        // which also ends the wait; FrontName joins first and last name with a space.
        Assert.Equal(new[] { SQLCommandState.STATUS_QUERY_PROCESSING, SQLCommandState.COMMAND_PROCESS_OK, SQLCommandState.SQL_FINISH },
            results.ConvertAll(r => r.Item1));
        Assert.Equal(new[] { "A 1", "B 2", "C 3" }, results.ConvertAll(r => r.Item2.FrontName));
    }

    [Fact]
    public void SuspendedQuery_StopsWithSuspend()
    {
        StoreCard("A", "1");
        StoreCard("B", "2");
        StoreCard("C", "3");
        var results = RunQuery(id => Sys.GetDB().SuspendQuery(DBID, id));
        // Suspending during the first callback still lets that card through with OK; the next
        // callback brings COMMAND_SUSPEND and no card.
        Assert.Equal(new[] { SQLCommandState.COMMAND_PROCESS_OK, SQLCommandState.COMMAND_SUSPEND }, results.ConvertAll(r => r.Item1));
        Assert.Null(results[1].Item2);
    }
}
