/*
 * Reads and writes card files in XML through integer handles, each mapped to an open XmlWriter or
 * XmlReader. To write: open in mode 1, set the three root fields, call WriteRootInfo, call
 * WriteOneCard per card, then CloseWCXFFile, which ends the root element. To read: open in mode 0,
 * which fills the root fields, call GetOneCard until it returns 0, then close. The root fields are
 * shared by every handle, so the last file opened to read sets them for all.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Sollano.W7S.PPWcxfNetLib
{
    /// <summary>
    /// Reads and writes WCXF files: a root element with the file's information, then one element per card.
    /// </summary>
    public class PPWcxfClass
    {
        const string ROOT = "wcxf";
        static readonly XmlSerializer s_RecordSerializer = new XmlSerializer(typeof(PPWcxfRecord));

        public int m_CardCount;
        public int m_FormatVersion;
        public string m_Generator;

        /// <summary>
        /// Each open handle maps to its writer or reader until CloseWCXFFile disposes it and
        /// removes the entry.
        /// </summary>
        readonly Dictionary<IntPtr, IDisposable> m_Files = new Dictionary<IntPtr, IDisposable>();
        int m_LastHandle;

        /// <summary>
        /// Opens a file to write (1) or to read (0); after an open to read, the file's information is read.
        /// </summary>
        public IntPtr OpenWCXFFile(string strFile, uint nMode)
        {
            // The counter is incremented before use, so handles start at 1 and a handle is not
            // handed out twice.
            IntPtr h = new IntPtr(++m_LastHandle);
            if (nMode == 1)
            {
                m_Files[h] = XmlWriter.Create(strFile, new XmlWriterSettings { Indent = true });
                return h;
            }
            XmlReader rdr = XmlReader.Create(strFile);
            m_Files[h] = rdr;
            try
            {
                rdr.ReadToFollowing(ROOT);
                // A missing root element or attribute makes int.Parse throw, and the catch below
                // then disposes the reader before rethrowing.
                m_CardCount = int.Parse(rdr.GetAttribute("CardCount"));
                m_FormatVersion = int.Parse(rdr.GetAttribute("FormatVersion"));
                m_Generator = rdr.GetAttribute("Generator");
            }
            catch (Exception)
            {
                CloseWCXFFile(h);
                throw;
            }
            return h;
        }

        public void WriteRootInfo(IntPtr h)
        {
            XmlWriter wrt = (XmlWriter)m_Files[h];
            wrt.WriteStartElement(ROOT);
            wrt.WriteAttributeString("CardCount", m_CardCount.ToString());
            wrt.WriteAttributeString("FormatVersion", m_FormatVersion.ToString());
            wrt.WriteAttributeString("Generator", m_Generator);
        }

        public void WriteOneCard(IntPtr h, ref PPWcxfRecord rRecord)
        {
            s_RecordSerializer.Serialize((XmlWriter)m_Files[h], rRecord);
        }

        /// <summary>
        /// Reads the next card into a new record; returns 0 after the last one.
        /// </summary>
        public int GetOneCard(IntPtr h, ref PPWcxfRecord rRecord)
        {
            XmlReader rdr = (XmlReader)m_Files[h];
            // Deserialize leaves the reader on the node after a record, which may already be the
            // next record's start. ReadToFollowing would move past it, so the current node is
            // tested first.
            if (!rdr.IsStartElement(nameof(PPWcxfRecord)) && !rdr.ReadToFollowing(nameof(PPWcxfRecord)))
                return 0;
            rRecord = (PPWcxfRecord)s_RecordSerializer.Deserialize(rdr);
            return 1;
        }

        public void CloseWCXFFile(IntPtr h)
        {
            XmlWriter wrt = m_Files[h] as XmlWriter;
            // A writer in the Error state would throw on further writes, so the root's end element
            // is written only otherwise.
            if (wrt != null && wrt.WriteState != WriteState.Error)
                wrt.WriteEndElement();
            m_Files[h].Dispose();
            m_Files.Remove(h);
        }
    }
}
