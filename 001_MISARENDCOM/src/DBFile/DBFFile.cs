/*
 * Writes and patches dBase III table files directly as bytes. Create lays down a header, one
 * descriptor per character field and the end marks, with no records. GetLastUpdate and
 * SetLastUpdate read and rewrite the three date bytes after the version byte.
 */
using System;
using System.IO;
using System.Text;

namespace MISAREN.DCOM.DBFile
{
  /// <summary>dBase表文件: whole-file work on a dBase III table (character fields only)</summary>
  public static class DBFFile
  {
    /// <summary>Writes an empty dBase III table with the given character fields (name, width).</summary>
    public static void Create(string _path, string[] _names, int[] _widths)
    {
      // One byte per record beyond the fields holds the deletion flag, so widths 10 and 8 give 19.
      int recordLen = 1;
      foreach (int w in _widths)
        recordLen += w;
      using (BinaryWriter bw = new BinaryWriter(File.Create(_path)))
      {
        bw.Write((byte)0x03);
        WriteDate(bw, DateTime.Today);
        bw.Write(0);                                   // 记录数
        // 32 header bytes, 32 per field descriptor and one terminator: two fields give 97.
        bw.Write((short)(32 + 32 * _names.Length + 1)); // 文件头长度
        bw.Write((short)recordLen);                    // 记录长度
        bw.Write(new byte[20]);
        for (int i = 0; i < _names.Length; i++)
        {
          byte[] name = new byte[11];
          // Names are cut to 10 ASCII bytes; the eleventh stays zero as terminator.
          Encoding.ASCII.GetBytes(_names[i], 0, Math.Min(10, _names[i].Length), name, 0);
          bw.Write(name);
          bw.Write((byte)'C');
          bw.Write(new byte[4]);
          bw.Write((byte)_widths[i]);
          bw.Write(new byte[15]);
        }
        bw.Write((byte)0x0D);
        bw.Write((byte)0x1A);
      }
    }

    /// <summary>文件头中的最后更新日期</summary>
    public static DateTime GetLastUpdate(string _path)
    {
      using (FileStream fs = File.OpenRead(_path))
      {
        byte[] head = new byte[4];
        if (fs.Read(head, 0, 4) < 4 || head[0] != 0x03)
          throw new InvalidDataException(_path + "不是dBase表文件");
        // The year byte counts from 1900, so only 1900 to 2155 can be stored.
        return new DateTime(1900 + head[1], head[2], head[3]);
      }
    }

    public static void SetLastUpdate(string _path, DateTime _date)
    {
      using (FileStream fs = new FileStream(_path, FileMode.Open, FileAccess.Write))
      {
        fs.Position = 1;
        WriteDate(new BinaryWriter(fs), _date);
      }
    }

    private static void WriteDate(BinaryWriter _bw, DateTime _date)
    {
      _bw.Write((byte)(_date.Year - 1900));
      _bw.Write((byte)_date.Month);
      _bw.Write((byte)_date.Day);
      _bw.Flush();
    }
  }
}
