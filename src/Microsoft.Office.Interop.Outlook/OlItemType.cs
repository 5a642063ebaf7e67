/*
 * Embedded interop enum of Outlook item kinds, returned by MAPIFolder.DefaultItemType. olMailItem
 * is 0, so a default value means a mail item.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlItemType")]
	public enum OlItemType
	{
		olAppointmentItem = 1,
		olContactItem = 2,
		olDistributionListItem = 7,
		olJournalItem = 4,
		olMailItem = 0,
		olMobileItemMMS = 12,
		olMobileItemSMS = 11,
		olNoteItem = 5,
		olPostItem = 6,
		olTaskItem = 3
	}
}
