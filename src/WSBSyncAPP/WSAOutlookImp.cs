/*
 * Adapts one Outlook contacts folder, through the Office interop object model, to WSASyncInterface
 * so sync code can count, create, delete, read and write contacts and map them to and from WSCard
 * records. Init must run first: it starts the Outlook application object, opens a folder and
 * caches the folder and its Items collection in fields that most other methods read. Contacts are
 * addressed by their Outlook EntryID. GetContactIDByIndex reads the collection by position, while
 * SetContactByCard, GetContactByCard and DeleteContact scan it for a matching id. Contacts made by
 * CreateContact are also kept in a list that SetContactByCard searches first, and UnInit clears
 * that list and the cached references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using OfficeOL = Microsoft.Office.Interop.Outlook;
using WSBKernel;
using WSBSystem;
using WCSQLDB; 
namespace WSBSyncAPP
{
    public class WSAOutlookImp : WSASyncInterface
    {
        /// <summary>
        /// Items collection of the folder opened by Init. It stays null until Init succeeds, and
        /// GetContactCount returns false while it is null.
        /// </summary>
        OfficeOL.Items m_Items = null;
        /// <summary>
        /// Folder opened by Init; CreateContact adds new items through it and returns false while
        /// it is null.
        /// </summary>
        OfficeOL.MAPIFolder m_CurrFolder = null;
        /// <summary>
        /// Contact objects created in this session by CreateContact. SetContactByCard looks here
        /// before scanning m_Items, and UnInit empties the list.
        /// </summary>
        List<OfficeOL.ContactItem> m_Created = new List<OfficeOL.ContactItem>();
        List<OfficeOL.ContactItem> m_Opend = null;
        /// <summary>
        /// Outlook application instance created by Init; SelectContactFolder and AddCate reach the
        /// session, folder picker and category list through it.
        /// </summary>
        OfficeOL.Application m_OutlookApp = null;
        #region WSASyncInterface 成員

        /// <summary>
        /// The three ids are in/out. If both the store and entry ids are non-empty, that exact
        /// folder is opened; if either is empty, the default contacts folder is used. On success
        /// the folder's real EntryID, StoreID and AddressBookName are written back so the caller
        /// can store them and reopen the same folder later. Any exception, such as an id that no
        /// longer resolves, makes it return false.
        /// </summary>
        public bool Init(ref string strStoreID, ref string strEntryID, ref string strContactName)
        {
            try
            {
                m_OutlookApp = new OfficeOL.Application();
                if ( !string.IsNullOrEmpty(strEntryID) && !string.IsNullOrEmpty(strStoreID) )
                {
                    m_CurrFolder = m_OutlookApp.Session.GetFolderFromID(strEntryID, strStoreID);
                }
                else
                {
                    m_CurrFolder = m_OutlookApp.Session.GetDefaultFolder(OfficeOL.OlDefaultFolders.olFolderContacts);
                }

                if ( m_CurrFolder == null )
                    return false;

                m_Items = m_CurrFolder.Items;

                // The ids are written back before the Items null check, so they are already
                // updated when the check below returns false.
                strEntryID = m_CurrFolder.EntryID;
                strStoreID = m_CurrFolder.StoreID;
                strContactName = m_CurrFolder.AddressBookName;

                if (m_Items == null )
                    return false;

                return true;
            }
            catch (System.Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Only drops the cached references and empties the created list, so Init can later be
        /// called again for another folder.
        /// </summary>
        public void UnInit()
        {
            m_Created.Clear();
            m_Items = null;
            m_CurrFolder = null;
            m_OutlookApp = null;
        }

        /// <summary>
        /// Shows Outlook's folder picker in a loop and returns the chosen folder's ids without
        /// opening it; the caller passes them to Init. Cancelling the picker returns false. A
        /// folder whose default item type is contact returns true. Any other folder shows a Yes/No
        /// message box, where Yes opens the picker again and any other answer returns false. If
        /// Init has not set up the application, it returns false without showing anything.
        /// </summary>
        public bool SelectContactFolder(out string strEntryID, out string strStoreID, out string strContactName)
        {
            strEntryID = null;
            strStoreID = null;
            strContactName = null;
            try
            {
                if ( m_OutlookApp!= null) 
                {
                    while (true)
                    {
                        OfficeOL.MAPIFolder folder = m_OutlookApp.Session.PickFolder();
                        if (folder != null)
                        {
                            // The default item type decides whether the folder counts as a
                            // contacts folder; its ids are only reported for contact folders.
                            if (folder.DefaultItemType != OfficeOL.OlItemType.olContactItem)
                            {
                                if (WSBSystem.WSSystem.GetSystem().ShowMessageBox("選取類別非通訊錄類別,是否重選>", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                strStoreID = folder.StoreID;
                                strContactName = folder.AddressBookName;
                                strEntryID = folder.EntryID;
                                return true;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                return false;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reports every item in the collection, and GetContactIDByIndex returns false for
        /// positions that do not hold a ContactItem, so this count can be higher than the number of
        /// ids it yields.
        /// </summary>
        public bool GetContactCount(out int out_Count)
        {
            if ( m_Items == null ) 
            {
                out_Count = 0;
                return false;
            }
            out_Count = m_Items.Count;
            return true;
        }

        public bool OpenContactByID(string strID)
        {
            return true;
        }

        public bool SaveContact(string strID, out string strRealID, bool bIsNewContact, ref DateTime dtUpdateTime)        
        {
            strRealID = "ddd";
            return true;
        }

        /// <summary>
        /// The index is zero-based, but the interop Items collection is indexed from 1, hence index
        /// + 1. For example, with Count 3, index 0 reads m_Items[1] and index 2 reads m_Items[3],
        /// while 3 or -1 fail the range check. A false result leaves strID null and updatetime at
        /// DateTime's default value.
        /// </summary>
        public bool GetContactIDByIndex(int index, out string strID, out DateTime updatetime)
        {
            strID = null;
            updatetime = new DateTime();
            if (index < m_Items.Count && index >= 0)
            {
                if (m_Items[index + 1] is OfficeOL.ContactItem)
                {
                    OfficeOL.ContactItem ct = (OfficeOL.ContactItem)m_Items[index + 1];
                    strID = ct.EntryID;
                    updatetime = ct.LastModificationTime;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds a blank contact and saves it at once, so Outlook assigns it an EntryID that can be
        /// handed back as the contact's id. The same object is kept in m_Created, so a later
        /// SetContactByCard with this id fills that instance. It returns false with a null id if no
        /// folder is open or the interop call throws.
        /// </summary>
        public bool CreateContact(out string strTempID)
        {
            try
            {
                strTempID = null;
                if (m_CurrFolder != null)
                {
                    OfficeOL.ContactItem ct = (OfficeOL.ContactItem)m_CurrFolder.Items.Add(OfficeOL.OlItemType.olContactItem);
                    ct.Save();
                    strTempID = ct.EntryID;
                    m_Created.Add(ct);
                    return true;
                }
                return false;
            }
            catch (System.Exception)
            {
                strTempID = null;
                return false;
            }
        }

        /// <summary>
        /// Scans the folder and deletes the first contact whose EntryID matches. It returns true
        /// whether or not a match was found.
        /// </summary>
        public bool DeleteContact(string strID)
        {
            foreach (object obj in m_Items)
            {
                if (obj is OfficeOL.ContactItem)
                {
                    OfficeOL.ContactItem ct = (OfficeOL.ContactItem)obj;
                    if (ct.EntryID == strID)
                    {
                        ct.Delete();
                        break;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Adds a name to the session's category list when no category with that exact name exists,
        /// so names written into a contact's Categories string are registered there. Null or empty
        /// names are ignored.
        /// </summary>
        public void AddCate(string strCate)
        {
            if (string.IsNullOrEmpty(strCate))
                return;
            bool bfind = false;
            foreach(OfficeOL.Category cc in m_OutlookApp.Session.Categories)
            {
                if (cc.Name == strCate)
                {
                    bfind = true; break;
                }
            }
            // The colour index is the current second modulo the number of OlCategoryColor values.
            // For example, if the enum had 20 values, second 45 would pick index 5. The colour is
            // computed even when the category already exists, but it is only used when the
            // category is added.
            int nrand = DateTime.Now.Second % System.Enum.GetValues(typeof(OfficeOL.OlCategoryColor)).Length;
            OfficeOL.OlCategoryColor ol = (OfficeOL.OlCategoryColor)System.Enum.GetValues(typeof(OfficeOL.OlCategoryColor)).GetValue(nrand);
            if (!bfind)
            {
                m_OutlookApp.Session.Categories.Add(strCate, ol, OfficeOL.OlCategoryShortcutKey.olCategoryShortcutKeyNone);
            }
        }
        /// <summary>
        /// Copies a card into the contact with the given EntryID and saves it. The contact is
        /// looked up in m_Created first, then by scanning m_Items, and the method returns false if
        /// neither holds the id. Phone, email, web, nickname and notes fields are assigned on every
        /// call from GetFieldString, so whatever the card returns for an absent field replaces the
        /// contact's value. Name, organisation, addresses and dates are written only when the card
        /// has them.
        /// </summary>
        public bool SetContactByCard(string strID, WSCard rCard, ref DateTime daUpdateTime)
        {
            OfficeOL.ContactItem ct = null;
            foreach ( object obj in m_Created )
            {
                if ( obj is OfficeOL.ContactItem)
                {
                    if ( ((OfficeOL.ContactItem)obj).EntryID == strID )
                    {
                        ct = (OfficeOL.ContactItem)obj;
                        break;
                    }
                }
            }
            if ( ct == null ) 
            {
                foreach (object obj in m_Items)
                {
                    if (obj is OfficeOL.ContactItem)
                    {
                        if (((OfficeOL.ContactItem)obj).EntryID == strID)
                        {
                            ct = (OfficeOL.ContactItem)obj;
                            break;
                        }
                    }
                }
            }

            if (ct != null)
            {
                // Only the first name entry of the card is mapped; any further entries are not
                // written to the contact.
                if (rCard.Name.Count > 0)
                {
                    ct.FirstName = rCard.Name[0].FirstName;
                    ct.LastName = rCard.Name[0].LastName;
                    ct.YomiFirstName = rCard.Name[0].FirstNamePhonetic;
                    ct.YomiLastName = rCard.Name[0].LastNamePhonetic;
                     ct.Suffix = rCard.Name[0].Suffix;
                    ct.MiddleName = rCard.Name[0].MiddleName;
                    ct.FullName = rCard.Name[0].Name;
                }
                
                if ( rCard.Organization.Count > 0 )
                {
                    ct.CompanyName = rCard.Organization[0].Company;
                    ct.YomiCompanyName = rCard.Organization[0].CompanyPhonetic;
                    ct.JobTitle = rCard.Organization[0].Position;
                    ct.Department = rCard.Organization[0].Department;
                }
                // An address is copied only when the card has the field and the field has address
                // data. Without these, the contact's stored address is left as it was.
                WSField af = rCard.Field(WCFieldID.WCF_BUSINESS_ADDRESS_OBJECT);
                if ( af != null && af.GetBinInfo() != null )
                {
                    ct.BusinessAddressStreet = ((WXAddressObject)af.GetBinInfo()).Street;
                    ct.BusinessAddressCity = ((WXAddressObject)af.GetBinInfo()).city;
                    ct.BusinessAddressState = ((WXAddressObject)af.GetBinInfo()).state;
                    ct.BusinessAddressPostalCode = ((WXAddressObject)af.GetBinInfo()).zip;
                    ct.BusinessAddressCountry = ((WXAddressObject)af.GetBinInfo()).country;
                }

                af = rCard.Field(WCFieldID.WCF_HOME_ADDRESS_OBJECT);
                if (af != null && af.GetBinInfo() != null)
                {
                    ct.HomeAddressStreet = ((WXAddressObject)af.GetBinInfo()).Street;
                    ct.HomeAddressCity = ((WXAddressObject)af.GetBinInfo()).city;
                    ct.HomeAddressState = ((WXAddressObject)af.GetBinInfo()).state;
                    ct.HomeAddressPostalCode = ((WXAddressObject)af.GetBinInfo()).zip;
                    ct.HomeAddressCountry = ((WXAddressObject)af.GetBinInfo()).country;
                }
                af = rCard.Field(WCFieldID.WCF_OTHER_ADDRESS_OBJECT);
                if (af != null && af.GetBinInfo() != null)
                {
                    ct.OtherAddressStreet = ((WXAddressObject)af.GetBinInfo()).Street;
                    ct.OtherAddressCity = ((WXAddressObject)af.GetBinInfo()).city;
                    ct.OtherAddressState = ((WXAddressObject)af.GetBinInfo()).state;
                    ct.OtherAddressPostalCode = ((WXAddressObject)af.GetBinInfo()).zip;
                    ct.OtherAddressCountry = ((WXAddressObject)af.GetBinInfo()).country;
                }

                ct.BusinessTelephoneNumber = rCard.GetFieldString(WCFieldID.WCF_TEL_BUSINESS_NUMBER);
                ct.Business2TelephoneNumber = rCard.GetFieldString(WCFieldID.WCF_TEL_BUSINESS2_NUMBER);
                ct.HomeTelephoneNumber = rCard.GetFieldString(WCFieldID.WCF_TEL_HOME_NUMBER);
                ct.Home2TelephoneNumber = rCard.GetFieldString(WCFieldID.WCF_TEL_HOME2_NUMBER);
                ct.OtherTelephoneNumber = rCard.GetFieldString(WCFieldID.WCF_TEL_OTHER_NUMBER);
                ct.CompanyMainTelephoneNumber = rCard.GetFieldString(WCFieldID.WCF_TEL_COMPANY_NUMBER);
                ct.BusinessFaxNumber = rCard.GetFieldString(WCFieldID.WCF_TEL_BUSINESS_FAX);
                ct.HomeFaxNumber = rCard.GetFieldString(WCFieldID.WCF_TEL_HOME_FAX);

                ct.PagerNumber = rCard.GetFieldString(WCFieldID.WCF_TEL_PHONE_PAGER);
                ct.MobileTelephoneNumber = rCard.GetFieldString(WCFieldID.WCF_TEL_PHONE_MOBILE);
                ct.Email1Address = rCard.GetFieldString(WCFieldID.WCF_EMAIL_ADDRESS_1);
                ct.Email2Address = rCard.GetFieldString(WCFieldID.WCF_EMAIL_ADDRESS_2);
                ct.Email3Address = rCard.GetFieldString(WCFieldID.WCF_EMAIL_ADDRESS_3);
                ct.BusinessHomePage = rCard.GetFieldString(WCFieldID.WCF_HOMEPAGE_ADDRESS_BUSINESS);
                ct.PersonalHomePage = rCard.GetFieldString(WCFieldID.WCF_HOMEPAGE_ADDRESS_PERSONAL);
                ct.NickName = rCard.GetFieldString(WCFieldID.WCF_NICKNAME);
                ct.Body = rCard.GetFieldString(WCFieldID.WCF_NOTES);
                ct.WebPage = rCard.GetFieldString(WCFieldID.WCF_WEB_PAGE);
                
                // Each category is registered in the session list through AddCate and appended to
                // a comma-separated string. For example, "Work" and "VIP" give "Work,VIP". A card
                // with no categories clears the contact's categories.
                if (rCard.Category.Count > 0)
                {

                    // strCat starts as null; appending to a null string in C# treats it as empty,
                    // so the first name is stored without a leading comma.
                    string strCat = null;
                    for (int ii = 0; ii < rCard.Category.Count; ii++ )
                    {
                        AddCate(rCard.Category[ii].Name);
                        if ( ii == 0 )
                            strCat += rCard.Category[ii].Name;
                        else
                            strCat += "," + rCard.Category[ii].Name;
                    }
                    ct.Categories = strCat;
                }
                else
                    ct.Categories = "";

                // Birthday and anniversary are set only when the card has those fields. Otherwise
                // the dates already on the contact are kept.
                af = rCard.GetField(WCFieldID.WCF_BIRTHDATE_DATE);
                if ( af != null )
                {
                    ct.Birthday = af.ToDateTimeValue();
                }
                af = rCard.GetField(WCFieldID.WCF_ANNIVERSARY_DATE);
                if ( af != null ) 
                {
                    ct.Anniversary = af.ToDateTimeValue();
                }

                // The attachments are copied to a list before deleting, so removing items does not
                // change the live collection being walked. Earlier card images are found by
                // display name and removed, so repeated syncs replace them instead of adding more
                // copies.
                foreach (OfficeOL.Attachment att in ct.Attachments.Cast<OfficeOL.Attachment>().ToList())
                    if (att.DisplayName == "FrontSideCardImage" || att.DisplayName == "BackSideCardImage")
                        att.Delete();
                // A non-empty picture value is passed as the attachment source, with the display
                // name that the removal loop above searches for on the next sync.
                if (rCard.Front_Pic.Length > 0)
                {
                    ct.Attachments.Add(rCard.Front_Pic, OfficeOL.OlAttachmentType.olByValue, 1000, "FrontSideCardImage");
                }
                if (rCard.Back_Pic.Length > 0)
                {
                    ct.Attachments.Add(rCard.Back_Pic, OfficeOL.OlAttachmentType.olByValue, 1001, "BackSideCardImage");
                }
                // The modification time is read after Save, so the caller gets the timestamp
                // produced by this write and can compare it with the times that
                // GetContactIDByIndex reports.
                ct.Save();
                daUpdateTime = ct.LastModificationTime;
                ct.Close(OfficeOL.OlInspectorClose.olSave);
            }
            return ct != null;
        }
        /// <summary>
        /// Fills a card from the contact with the given EntryID, which is looked up only in m_Items
        /// and not in m_Created, and returns false if no contact matches. The first Name and
        /// Organization entries are created when the card has none, and then overwritten. Existing
        /// card fields are reused where present, and new ones are created only when missing.
        /// </summary>
        public bool GetContactByCard(string strID, ref WSBKernel.WSCard rCard)
        {
            OfficeOL.ContactItem ct = null;
            foreach (object obj in m_Items)
            {
                if (obj is OfficeOL.ContactItem)
                {
                    if (((OfficeOL.ContactItem)obj).EntryID == strID)
                    {
                        ct = (OfficeOL.ContactItem)obj;
                        break;
                    }
                }
            }
            if ( ct != null )
            {
                if ( rCard.Name.Count == 0 )
                    rCard.Name.AddEmpty();
                rCard.Name[0].FirstName = ct.FirstName ;
                rCard.Name[0].FirstNamePhonetic = ct.YomiFirstName ;
                rCard.Name[0].LastName = ct.LastName;
                rCard.Name[0].LastNamePhonetic = ct.YomiLastName;
                rCard.Name[0].MiddleName = ct.MiddleName;
                rCard.Name[0].Suffix = ct.Suffix;

                if ( rCard.Organization.Count == 0 )
                {
                    rCard.Organization.AddEmpty();
                }
                rCard.Organization[0].Company =  ct.CompanyName;
                rCard.Organization[0].CompanyPhonetic = ct.YomiCompanyName;
                rCard.Organization[0].Department = ct.Department;
                rCard.Organization[0].Position = ct.JobTitle;


                // The card's address field is reused when present, or a new one is created. The
                // field is filled and stored back only when it carries address data, so a field
                // without that data is not added to the card.
                WSField af = rCard.GetField(WCFieldID.WCF_BUSINESS_ADDRESS_OBJECT);
                if ( af == null ) 
                {
                    af = new WSField(WCFieldID.WCF_BUSINESS_ADDRESS_OBJECT);
                }
                if (af.GetBinInfo() != null)
                {
                    ((WXAddressObject)af.GetBinInfo()).Street = ct.BusinessAddressStreet;
                    ((WXAddressObject)af.GetBinInfo()).city = ct.BusinessAddressCity;
                    ((WXAddressObject)af.GetBinInfo()).state = ct.BusinessAddressState;
                    ((WXAddressObject)af.GetBinInfo()).zip = ct.BusinessAddressPostalCode;
                    ((WXAddressObject)af.GetBinInfo()).strCountry = ct.BusinessAddressCountry;
                    rCard.SetField(ref af);
                }

                af = rCard.GetField(WCFieldID.WCF_HOME_ADDRESS_OBJECT);
                if (af == null)
                {
                    af = new WSField(WCFieldID.WCF_HOME_ADDRESS_OBJECT);
                }
                if (af.GetBinInfo() != null)
                {
                    ((WXAddressObject)af.GetBinInfo()).Street = ct.HomeAddressStreet;
                    ((WXAddressObject)af.GetBinInfo()).city = ct.HomeAddressCity;
                    ((WXAddressObject)af.GetBinInfo()).state  = ct.HomeAddressState;
                    ((WXAddressObject)af.GetBinInfo()).zip = ct.HomeAddressPostalCode;
                    ((WXAddressObject)af.GetBinInfo()).strCountry = ct.HomeAddressCountry;
                    rCard.SetField(ref af);
                }

                af = rCard.GetField(WCFieldID.WCF_OTHER_ADDRESS_OBJECT);
                if (af == null)
                {
                    af = new WSField(WCFieldID.WCF_OTHER_ADDRESS_OBJECT);
                }
                if (af.GetBinInfo() != null)
                {
                    ((WXAddressObject)af.GetBinInfo()).Street = ct.OtherAddressStreet;
                    ((WXAddressObject)af.GetBinInfo()).city = ct.OtherAddressCity;
                    ((WXAddressObject)af.GetBinInfo()).state = ct.OtherAddressState;
                    ((WXAddressObject)af.GetBinInfo()).zip = ct.OtherAddressPostalCode;
                    ((WXAddressObject)af.GetBinInfo()).strCountry = ct.OtherAddressCountry;
                    rCard.SetField(ref af);
                }

                rCard.SetFieldString(WCFieldID.WCF_TEL_BUSINESS_NUMBER, ct.BusinessTelephoneNumber);
                rCard.SetFieldString(WCFieldID.WCF_TEL_BUSINESS2_NUMBER, ct.Business2TelephoneNumber);
                rCard.SetFieldString(WCFieldID.WCF_TEL_HOME_NUMBER, ct.HomeTelephoneNumber);
                rCard.SetFieldString(WCFieldID.WCF_TEL_HOME2_NUMBER, ct.Home2TelephoneNumber);
                rCard.SetFieldString(WCFieldID.WCF_TEL_OTHER_NUMBER, ct.OtherTelephoneNumber);
                rCard.SetFieldString(WCFieldID.WCF_TEL_COMPANY_NUMBER, ct.CompanyMainTelephoneNumber);


                rCard.SetFieldString(WCFieldID.WCF_TEL_BUSINESS_FAX, ct.BusinessFaxNumber);
                rCard.SetFieldString(WCFieldID.WCF_TEL_HOME_FAX, ct.HomeFaxNumber);

                rCard.SetFieldString(WCFieldID.WCF_TEL_PHONE_PAGER, ct.PagerNumber);
                rCard.SetFieldString(WCFieldID.WCF_TEL_PHONE_MOBILE, ct.MobileTelephoneNumber);
                rCard.SetFieldString(WCFieldID.WCF_EMAIL_ADDRESS_1, ct.Email1Address);
                rCard.SetFieldString(WCFieldID.WCF_EMAIL_ADDRESS_2, ct.Email2Address);
                rCard.SetFieldString(WCFieldID.WCF_EMAIL_ADDRESS_3, ct.Email3Address);
                rCard.SetFieldString(WCFieldID.WCF_HOMEPAGE_ADDRESS_BUSINESS, ct.BusinessHomePage);
                rCard.SetFieldString(WCFieldID.WCF_HOMEPAGE_ADDRESS_PERSONAL, ct.PersonalHomePage);

                rCard.SetFieldString(WCFieldID.WCF_NICKNAME, ct.NickName);
                rCard.SetFieldString(WCFieldID.WCF_NOTES, ct.Body);
                rCard.SetFieldString(WCFieldID.WCF_WEB_PAGE, ct.WebPage);

                // The contact's comma-separated category string is split and each trimmed name is
                // appended to the card's list. For example, "Work, VIP" adds "Work" and "VIP".
                // Existing card categories are not cleared first.
                if ( !string.IsNullOrEmpty(ct.Categories) )
                {
                    string[] cate = ct.Categories.Split(new char[] { ',' });
                    foreach ( string ss in cate )
                    {
                        rCard.Category.AddCate(null, ss.Trim());
                    }
                }

                // Birthday and anniversary are always copied: an existing card field is updated in
                // place, and otherwise a new field is created, set and stored on the card.
                af = rCard.GetField(WCFieldID.WCF_BIRTHDATE_DATE);
                if (af != null)
                {
                    af.SetValue(ct.Birthday);
                }
                else
                {
                    af = new WSField(WCFieldID.WCF_BIRTHDATE_DATE);
                    af.SetValue(ct.Birthday);
                    rCard.SetField(ref af);
                }
                af = rCard.GetField(WCFieldID.WCF_ANNIVERSARY_DATE);
                if (af != null)
                {
                    af.SetValue(ct.Anniversary);
                }
                else
                {
                    af = new WSField(WCFieldID.WCF_ANNIVERSARY_DATE);
                    af.SetValue(ct.Anniversary);
                    rCard.SetField(ref af);
                }

            }
            return ct != null;
        }
        /// <summary>
        /// Always reports code 0.
        /// </summary>
        public void GetLastErrorCode(out ulong errorCodeID)
        {
            errorCodeID = 0;
        }
        #endregion
    }
}
