/*
 * Defines codes for card change status, sync progress stages and per-record sync actions.
 */
namespace WSBSync
{
    /// <summary>
    /// Has the same names and values as WSBSyncAPP.Card_ACTION_STATUS, so an integer cast between
    /// the two keeps each member.
    /// </summary>
    public enum Card_ACTION_STATUS
    {
        CAS_DELETED = 3,
        CAS_MODIFY = 2,
        CAS_NEW = 1,
        CAS_NOCARD = 4,
        CAS_NOCHANGE = 0
    }

    public enum PROGRESS_STATUS
    {
        PS_LOGIN = 2,
        PS_LOGIN_FAIL = 4,
        PS_LOGIN_FINISH = 3,
        PS_READ_FINISH = 6,
        PS_READ_INIT = 5,
        PS_WRITE_FINISH = 8,
        PS_WRITE_INIT = 7,
        PS_ZERO = 1
    }

    /// <summary>
    /// Matches WSBSyncAPP.Sync_Action member for member, with no member at 0.
    /// </summary>
    public enum Sync_Action
    {
        SA_ADD_AP = 7,
        SA_ADD_WC = 8,
        SA_CONFITE = 1,
        SA_DELETE_AP = 5,
        SA_DELETE_WC = 6,
        SA_MODIFY_AP = 2,
        SA_MODIFY_WC = 3,
        SA_NOCHANGE = 4
    }
}
