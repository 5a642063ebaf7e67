/*
 * Holds one business card as a flat list of ID-keyed fields, plus name, organization and category
 * lists. The date, note and corporation-number properties read and write that field list through
 * Field and SetField. MergeCard folds another card in by adding what is absent. PackExtraInfo
 * derives the display texts from the names and organizations. UpdateImage stores image files named
 * by the card ID, creating that ID first where needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using WSBGlobal;

namespace WSBKernel
{
    /// <summary>
    /// A business card: its record data, its names and organizations, its categories and its fields.
    /// The field groups (Phone, EMail, ...) are views over the card's fields, chosen by category.
    /// </summary>
    [Serializable]
    public class WSCard
    {
        public enum CardImageType
        {
            CARD_FRONT_IMAGE,
            CARD_BACK_IMAGE,
            CARD_PHOTO_IMAGE
        }

        /// <summary>
        /// SetField keeps one field per ID, and lookups return the first field whose ID matches.
        /// </summary>
        List<WSField> m_Fields = new List<WSField>();

        public string CardID { get; set; }
        public WCLabelID LabelID { get; set; }
        public CARD_USE_FOR UserFor { get; set; }
        public CARD_STATUS CardStauts { get; set; }
        public CARD_CREATE_TYPE CreateType { get; set; }
        public CARD_SIDE_TYPE CardSideType { get; set; }
        public WRECOG_CharSet FrontRecogCharSet { get; set; }
        public WRECOG_CharSet BackRecogCharSet { get; set; }
        public string Front_Pic { get; set; } = "";
        public string Back_Pic { get; set; } = "";
        public string Logo { get; set; } = "";

        /// <summary>
        /// The card's caption and the names of its sides, packed by PackExtraInfo.
        /// </summary>
        public string Tag { get; private set; } = "";
        public string FrontName { get; private set; } = "";
        public string BackName { get; private set; } = "";

        public WSGroupList<WSNameGroup> Name { get; } = new WSGroupList<WSNameGroup>();
        public WSGroupList<WSOrgianGroup> Organization { get; } = new WSGroupList<WSOrgianGroup>();
        public WSCategoryList Category { get; } = new WSCategoryList();

        /// <summary>
        /// Each of these properties builds a new group object from this card and a group name on
        /// every access.
        /// </summary>
        public WSFieldGroup Phone { get { return new WSFieldGroup(this, "Phone"); } }
        public WSFieldGroup EMail { get { return new WSFieldGroup(this, "EMail"); } }
        public WSFieldGroup Web { get { return new WSFieldGroup(this, "Web"); } }
        public WSFieldGroup Ims { get { return new WSFieldGroup(this, "Ims"); } }
        public WSFieldGroup Address { get { return new WSFieldGroup(this, "Address"); } }
        public WSFieldGroup Date { get { return new WSFieldGroup(this, "Date"); } }
        public WSFieldGroup NickName { get { return new WSFieldGroup(this, "NickName"); } }
        public WSFieldGroup UserDefine { get { return new WSFieldGroup(this, "UserDefine"); } }

        public WSCard(CARD_USE_FOR nUseFor)
        {
            UserFor = nUseFor;
            // The creation time is stored as a field, so a new card starts with one field already
            // in its list.
            CreateTime = DateTime.Now;
        }

        public WSCard(CARD_USE_FOR nUseFor, string strCateID, WCLabelID nLabelID, CARD_STATUS nStatus, CARD_SIDE_TYPE nSide, CARD_CREATE_TYPE nCreate)
            : this(nUseFor)
        {
            // A null category ID leaves the card with no category.
            if (strCateID != null)
                Category.AddCate(strCateID, null);
            LabelID = nLabelID;
            CardStauts = nStatus;
            CardSideType = nSide;
            CreateType = nCreate;
        }

        public WSField CorporationNum
        {
            get { return Field(WCFieldID.WSFIELD1056); }
            // The value is stored under its own ID, whatever that ID is.
            set { SetField(ref value); }
        }

        public string Note
        {
            get { return GetFieldString(WCFieldID.WCF_NOTES); }
            set { SetFieldString(WCFieldID.WCF_NOTES, value); }
        }

        public DateTime CreateTime
        {
            get { return GetDate(WCFieldID.WCFIELD_DATE_CREATED); }
            set { SetDate(WCFieldID.WCFIELD_DATE_CREATED, value); }
        }

        public DateTime LastModifytime
        {
            get { return GetDate(WCFieldID.WCF_LASTMODIFYTIME); }
            set { SetDate(WCFieldID.WCF_LASTMODIFYTIME, value); }
        }

        internal List<WSField> Fields
        {
            get { return m_Fields; }
        }

        public WSField this[WCFieldID nID]
        {
            get { return Field(nID); }
        }

        public WSField Field(WCFieldID nID)
        {
            // Returns null when no field has the ID.
            return m_Fields.Find(f => f.ID == nID);
        }

        public WSField GetField(WCFieldID nID)
        {
            return Field(nID);
        }

        /// <summary>
        /// Replaces the first field with the same ID, or adds the field.
        /// </summary>
        public void SetField(ref WSField rField)
        {
            WCFieldID nID = rField.ID;
            // Replacing in place keeps the field's position in the list, which ToText follows.
            int nIdx = m_Fields.FindIndex(f => f.ID == nID);
            if (nIdx >= 0)
                m_Fields[nIdx] = rField;
            else
                m_Fields.Add(rField);
        }

        public string GetFieldString(WCFieldID nID)
        {
            WSField f = Field(nID);
            return f == null ? "" : f.ToString();
        }

        /// <summary>
        /// Sets the text of a field; an empty text removes it.
        /// </summary>
        public void SetFieldString(WCFieldID nID, string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
            {
                // With no such field, Field returns null and Remove finds nothing, so the call
                // changes nothing.
                m_Fields.Remove(Field(nID));
                return;
            }
            WSField f = new WSField(nID, strValue);
            SetField(ref f);
        }

        DateTime GetDate(WCFieldID nID)
        {
            WSField f = Field(nID);
            // A card without the field reads as DateTime.MinValue.
            return f == null ? new DateTime() : f.ToDateTimeValue();
        }

        void SetDate(WCFieldID nID, DateTime dtValue)
        {
            // A new field replaces any earlier one, so the card keeps one date per ID.
            WSField f = new WSField(nID);
            f.SetValue(dtValue);
            SetField(ref f);
        }

        /// <summary>
        /// Gives the card a new ID, or one only where it has none.
        /// </summary>
        public void CreateID(bool bOverwrite)
        {
            // With bOverwrite false, a card whose ID is "abc" keeps it, while a card whose ID is
            // null or "" gets a new GUID string.
            if (bOverwrite || string.IsNullOrEmpty(CardID))
                CardID = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Packs the caption and the side names from the card's names and organizations.
        /// </summary>
        public void PackExtraInfo()
        {
            // With names [A, B], FrontName is A and BackName is B. With only [A], both are A. With
            // no names, both are "".
            FrontName = Name.Count > 0 ? Name[0].Name : "";
            BackName = Name.Count > 1 ? Name[1].Name : FrontName;
            // The company is used only when there is no front name and at least one organization.
            // With no names and a first company of null, Tag is "".
            Tag = FrontName.Length > 0 || Organization.Count == 0 ? FrontName : (Organization[0].Company ?? "");
        }

        /// <summary>
        /// Adds the names, organizations, categories and fields of another card that this one lacks.
        /// Returns whether anything was added.
        /// </summary>
        public bool MergeCard(WSCard rOther)
        {
            // Nothing is removed below, so a larger total afterwards means something was added.
            // This holds whatever AddCate does with a category this card already has.
            int nBefore = m_Fields.Count + Name.Count + Organization.Count + Category.Count;
            for (int i = 0; i < rOther.Name.Count; i++)
            {
                string strName = rOther.Name[i].ToString();
                // Names are compared by their text, and each added name is checked against the
                // next, so duplicates within rOther are added once.
                if (!Name.Exists(x => x.ToString() == strName))
                    Name.Add(rOther.Name[i]);
            }
            for (int i = 0; i < rOther.Organization.Count; i++)
            {
                string strOrg = rOther.Organization[i].ToString();
                if (!Organization.Exists(x => x.ToString() == strOrg))
                    Organization.Add(rOther.Organization[i]);
            }
            for (int i = 0; i < rOther.Category.Count; i++)
                Category.AddCate(rOther.Category[i].ID, rOther.Category[i].Name);
            foreach (WSField f in rOther.m_Fields)
            {
                // Only IDs this card lacks are taken; a field this card already has keeps its own
                // value.
                if (Field(f.ID) == null)
                    m_Fields.Add(f);
            }
            return m_Fields.Count + Name.Count + Organization.Count + Category.Count > nBefore;
        }

        /// <summary>
        /// Writes an image of the card into the data folder and points the card at it.
        /// </summary>
        public void UpdateImage(byte[] buf, CardImageType nType)
        {
            // An ID is needed for the file name, which is folder + ID + "_" + the enum name +
            // ".jpg", for example "<id>_CARD_BACK_IMAGE.jpg". Writing the same image type again
            // overwrites that file.
            CreateID(false);
            string strFile = WSBSystem.WSSystem.GetSystem().GetProduct().GetPath(ProductFolderID.CARD_IMAGE) + CardID + "_" + nType + ".jpg";
            File.WriteAllBytes(strFile, buf);
            switch (nType)
            {
                case CardImageType.CARD_FRONT_IMAGE:
                    Front_Pic = strFile;
                    break;
                case CardImageType.CARD_BACK_IMAGE:
                    Back_Pic = strFile;
                    break;
                case CardImageType.CARD_PHOTO_IMAGE:
                    Logo = strFile;
                    break;
            }
        }

        /// <summary>
        /// The card as text, one line per name, organization, field and category.
        /// </summary>
        public string ToText()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < Name.Count; i++)
                sb.AppendLine("Name: " + Name[i]);
            for (int i = 0; i < Organization.Count; i++)
                sb.AppendLine("Organization: " + Organization[i]);
            foreach (WSField f in m_Fields)
            {
                // Fields of the "Time" group are left out. A field whose category has no group
                // gets a line starting with ": ".
                if (f.Group != "Time")
                    sb.AppendLine(f.Group + ": " + f);
            }
            for (int i = 0; i < Category.Count; i++)
            {
                // Categories without a name are left out of the text.
                if (!string.IsNullOrEmpty(Category[i].Name))
                    sb.AppendLine("Category: " + Category[i].Name);
            }
            return sb.ToString();
        }

        internal byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // The whole object is serialized, including its fields, names, organizations and
                // categories; FromBytes restores the same graph.
                new BinaryFormatter().Serialize(ms, this);
                return ms.ToArray();
            }
        }

        internal static WSCard FromBytes(byte[] buf)
        {
            using (MemoryStream ms = new MemoryStream(buf))
            {
                return (WSCard)new BinaryFormatter().Deserialize(ms);
            }
        }
    }
}
