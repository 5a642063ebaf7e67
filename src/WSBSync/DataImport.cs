/*
 * Neither enum has a 0 member, so a default-initialised value matches no named step or range.
 */
namespace WSBSync
{
    public enum UISelect
    {
        UI_DATASEL = 2,
        UI_IMP = 3,
        UI_PIMSEL = 1
    }

    public enum UI_DataRange
    {
        UIDR_InView = 3,
        UIDR_Label = 1,
        UIDR_Selected = 2
    }
}
