/*
 * Gives every test class a fresh system plus helpers to make, store and read back cards and to run
 * a whole sync by hand. A test syncs by calling ReadSync, which loads the saved map, links both
 * sides into it and decides each item's action. It then calls WriteSync, which carries those
 * actions out against the application and saves the map. The next ReadSync therefore starts from
 * the map the last WriteSync wrote. The assembly attribute turns off parallel runs, so tests run
 * one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using WSBKernel;
using WSBSyncAPP;
using WSBSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test opens the system on a data folder of its own.
/// </summary>
public abstract class DataFolderTest : IDisposable
{
    /// <summary>
    /// Random name under the temp folder's WSBSync.Tests directory; xUnit makes a new instance for
    /// each test, so each test gets a folder no other test uses.
    /// </summary>
    protected readonly string m_Folder = Path.Combine(Path.GetTempPath(), "WSBSync.Tests", Path.GetRandomFileName());
    protected readonly WSSystem Sys;

    protected DataFolderTest()
    {
        Sys = WSSystem.Open(m_Folder);
    }

    public void Dispose()
    {
        // SQLite pools keep connections, and with them the database file, open after use; clearing
        // the pools first lets the recursive delete remove the folder.
        SqliteConnection.ClearAllPools();
        Directory.Delete(m_Folder, true);
    }

    protected Guid DBID
    {
        get { return Sys.GetCurrProject().DBID; }
    }

    protected WSCard NewCard(string strFirst, string strLast)
    {
        // Null is the category ID, so the card is in no category, and it sits in the work label
        // with one name entry filled in below.
        WSCard aCard = new WSCard(CARD_USE_FOR.CUR_NAMECARD, null, WCLabelID.CI_WC_SYS_WORK, CARD_STATUS.CS_NORMAL, CARD_SIDE_TYPE.CST_FRONT, CARD_CREATE_TYPE.CCT_SCANNED);
        int n = aCard.Name.AddEmpty();
        aCard.Name[n].FirstName = strFirst;
        aCard.Name[n].LastName = strLast;
        return aCard;
    }

    protected WSCard StoreCard(string strFirst, string strLast, WCLabelID nLabel = WCLabelID.CI_WC_SYS_WORK)
    {
        WSCard aCard = NewCard(strFirst, strLast);
        // The label must be set before AddCard so the card is stored under it; a failed add fails
        // the test here rather than later.
        aCard.LabelID = nLabel;
        Assert.True(Sys.GetDB().AddCard(DBID, aCard).Success);
        return aCard;
    }

    protected List<WSCard> CardsOfLabel(WCLabelID nLabel = WCLabelID.CI_WC_SYS_WORK)
    {
        // The query condition lives on the database object: it is reset, narrowed to one label,
        // then completed, and the out form of GetCard fills the list before returning.
        Sys.GetDB().InitialQueryCondiction();
        Sys.GetDB().SetQueryLabelID(nLabel);
        List<WSCard> cards;
        Sys.GetDB().GetCard(DBID, Sys.GetDB().CompleteQueryCondiction(null), out cards);
        return cards;
    }

    /// <summary>
    /// Maps the application's contacts and the target label's cards through the setting's map file,
    /// as WAOutlookSync and SyncProcDlg do before Synchronize.
    /// </summary>
    protected WSyncMap ReadSync(WSyncAppCards appCards, AppSetting setting)
    {
        List<WSCard> cards = CardsOfLabel(setting.CurrTargetLabel);
        WSyncCards wcCards = new WSyncCards();
        // Order matters: the saved map file is loaded before either side links into it, and
        // MapCards and CalculateAMD run only once both sides are linked.
        wcCards.LoadFromCardList(ref cards);
        WSyncMap map = new WSyncMap();
        map.LoadFromFile(setting.SyncMapFile);
        appCards.LinkMap(ref map);
        wcCards.LinkMap(ref map);
        map.MapCards();
        map.CalculateAMD();
        return map;
    }

    /// <summary>
    /// Carries out each action of the map and writes the links that stand, as their WriteProc and WriteSyncMap do.
    /// </summary>
    protected void WriteSync<T>(WSyncMap map, ref T rApp, AppSetting setting) where T : WSASyncInterface
    {
        for (int i = 0; i < map.Count; i++)
        {
            WSyncMapItem item = map[i];
            // Each action decides bSyncLinkExist: an add keeps the link only if it succeeded,
            // modifies and unchanged items keep it, deletes drop it; any other action leaves the
            // flag as it was.
            switch (item.m_SyncAction)
            {
                case Sync_Action.SA_ADD_AP:
                    // The assignment sits inside Assert.True, so the flag records the add's result
                    // and a failed add also fails the test.
                    Assert.True(item.bSyncLinkExist = item.AddAP(ref rApp));
                    break;
                case Sync_Action.SA_MODIFY_AP:
                    Assert.True(item.UpdateAP(ref rApp));
                    item.bSyncLinkExist = true;
                    break;
                case Sync_Action.SA_DELETE_AP:
                    Assert.True(item.DeleteAPP(ref rApp));
                    item.bSyncLinkExist = false;
                    break;
                case Sync_Action.SA_ADD_WC:
                    // New cards go into the setting's target label, the same label ReadSync read,
                    // so the next sync sees them.
                    Assert.True(item.bSyncLinkExist = item.AddWC(ref rApp, setting.CurrTargetLabel));
                    break;
                case Sync_Action.SA_MODIFY_WC:
                    Assert.True(item.UpdateWC(ref rApp));
                    item.bSyncLinkExist = true;
                    break;
                case Sync_Action.SA_DELETE_WC:
                    Assert.True(item.DeleteWC());
                    item.bSyncLinkExist = false;
                    break;
                case Sync_Action.SA_NOCHANGE:
                    item.bSyncLinkExist = true;
                    break;
            }
        }
        // In a fresh data folder the map file's folder may not exist yet, so it is made before the
        // map is written.
        Directory.CreateDirectory(Path.GetDirectoryName(setting.SyncMapFile));
        Assert.True(map.WriteToFile(setting.SyncMapFile));
    }

    protected static void AssertCounts(WSyncMap map, ulong nAddAp, ulong nAddWC, ulong nModAp, ulong nModWC, ulong nDelAp, ulong nDelWC)
    {
        // Comparing two arrays shows all six counts at once on failure; the order is adds, then
        // modifies, then deletes, each with the application side first.
        Assert.Equal(new[] { nAddAp, nAddWC, nModAp, nModWC, nDelAp, nDelWC },
            new[] { map.xlAddAp.nCount, map.xlAddWC.nCount, map.xlModAp.nCount, map.xlModWC.nCount, map.xlDelAp.nCount, map.xlDelWC.nCount });
    }
}
