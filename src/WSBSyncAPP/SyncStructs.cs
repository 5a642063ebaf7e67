/*
 * Repeats WSBSync's Sync_Action and Card_ACTION_STATUS with identical values, listed in numeric
 * order. Because the values match, the types convert by integer cast.
 */
namespace WSBSyncAPP
{
    public enum Sync_Action
    {
        SA_CONFITE = 1,
        SA_MODIFY_AP = 2,
        SA_MODIFY_WC = 3,
        SA_NOCHANGE = 4,
        SA_DELETE_AP = 5,
        SA_DELETE_WC = 6,
        SA_ADD_AP = 7,
        SA_ADD_WC = 8
    }

    public enum Card_ACTION_STATUS
    {
        CAS_NOCHANGE = 0,
        CAS_NEW = 1,
        CAS_MODIFY = 2,
        CAS_DELETED = 3,
        CAS_NOCARD = 4
    }
}
