/*
 * Holds one address as public string fields plus a format, with the country kept as both an ISO
 * key and a name. SetCountryKey keeps the pair in step: it stores the key and looks up the name
 * through .NET's RegionInfo. MLG_COUNTRYCODE builds its table of key and name cells once, from the
 * members of strID.
 */
using System;
using System.Globalization;

namespace WSBKernel
{
    /// <summary>
    /// The address object of an address field.
    /// </summary>
    [Serializable]
    public class WXAddressObject
    {
        public string Street;
        public string city;
        public string state;
        public string zip;
        public string strCountry;
        public string strCountryCode;
        public ADDR_FMT Fmt;

        public string country
        {
            get { return strCountry; }
        }

        public int CountryCodeCount
        {
            get { return MLG_COUNTRYCODE.Cells.Length; }
        }

        public XCountryCodeCell GetCountryKeyCell(int nIdx)
        {
            return MLG_COUNTRYCODE.Cells[nIdx];
        }

        /// <summary>
        /// Sets the country by its ISO key, with its name.
        /// </summary>
        public void SetCountryKey(string strKey)
        {
            strCountryCode = strKey;
            strCountry = XCountryCodeCell.NameOf(strKey);
        }

        public void SetCountryCode(MLG_COUNTRYCODE.strID nID)
        {
            SetCountryKey(nID.ToString());
        }

        public override string ToString()
        {
            // Street, city, state, ZIP and country name are joined with ", " after dropping null
            // or empty ones; the country code is left out.
            return string.Join(", ", Array.FindAll(new string[] { Street, city, state, zip, strCountry }, s => !string.IsNullOrEmpty(s)));
        }
    }

    [Serializable]
    public class XCountryCodeCell
    {
        public string Key;
        public string Name;

        internal static string NameOf(string strKey)
        {
            try
            {
                return new RegionInfo(strKey).EnglishName;
            }
            catch (ArgumentException)
            {
                // A key that names no region, null included, throws an ArgumentException, so the
                // key itself becomes the name.
                return strKey;
            }
        }
    }

    /// <summary>
    /// The countries of the multi-language country table.
    /// </summary>
    public static class MLG_COUNTRYCODE
    {
        public enum strID
        {
            TW
        }

        /// <summary>
        /// One cell per strID member, built when the class is first used; with TW alone,
        /// CountryCodeCount is 1.
        /// </summary>
        internal static readonly XCountryCodeCell[] Cells = Array.ConvertAll((strID[])Enum.GetValues(typeof(strID)),
            id => new XCountryCodeCell { Key = id.ToString(), Name = XCountryCodeCell.NameOf(id.ToString()) });
    }
}
