/*
 * Checks a user name and password against the User table of the user configuration DataSet.
 */
using System;
using System.Data;

namespace MISAREN.DCOM.ISTUserManagement
{
  /// <summary>终端用户的登录检查</summary>
  public static partial class ISTUserCfg
  {
    public const string UserTableName = "User";
    public const string UserNameColumn = "UserName";
    public const string PasswordColumn = "Password";

    /// <summary>True when the user configuration holds the user with this password.</summary>
    public static bool CheckUserLogin(string _userName, string _password)
    {
      DataTable users = GetUserDataSet().Tables[UserTableName];
      if (null == users)
        return false;
      foreach (DataRow row in users.Rows)
      {
        // The comparison is exact and case-sensitive. A cell that is not a string becomes null
        // through "as" and matches only a null argument.
        if (_userName == row[UserNameColumn] as string && _password == row[PasswordColumn] as string)
          return true;
      }
      return false;
    }
  }
}
