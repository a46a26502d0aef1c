using System;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.Entity;

namespace MISAREN.DCOM.WanM
{
  /// <summary>登录中心服务器</summary>
  public class IscpLogin
  {
    private static IscpLogin instance = new IscpLogin();

    public static IscpLogin GetInstance()
    {
      return instance;
    }

    public CTLInterface CtlInterface { get; set; }
    public UIInterface UiInterface { get; set; }

    public bool DoLogin(string _userName, string _password, string _thumbprint) { throw new NotImplementedException(); }
    public void DoLogOff() { throw new NotImplementedException(); }
    public void OnLinkBroken() { throw new NotImplementedException(); }
    public void SetCommStatus(COMMSTATUS _status, bool _notify) { throw new NotImplementedException(); }
    public void SendLogMsgToISCP(string _format, params object[] _args) { throw new NotImplementedException(); }
    public void ResetXMLMsgOfUserCount() { throw new NotImplementedException(); }
    public void GetMaxLSNum() { throw new NotImplementedException(); }
  }
}
