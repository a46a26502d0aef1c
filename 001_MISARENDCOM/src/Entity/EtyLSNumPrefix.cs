using System;
using System.Collections.Generic;

namespace MISAREN.DCOM.Entity
{
  /// <summary>流水号首位标识: one character per group, unique among the groups</summary>
  public static class EtyLSNumPrefix
  {
    public static string ConvertLSValueToString(LS_VALUE_TYPE _value)
    {
      return _value.ToString().Substring(3);
    }

    /// <summary>Throws ArgumentException for a text that is no prefix.</summary>
    public static LS_VALUE_TYPE ConvertStringToLSValue(string _value)
    {
      return (LS_VALUE_TYPE)Enum.Parse(typeof(LS_VALUE_TYPE), "LS_" + _value.Trim());
    }

    /// <summary>所有未被使用的流水号首位标识</summary>
    public static List<string> GetNonSelectedLSValue(List<LS_VALUE_TYPE> _selected)
    {
      List<string> ret = new List<string>();
      foreach (LS_VALUE_TYPE value in Enum.GetValues(typeof(LS_VALUE_TYPE)))
      {
        if (!_selected.Contains(value))
          ret.Add(ConvertLSValueToString(value));
      }
      return ret;
    }
  }
}
