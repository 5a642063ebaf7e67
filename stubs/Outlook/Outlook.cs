// Stand-in for Microsoft Outlook, a host program these machines lack: the Outlook interop types
// WSAOutlookImp uses, as plain classes implementing the first commit's interface files.
// Outlook here has one contacts folder, kept with its categories in Outlook.json in the data folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using WSBSystem;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlAttachmentType
    {
        olByValue = 1
    }

    public class Application
    {
        public NameSpace Session { get; } = new NameSpace();
    }

    /// <summary>
    /// The contacts folder and the categories, as read from the data folder; written at each change.
    /// </summary>
    public class NameSpace : _NameSpace
    {
        internal List<ContactItem> Contacts { get; set; } = new List<ContactItem>();
        internal List<Category> CategoryList { get; set; } = new List<Category>();
        readonly ContactFolder m_Folder;

        public NameSpace()
        {
            if (File.Exists(FileName))
            {
                Store store = JsonSerializer.Deserialize<Store>(File.ReadAllText(FileName));
                Contacts = store.Contacts;
                CategoryList = store.Categories;
            }
            Contacts.ForEach(ct => ct.m_Session = this);
            m_Folder = new ContactFolder(this);
        }

        static string FileName
        {
            get { return Path.Combine(WSSystem.GetSystem().DataFolder, "Outlook.json"); }
        }

        class Store
        {
            public List<ContactItem> Contacts { get; set; }
            public List<Category> Categories { get; set; }
        }

        internal void Write()
        {
            File.WriteAllText(FileName, JsonSerializer.Serialize(new Store { Contacts = Contacts, Categories = CategoryList }));
        }

        public Categories Categories
        {
            get { return new Categories(this); }
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            // Any folder type other than contacts gives null in this stub, unlike Outlook, which
            // returns that default folder.
            return FolderType == OlDefaultFolders.olFolderContacts ? m_Folder : null;
        }

        public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore)
        {
            return EntryIDFolder == m_Folder.EntryID && Equals(EntryIDStore, m_Folder.StoreID) ? m_Folder : null;
        }

        /// <summary>
        /// Returns the contacts folder at once with no dialog, unlike Outlook, which lets the user
        /// choose and gives null when the choice is cancelled.
        /// </summary>
        public MAPIFolder PickFolder()
        {
            return m_Folder;
        }
    }

    public class ContactFolder : MAPIFolder
    {
        readonly NameSpace m_Session;

        internal ContactFolder(NameSpace session)
        {
            m_Session = session;
        }

        public OlItemType DefaultItemType
        {
            get { return OlItemType.olContactItem; }
        }

        public string EntryID
        {
            get { return "Contacts"; }
        }

        public string StoreID
        {
            get { return "Outlook.json"; }
        }

        public Items Items
        {
            get { return new Items(m_Session); }
        }

        public string AddressBookName { get; set; } = "Contacts";
    }

    /// <summary>
    /// The contacts of the folder, from 1; a new item joins them when it is saved.
    /// </summary>
    public class Items : _Items
    {
        readonly NameSpace m_Session;

        internal Items(NameSpace session)
        {
            m_Session = session;
        }

        public int Count
        {
            get { return m_Session.Contacts.Count; }
        }

        public object this[object Index]
        {
            get { return m_Session.Contacts[(int)Index - 1]; }
        }

        public object Add(object Type)
        {
            // The Type argument is ignored, so this stub always makes a contact, where Outlook
            // makes an item of the type asked for.
            return new ContactItem { m_Session = m_Session };
        }

        public IEnumerator GetEnumerator()
        {
            return new List<ContactItem>(m_Session.Contacts).GetEnumerator();
        }
    }

    public class Categories : _Categories
    {
        readonly NameSpace m_Session;

        internal Categories(NameSpace session)
        {
            m_Session = session;
        }

        /// <summary>
        /// Color and ShortcutKey are ignored here, unlike Outlook, which gives the new category
        /// that color and shortcut key.
        /// </summary>
        public Category Add(string Name, object Color, object ShortcutKey)
        {
            Category cate = new Category { Name = Name };
            m_Session.CategoryList.Add(cate);
            m_Session.Write();
            return cate;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Session.CategoryList.GetEnumerator();
        }
    }

    public class Category
    {
        public string Name { get; set; }
    }

    public class Attachment
    {
        internal List<Attachment> m_List;

        public string Source { get; set; }
        public string DisplayName { get; set; }

        public void Delete()
        {
            m_List.Remove(this);
        }
    }

    public class ContactItem
    {
        internal NameSpace m_Session;

        public string EntryID { get; set; }
        public DateTime LastModificationTime { get; set; }

        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Suffix { get; set; }
        public string FullName { get; set; }
        public string YomiFirstName { get; set; }
        public string YomiLastName { get; set; }
        public string NickName { get; set; }
        public string CompanyName { get; set; }
        public string YomiCompanyName { get; set; }
        public string JobTitle { get; set; }
        public string Department { get; set; }

        public string BusinessAddressStreet { get; set; }
        public string BusinessAddressCity { get; set; }
        public string BusinessAddressState { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string BusinessAddressCountry { get; set; }
        public string HomeAddressStreet { get; set; }
        public string HomeAddressCity { get; set; }
        public string HomeAddressState { get; set; }
        public string HomeAddressPostalCode { get; set; }
        public string HomeAddressCountry { get; set; }
        public string OtherAddressStreet { get; set; }
        public string OtherAddressCity { get; set; }
        public string OtherAddressState { get; set; }
        public string OtherAddressPostalCode { get; set; }
        public string OtherAddressCountry { get; set; }

        public string BusinessTelephoneNumber { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
        public string CompanyMainTelephoneNumber { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string HomeFaxNumber { get; set; }
        public string PagerNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }

        public string Email1Address { get; set; }
        public string Email2Address { get; set; }
        public string Email3Address { get; set; }
        public string BusinessHomePage { get; set; }
        public string PersonalHomePage { get; set; }
        public string WebPage { get; set; }
        public string Body { get; set; }
        public string Categories { get; set; }
        public DateTime Birthday { get; set; }
        public DateTime Anniversary { get; set; }

        public List<Attachment> AttachmentList { get; set; } = new List<Attachment>();

        [JsonIgnore]
        public Attachments Attachments
        {
            get { return new AttachmentCollection(this); }
        }

        class AttachmentCollection : Attachments
        {
            readonly ContactItem m_Item;

            internal AttachmentCollection(ContactItem item)
            {
                m_Item = item;
            }

            /// <summary>
            /// Only the source path and display name are kept, and Type and Position are ignored,
            /// while Outlook copies the file's content into the item.
            /// </summary>
            public Attachment Add(object Source, object Type, object Position, object DisplayName)
            {
                Attachment att = new Attachment { Source = (string)Source, DisplayName = (string)DisplayName };
                m_Item.AttachmentList.Add(att);
                return att;
            }

            public IEnumerator GetEnumerator()
            {
                m_Item.AttachmentList.ForEach(a => a.m_List = m_Item.AttachmentList);
                return m_Item.AttachmentList.GetEnumerator();
            }
        }

        /// <summary>
        /// Stamps the modification time and writes the folder; a new item gets its EntryID and joins the folder.
        /// </summary>
        public void Save()
        {
            if (EntryID == null)
            {
                EntryID = Guid.NewGuid().ToString("N");
                m_Session.Contacts.Add(this);
            }
            LastModificationTime = DateTime.Now;
            m_Session.Write();
        }

        /// <summary>
        /// Closes the item's inspector window; the stand-in shows none, and a saved item has nothing left to save.
        /// </summary>
        public void Close(OlInspectorClose SaveMode)
        {
        }

        /// <summary>
        /// Removes the item outright, unlike Outlook, which moves a deleted contact to the Deleted
        /// Items folder.
        /// </summary>
        public void Delete()
        {
            m_Session.Contacts.Remove(this);
            m_Session.Write();
        }
    }
}
