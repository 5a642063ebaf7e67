/*
 * Round-trips WCXF files through PPWcxfClass: open with mode 1u to write the root info and then
 * one record at a time, and open with 0 to read the root info and then pull records until
 * GetOneCard returns 0. A second test makes a card write fail and then a root read fail, and
 * checks that each time the file handle is released.
 */
using System.IO;
using Sollano.W7S.PPWcxfNetLib;
using Xunit;

public class WcxfTests
{
    [Fact]
    public void File_KeepsItsRootInfoAndRecords_AndEndsAfterTheLast()
    {
        string strFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".wcxf");
        PPWcxfClass writer = new PPWcxfClass();
        System.IntPtr h = writer.OpenWCXFFile(strFile, 1u);
        writer.m_CardCount = 2;
        writer.m_FormatVersion = 104;
        writer.m_Generator = "WSBSync";
        writer.WriteRootInfo(h);
        for (int i = 0; i < 2; i++)
        {
            PPWcxfRecord rec = new PPWcxfRecord();
            rec.m_Name.Add(new PPWcxf_Field_Name { m_Name_First = "Card" + i });
            rec.m_DepartmentList.Add("Sales");
            PPWcxf_Field_IM im = new PPWcxf_Field_IM();
            im.m_Other.Add(new PPWcxf_Field_IML3());
            im.m_Other[0].m_QQ.Add("12345");
            rec.m_IM.Add(im);
            rec.m_Address.Add(new PPWcxf_Field_Address());
            rec.m_Address[0].m_Home.Add(new PPWcxf_Field_AddressL3 { m_City = "Taipei", m_Format = 5 });
            // The second card's year 0 must come back as 0.
            rec.m_Birthday.m_Year = i == 0 ? 1980 : 0;
            // A null group entry must survive as a single null.
            rec.m_GroupList.Add(null);
            rec.m_FrontImage = new byte[] { 0xFF, 0xD8, (byte)i };
            rec.m_FrontImageSize = 3;
            writer.WriteOneCard(h, ref rec);
        }
        writer.CloseWCXFFile(h);

        PPWcxfClass reader = new PPWcxfClass();
        h = reader.OpenWCXFFile(strFile, 0);
        Assert.Equal(new object[] { 2, 104, "WSBSync" }, new object[] { reader.m_CardCount, reader.m_FormatVersion, reader.m_Generator });
        PPWcxfRecord read = new PPWcxfRecord();
        PPWcxfRecord first = null;
        for (int i = 0; i < 2; i++)
        {
            Assert.Equal(1, reader.GetOneCard(h, ref read));
            // Both loops pass the same read variable, so NotSame on the second pass shows that
            // each GetOneCard puts a new record into it.
            Assert.NotSame(first, read);
            first = first ?? read;
            Assert.Equal("Card" + i, read.m_Name[0].m_Name_First);
            Assert.Equal("Sales", Assert.Single(read.m_DepartmentList));
            Assert.Equal("12345", read.m_IM[0].m_Other[0].m_QQ[0]);
            Assert.Equal(5, read.m_Address[0].m_Home[0].m_Format);
            Assert.Equal(i == 0 ? 1980 : 0, read.m_Birthday.m_Year);
            Assert.Null(Assert.Single(read.m_GroupList));
            Assert.Equal(new byte[] { 0xFF, 0xD8, (byte)i }, read.m_FrontImage);
            Assert.Null(read.m_BackImage);
        }
        // After the last record, GetOneCard returns 0.
        Assert.Equal(0, reader.GetOneCard(h, ref read));
        reader.CloseWCXFFile(h);
        File.Delete(strFile);
    }

    [Fact]
    public void File_IsClosedWhenWritingACardOrReadingTheRootFails()
    {
        string strFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".wcxf");
        PPWcxfClass writer = new PPWcxfClass();
        System.IntPtr h = writer.OpenWCXFFile(strFile, 1u);
        writer.WriteRootInfo(h);
        // The note holds a control character, which makes WriteOneCard throw.
        PPWcxfRecord rec = new PPWcxfRecord { m_Note = "bell\u0007" };
        Assert.ThrowsAny<System.Exception>(() => writer.WriteOneCard(h, ref rec));
        writer.CloseWCXFFile(h);

        File.WriteAllText(strFile, "<vcard/>");
        // A file with no WCXF root makes OpenWCXFFile throw.
        Assert.ThrowsAny<System.Exception>(() => new PPWcxfClass().OpenWCXFFile(strFile, 0));
        // This exclusive open only succeeds if both failures released their handles.
        File.Open(strFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        File.Delete(strFile);
    }
}
