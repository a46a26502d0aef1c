/*
 * Records each terminal user's latest login by name, with lookups and updates locked on the one
 * dictionary so threads don't interleave.
 */
using System;
using System.Collections.Generic;

namespace MISAREN.DCOM.Common
{
  /// <summary>一个终端用户的登录记录</summary>
  [Serializable]
  public class ISTUserLoginInfo
  {
    public string UserName;
    public DateTime LoginTime;
  }

  /// <summary>终端用户的登录记录</summary>
  public partial class GlobalBuffer
  {
    private readonly Dictionary<string, ISTUserLoginInfo> istUserLogins = new Dictionary<string, ISTUserLoginInfo>();

    /// <summary>The user's login record, or null when the user has not logged in.</summary>
    public ISTUserLoginInfo FindISTUserLogin(string _userName)
    {
      lock (istUserLogins)
      {
        ISTUserLoginInfo info;
        istUserLogins.TryGetValue(_userName, out info);
        return info;
      }
    }

    public void AddISTUserLogin(string _userName)
    {
      lock (istUserLogins)
      {
        // Assigning by key rather than Add means a repeat login replaces the earlier record and
        // its time instead of throwing.
        istUserLogins[_userName] = new ISTUserLoginInfo { UserName = _userName, LoginTime = DateTime.Now };
      }
    }
  }
}
