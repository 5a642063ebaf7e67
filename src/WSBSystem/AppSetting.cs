/*
 * Keeps one settings object per APPID, each serialized as JSON to "<APPID>.setting" in the data
 * folder. AppSettingGroup loads them all when the system opens, using the account subclass for
 * Google and a default object where no file exists. App.OnExit writes each back with SaveToFile.
 * Functions offered for an application come from IsSupportFunc, and sync maps live under the data
 * folder's SyncMap folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using WSBKernel;

namespace WSBSystem
{
    public enum APPID
    {
        appID_Outlook,
        Sync_Google,
        appID_Card,
        appID_NC,
        Internet
    }

    public enum SNSupportFunc
    {
        SYNC_Function_ImpPIM,
        SYNC_Function_ExpFooter,
        SYNC_Function_ImpPimData
    }

    /// <summary>
    /// The setting of one application the module exchanges cards with, kept in its own file in the data folder.
    /// </summary>
    public class AppSetting
    {
        /// <summary>
        /// IncludeFields lets the public Outlook fields be saved. IgnoreReadOnlyProperties leaves
        /// out get-only values such as SyncMapFile.
        /// </summary>
        internal static readonly JsonSerializerOptions s_JsonOptions = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true };

        public string OLStoreID;
        public string OLEntryID;
        public string OLFolderName;

        public APPID AppID { get; set; }
        public WCLabelID CurrTargetLabel { get; set; } = WCLabelID.CI_WC_SYS_WORK;

        public string SyncMapFile
        {
            // For Outlook this is "<data folder>\SyncMap\appID_Outlook.xml".
            get { return Path.Combine(WSSystem.GetSystem().DataFolder, "SyncMap", AppID + ".xml"); }
        }

        internal static string FileOf(string strFolder, APPID nID)
        {
            // For appID_NC this is "<folder>\appID_NC.setting"; the enum name is the file name.
            return Path.Combine(strFolder, nID + ".setting");
        }

        /// <summary>
        /// Outlook, card images and WCXF files import and export; text files export; Google only syncs.
        /// </summary>
        public bool IsSupportFunc(SNSupportFunc nFunc)
        {
            // Google supports none of the functions. Internet supports only ExpFooter. Outlook,
            // appID_Card and appID_NC support ImpPIM and ExpFooter but not ImpPimData.
            switch (AppID)
            {
                case APPID.Sync_Google:
                    return false;
                case APPID.Internet:
                    return nFunc == SNSupportFunc.SYNC_Function_ExpFooter;
                default:
                    return nFunc != SNSupportFunc.SYNC_Function_ImpPimData;
            }
        }

        public bool IsSupportTargetLabel(WCLabelID nLabel)
        {
            // Any defined label is accepted; only a cast value outside the enum is rejected.
            return Enum.IsDefined(typeof(WCLabelID), nLabel);
        }

        public void SaveToFile()
        {
            // Serializing with the runtime type writes the subclass's ID and ProtectedPassword
            // too, which the AppSetting type alone would not.
            File.WriteAllText(FileOf(WSSystem.GetSystem().DataFolder, AppID), JsonSerializer.Serialize(this, GetType(), s_JsonOptions));
        }

        public override string ToString()
        {
            switch (AppID)
            {
                case APPID.appID_Outlook:
                    return "Microsoft Outlook";
                case APPID.Sync_Google:
                    return "Google Contacts";
                case APPID.appID_Card:
                    return "Card Images";
                case APPID.appID_NC:
                    return "WCXF File";
                default:
                    return "Text File";
            }
        }
    }

    /// <summary>
    /// The setting of an application reached with an account.
    /// </summary>
    public class DataExchangeUserSetting : AppSetting
    {
        public string ID { get; set; }
        [JsonIgnore]
        public string Password { get; set; }

        /// <summary>
        /// The password as the file keeps it: encrypted for the current Windows user; one that user can't decrypt reads as none.
        /// </summary>
        public string ProtectedPassword
        {
            // The encrypted bytes are stored as Base64 so they fit in a JSON string; a null
            // password stays null.
            get { return Password == null ? null : Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(Password), null, DataProtectionScope.CurrentUser)); }
            set
            {
                try
                {
                    Password = value == null ? null : Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser));
                }
                catch (CryptographicException)
                {
                    // Text the current user cannot decrypt, for example text saved by another
                    // Windows user, leaves the password empty instead of failing the load.
                    Password = null;
                }
            }
        }
    }

    /// <summary>
    /// One setting per application, read from the data folder.
    /// </summary>
    public class AppSettingGroup
    {
        readonly List<AppSetting> m_List = new List<AppSetting>();

        internal AppSettingGroup(string strFolder)
        {
            foreach (APPID nID in Enum.GetValues(typeof(APPID)))
            {
                // Only Google gets the account subclass, so GoogleSetting can be cast to
                // DataExchangeUserSetting.
                Type t = nID == APPID.Sync_Google ? typeof(DataExchangeUserSetting) : typeof(AppSetting);
                string strFile = AppSetting.FileOf(strFolder, nID);
                // A missing file gives a default object from the parameterless constructor, with
                // CurrTargetLabel set to CI_WC_SYS_WORK.
                AppSetting s = (AppSetting)(File.Exists(strFile) ? JsonSerializer.Deserialize(File.ReadAllText(strFile), t, AppSetting.s_JsonOptions) : Activator.CreateInstance(t));
                // AppID is set from the loop value, so the file name, not the JSON content,
                // decides which application a setting belongs to.
                s.AppID = nID;
                m_List.Add(s);
            }
        }

        public int Count
        {
            get { return m_List.Count; }
        }

        public AppSetting GetByIdx(int nIdx)
        {
            return m_List[nIdx];
        }

        public AppSetting OutlookSetting
        {
            get { return m_List.Find(s => s.AppID == APPID.appID_Outlook); }
        }

        public AppSetting GoogleSetting
        {
            get { return m_List.Find(s => s.AppID == APPID.Sync_Google); }
        }
    }
}
