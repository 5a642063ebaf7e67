/*
 * Embedded interop enum of Outlook's well-known folder codes, passed to
 * _NameSpace.GetDefaultFolder to reach a standard folder.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlDefaultFolders")]
	public enum OlDefaultFolders
	{
		/// <summary>
		/// The codes are not contiguous, and 1, 2, 7, 8, 14, 15, 17, 24, 26 and 27 have no member
		/// here.
		/// </summary>
		olFolderCalendar = 9,
		olFolderConflicts = 19,
		olFolderContacts = 10,
		olFolderDeletedItems = 3,
		olFolderDrafts = 16,
		olFolderInbox = 6,
		olFolderJournal = 11,
		olFolderJunk = 23,
		olFolderLocalFailures = 21,
		olFolderManagedEmail = 29,
		olFolderNotes = 12,
		olFolderOutbox = 4,
		olFolderRssFeeds = 25,
		olFolderSentMail = 5,
		olFolderServerFailures = 22,
		olFolderSuggestedContacts = 30,
		olFolderSyncIssues = 20,
		olFolderTasks = 13,
		olFolderToDo = 28,
		olPublicFoldersAllPublicFolders = 18
	}
}
