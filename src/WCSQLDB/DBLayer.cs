/*
 * Stores cards in one SQLite table, each row keyed by card ID and tagged with a project GUID and a
 * label, the card itself kept as a serialized blob. Writes go through Execute and Write, which
 * turn a single-row change into a WSResult; reads go through ReadCards, which every query path
 * uses. A caller builds a label filter with InitialQueryCondiction, SetQueryLabelID and
 * CompleteQueryCondiction, then reads either at once or on a worker thread that hands cards to a
 * callback and can be stopped with SuspendQuery.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using WSBKernel;

namespace WCSQLDB
{
    /// <summary>
    /// The state a query reports with each card. Several names stand for one value.
    /// </summary>
    public enum SQLCommandState
    {
        /// <summary>
        /// Because aliases share values, a switch can name each value once, and
        /// STATUS_QUERY_INITIAL reads the same as COMMAND_SUCCESS.
        /// </summary>
        COMMAND_FAIL = 0, SQL_FAILED = 0, STATUS_NULL = 0,
        COMMAND_PROCESS_OK = 1, STATUS_QUERY_PROCESSING = 1,
        COMMAND_SUCCESS = 2, SQL_FINISH = 2, STATUS_QUERY_INITIAL = 2,
        COMMAND_SUSPEND = 3, SQL_SUSPEND = 3, STATUS_COMMAND_SUSPEND = 3
    }

    public class WSResult
    {
        public int RetCode;

        public bool Success
        {
            get { return RetCode == 0; }
        }
    }

    public class QueryCondiction
    {
        public WCLabelID? LabelID;
    }

    /// <summary>
    /// Special categories as category IDs: "#SPEC:" and the number. Each label's root is its own.
    /// </summary>
    public static class WCSpecCategory
    {
        /// <summary>
        /// Roots start at 0x10000, so for label 1 GetRoot gives 65537 and ToSpecString gives
        /// "#SPEC:65537", while SEARCHDB stays "#SPEC:1"; IsRoot tells them apart by that bound.
        /// </summary>
        const string SPEC_PREFIX = "#SPEC:";
        const ulong ROOT_BASE = 0x10000;

        public static string ToSpecString(WCSpecCate nCate)
        {
            return SPEC_PREFIX + ((ulong)nCate).ToString();
        }

        public static WCSpecCate GetRoot(WCLabelID nLabel)
        {
            return (WCSpecCate)(ROOT_BASE + (ulong)nLabel);
        }

        public static bool IsSpecCate(string strID)
        {
            return strID != null && strID.StartsWith(SPEC_PREFIX);
        }

        public static UInt64 ToSpecCate(string strID)
        {
            return UInt64.Parse(strID.Substring(SPEC_PREFIX.Length));
        }

        public static bool IsRoot(WCSpecCate nCate)
        {
            return (ulong)nCate >= ROOT_BASE;
        }
    }

    /// <summary>
    /// The card database, an SQLite file holding each card of each project as one record.
    /// </summary>
    public class DBLayer
    {
        public delegate void ReturnGetCard(Guid CommandID, ref WSCard aCard, SQLCommandState state);

        readonly string m_ConnString;
        /// <summary>
        /// Suspend requests, keyed by query ID alone; concurrent because SuspendQuery runs on the
        /// caller's thread while the worker removes entries.
        /// </summary>
        readonly ConcurrentDictionary<Guid, bool> m_Suspended = new ConcurrentDictionary<Guid, bool>();
        QueryCondiction m_Condiction = new QueryCondiction();

        public DBLayer(string strFile)
        {
            m_ConnString = new SqliteConnectionStringBuilder { DataSource = strFile }.ToString();
            // CardID alone is the primary key, so one ID can exist in only one project; the table
            // is created on first use and left as it is afterwards.
            Execute("CREATE TABLE IF NOT EXISTS Cards (CardID TEXT PRIMARY KEY, DBID TEXT NOT NULL, LabelID INTEGER NOT NULL, Data BLOB NOT NULL)", null, null);
        }

        int Execute(string strSQL, Guid? dbid, WSCard rCard)
        {
            // Each call opens its own connection, so a query's worker thread never shares a
            // connection with the caller.
            using (SqliteConnection conn = new SqliteConnection(m_ConnString))
            {
                conn.Open();
                SqliteCommand cmd = conn.CreateCommand();
                cmd.CommandText = strSQL;
                // Parameters are bound only with a card, which lets the schema statement run
                // without any. The Guid is written in its default format, the same one ReadCards
                // queries with, so stored and queried DBID text match.
                if (rCard != null)
                {
                    cmd.Parameters.AddWithValue("$id", rCard.CardID);
                    cmd.Parameters.AddWithValue("$db", dbid.ToString());
                    cmd.Parameters.AddWithValue("$label", (int)rCard.LabelID);
                    cmd.Parameters.AddWithValue("$data", rCard.ToBytes());
                }
                return cmd.ExecuteNonQuery();
            }
        }

        WSResult Write(string strSQL, Guid dbid, WSCard rCard)
        {
            try
            {
                // Exactly one changed row counts as success (RetCode 0); an update or delete whose
                // card ID and project match no row changes none and gives 1, and a
                // SqliteException, such as an insert whose card ID exists, gives its SQLite error
                // code.
                return new WSResult { RetCode = Execute(strSQL, dbid, rCard) == 1 ? 0 : 1 };
            }
            catch (SqliteException ex)
            {
                return new WSResult { RetCode = ex.SqliteErrorCode };
            }
        }

        /// <summary>
        /// Adds a card, giving it an ID where it has none; stamps its modification time.
        /// </summary>
        public WSResult AddCard(Guid dbid, WSCard rCard)
        {
            rCard.CreateID(false);
            Stamp(rCard);
            return Write("INSERT INTO Cards (CardID, DBID, LabelID, Data) VALUES ($id, $db, $label, $data)", dbid, rCard);
        }

        public WSResult SetCard(Guid dbid, WSCard rCard)
        {
            Stamp(rCard);
            return Write("UPDATE Cards SET LabelID = $label, Data = $data WHERE CardID = $id AND DBID = $db", dbid, rCard);
        }

        public WSResult DeleteCard(Guid dbid, WSCard rCard)
        {
            return Write("DELETE FROM Cards WHERE CardID = $id AND DBID = $db", dbid, rCard);
        }

        static void Stamp(WSCard rCard)
        {
            // The card is changed in place before any write, so the new time stays on the caller's
            // card even when the write fails; PackExtraInfo runs after it and so sees the new
            // time.
            rCard.LastModifytime = DateTime.Now;
            rCard.PackExtraInfo();
        }

        public void InitialQueryCondiction()
        {
            m_Condiction = new QueryCondiction();
        }

        public void SetQueryLabelID(WCLabelID nLabel)
        {
            m_Condiction.LabelID = nLabel;
        }

        /// <summary>
        /// The condition built since InitialQueryCondiction, added to the given one where there is one.
        /// </summary>
        public QueryCondiction CompleteQueryCondiction(QueryCondiction qcBase = null)
        {
            QueryCondiction qc = qcBase ?? new QueryCondiction();
            // The built label wins where one was set, else the base's stays; the base object
            // itself is changed and returned.
            qc.LabelID = m_Condiction.LabelID ?? qc.LabelID;
            return qc;
        }

        List<WSCard> ReadCards(Guid dbid, QueryCondiction qc)
        {
            List<WSCard> cards = new List<WSCard>();
            using (SqliteConnection conn = new SqliteConnection(m_ConnString))
            {
                conn.Open();
                SqliteCommand cmd = conn.CreateCommand();
                // A null $label, bound as DBNull, turns the label filter off so every card of the
                // project is read; rows come back in rowid order.
                cmd.CommandText = "SELECT Data FROM Cards WHERE DBID = $db AND ($label IS NULL OR LabelID = $label) ORDER BY rowid";
                cmd.Parameters.AddWithValue("$db", dbid.ToString());
                cmd.Parameters.AddWithValue("$label", qc.LabelID.HasValue ? (object)(int)qc.LabelID.Value : DBNull.Value);
                using (SqliteDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                        cards.Add(WSCard.FromBytes((byte[])rdr[0]));
                }
            }
            return cards;
        }

        public void GetCard(Guid dbid, QueryCondiction qc, out List<WSCard> rCards)
        {
            rCards = ReadCards(dbid, qc);
        }

        /// <summary>
        /// Reads the cards on a worker thread and hands each to the callback: COMMAND_PROCESS_OK,
        /// COMMAND_SUCCESS with the last one (or alone, with none), COMMAND_SUSPEND once suspended,
        /// COMMAND_FAIL when the read fails. The query's ID is set before it starts.
        /// </summary>
        public void GetCard(Guid dbid, QueryCondiction qc, ref Guid guQueryID, ReturnGetCard callback)
        {
            // The lambda captures this local copy, since a ref parameter cannot be used inside a
            // lambda.
            Guid guID = guQueryID = Guid.NewGuid();
            Task.Run(() =>
            {
                WSCard none = null;
                List<WSCard> cards;
                try
                {
                    cards = ReadCards(dbid, qc);
                }
                catch (Exception)
                {
                    callback(guID, ref none, SQLCommandState.COMMAND_FAIL);
                    return;
                }
                for (int i = 0; i < cards.Count; i++)
                {
                    bool bSuspended;
                    // The flag is checked and removed before each card, so a request made after
                    // the last card is handed over, or for a query with no cards, does not change
                    // that query's outcome.
                    if (m_Suspended.TryRemove(guID, out bSuspended))
                    {
                        callback(guID, ref none, SQLCommandState.COMMAND_SUSPEND);
                        return;
                    }
                    WSCard aCard = cards[i];
                    // For three cards the states are PROCESS_OK, PROCESS_OK, SUCCESS; the callback
                    // runs on the worker thread, not the caller's.
                    callback(guID, ref aCard, i == cards.Count - 1 ? SQLCommandState.COMMAND_SUCCESS : SQLCommandState.COMMAND_PROCESS_OK);
                }
                if (cards.Count == 0)
                    callback(guID, ref none, SQLCommandState.COMMAND_SUCCESS);
            });
        }

        public void SuspendQuery(Guid dbid, Guid guQueryID)
        {
            m_Suspended[guQueryID] = true;
        }

        /// <summary>
        /// Counts the cards of a label, all of them for its root category, else those in the category.
        /// </summary>
        public void GetCardNumber(Guid dbid, int nLabelID, string strCateID, ref int nCount)
        {
            // The root test compares strings: for label 1 the root is "#SPEC:65537", and any other
            // ID counts only cards having a category of exactly that ID.
            bool bRoot = strCateID == WCSpecCategory.ToSpecString(WCSpecCategory.GetRoot((WCLabelID)nLabelID));
            List<WSCard> cards = ReadCards(dbid, new QueryCondiction { LabelID = (WCLabelID)nLabelID });
            nCount = bRoot ? cards.Count : cards.FindAll(c => c.Category.Exists(x => x.ID == strCateID)).Count;
        }
    }
}
