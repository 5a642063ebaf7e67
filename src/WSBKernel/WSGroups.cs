/*
 * Container types for a card's repeated parts. WSGroupList<T> wraps a list that only grows or, for
 * categories, clears; WSNameGroup and WSOrgianGroup build display text by joining their non-empty
 * parts; WSCategoryList adds a category only when no match exists. WSFieldGroup holds no fields of
 * its own: it is a view that filters the card's Fields by group name on every access.
 */
using System;
using System.Collections.Generic;

namespace WSBKernel
{
    /// <summary>
    /// A card's list of names, organizations or categories.
    /// </summary>
    [Serializable]
    public class WSGroupList<T> where T : new()
    {
        protected List<T> m_List = new List<T>();

        public int Count
        {
            get { return m_List.Count; }
        }

        public T this[int nIdx]
        {
            get { return m_List[nIdx]; }
        }

        /// <summary>
        /// Returns the new item's index: with two items it adds a third and returns 2.
        /// </summary>
        public int AddEmpty()
        {
            m_List.Add(new T());
            return m_List.Count - 1;
        }

        public void Add(T item)
        {
            m_List.Add(item);
        }

        internal bool Exists(Predicate<T> match)
        {
            return m_List.Exists(match);
        }
    }

    [Serializable]
    public class WSNameGroup
    {
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public string FirstNamePhonetic { get; set; }
        public string LastNamePhonetic { get; set; }

        public string Name
        {
            get { return Join(" ", FirstName, MiddleName, LastName); }
        }

        public string NamePhonetic
        {
            get { return Join(" ", FirstNamePhonetic, LastNamePhonetic); }
        }

        public override string ToString()
        {
            return Join(" ", Prefix, Name, Suffix);
        }

        /// <summary>
        /// Null and empty parts are dropped before joining, so FirstName "a", no middle name and
        /// LastName "c" give "a c", and with Prefix "p" ToString gives "p a c"; all parts empty
        /// give an empty result.
        /// </summary>
        internal static string Join(string strSep, params string[] parts)
        {
            return string.Join(strSep, Array.FindAll(parts, s => !string.IsNullOrEmpty(s)));
        }
    }

    [Serializable]
    public class WSOrgianGroup
    {
        public string Company { get; set; }
        public string CompanyPhonetic { get; set; }
        public string Department { get; set; }
        public string Position { get; set; }

        public override string ToString()
        {
            return WSNameGroup.Join(", ", Company, Department, Position);
        }
    }

    [Serializable]
    public class WSCategory
    {
        public string ID { get; set; }
        public string Name { get; set; }
    }

    [Serializable]
    public class WSCategoryList : WSGroupList<WSCategory>
    {
        /// <summary>
        /// Adds a category, by ID where it has one, else by name, unless the card has it already.
        /// A category given by its ID alone has an empty name.
        /// </summary>
        public void AddCate(string strID, string strName)
        {
            // With an ID only the ID is matched, so adding a known ID under a new name keeps the
            // first name; without an ID only ID-less categories of the same name match.
            if (!Exists(c => strID != null ? c.ID == strID : c.ID == null && c.Name == strName))
                m_List.Add(new WSCategory { ID = strID, Name = strName ?? "" });
        }

        public void RemoveAll()
        {
            m_List.Clear();
        }
    }

    /// <summary>
    /// The fields of one group of a card, in the card's order. Setting the item at Count appends.
    /// </summary>
    public class WSFieldGroup
    {
        readonly WSCard m_Card;
        readonly string m_Group;

        internal WSFieldGroup(WSCard rCard, string strGroup)
        {
            m_Card = rCard;
            m_Group = strGroup;
        }

        List<WSField> Items
        {
            // Recomputed on each use, so Count and each index scan all of the card's fields and
            // reflect its current contents.
            get { return m_Card.Fields.FindAll(f => f.Group == m_Group); }
        }

        public int Count
        {
            get { return Items.Count; }
        }

        public WSField this[int nIdx]
        {
            get { return Items[nIdx]; }
            set
            {
                List<WSField> items = Items;
                // Replacing maps the group index to that field's place in the card's list, so the
                // card's order is kept; an index past Count throws.
                if (nIdx == items.Count)
                    Add(value);
                else
                    m_Card.Fields[m_Card.Fields.IndexOf(items[nIdx])] = value;
            }
        }

        public void Add(WSField rField)
        {
            // Appends at the card's end without setting the group, so the field appears here only
            // if its Group already equals this group's name.
            m_Card.Fields.Add(rField);
        }

        public void SetFieldString(WCFieldID nID, string strValue)
        {
            // Goes to the card as a whole, not limited to this group.
            m_Card.SetFieldString(nID, strValue);
        }
    }
}
