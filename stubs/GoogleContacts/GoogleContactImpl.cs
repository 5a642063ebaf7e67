// Stand-in for the Google Contacts plug-in's link to Google's contacts server and its sign-in,
// which can't be had here. Each account's contacts are kept, as cards, in Google/<account>.json in
// the data folder. An account's first log-on sets its password; later log-ons must give the same.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using GoogleContactPlugin.GoogleContactInterface;
using WSBKernel;
using WSBSystem;

namespace GoogleContactPlugin.GoogleContactImpl
{
    public class GoogleContactImpl : IGoogleContactInterface
    {
        class Contact
        {
            public string URL { get; set; }
            public DateTime Updated { get; set; }
            public byte[] Card { get; set; }
        }

        class Account
        {
            public string Password { get; set; }
            public List<Contact> Contacts { get; set; } = new List<Contact>();
        }

        string m_User;
        string m_File;
        Account m_Account;

        public bool LogOn(string strUser, string strPassword)
        {
            string strFolder = Path.Combine(WSSystem.GetSystem().DataFolder, "Google");
            string strFile = Path.Combine(strFolder, strUser + ".json");
            Account account = File.Exists(strFile) ? JsonSerializer.Deserialize<Account>(File.ReadAllText(strFile)) : new Account { Password = strPassword };
            if (account.Password != strPassword)
                return false;
            Directory.CreateDirectory(strFolder);
            m_User = strUser;
            m_File = strFile;
            m_Account = account;
            return Write();
        }

        bool Write()
        {
            File.WriteAllText(m_File, JsonSerializer.Serialize(m_Account));
            return true;
        }

        Contact Find(string strURL)
        {
            return m_Account.Contacts.Find(c => c.URL == strURL);
        }

        public bool GetContactCount(ref int nCount)
        {
            nCount = m_Account.Contacts.Count;
            return true;
        }

        public bool GetContactURIByIndex(int nIndex, ref string strURL, ref DateTime dtUpdateTime)
        {
            if (nIndex < 0 || nIndex >= m_Account.Contacts.Count)
                return false;
            strURL = m_Account.Contacts[nIndex].URL;
            dtUpdateTime = m_Account.Contacts[nIndex].Updated;
            return true;
        }

        public bool OpenContactByID(string strID)
        {
            return Find(strID) != null;
        }

        /// <summary>
        /// Puts the contact into the card: the card becomes the contact's, keeping its own ID and label.
        /// </summary>
        public bool GetContactByCard(string strID, ref WSCard rCard)
        {
            Contact ct = Find(strID);
            if (ct == null || ct.Card == null)
                return false;
            WSCard aCard = WSCard.FromBytes(ct.Card);
            aCard.CardID = rCard.CardID;
            aCard.LabelID = rCard.LabelID;
            rCard = aCard;
            return true;
        }

        public bool CreateContact(out string strTempID)
        {
            strTempID = m_User + "/contacts/" + Guid.NewGuid().ToString("N");
            m_Account.Contacts.Add(new Contact { URL = strTempID, Updated = DateTime.Now });
            return Write();
        }

        public bool SetContactByCard(string strID, WSCard rCard, ref DateTime daUpdateTime)
        {
            Contact ct = Find(strID);
            if (ct == null)
                return false;
            ct.Card = rCard.ToBytes();
            ct.Updated = daUpdateTime = DateTime.Now;
            return Write();
        }

        public bool DeleteContact(string strID)
        {
            return m_Account.Contacts.RemoveAll(c => c.URL == strID) > 0 && Write();
        }
    }
}
