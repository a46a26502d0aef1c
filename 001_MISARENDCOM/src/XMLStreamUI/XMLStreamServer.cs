using System;

namespace MISAREN.DCOM.XMLStreamUI
{
  /// <summary>XML流接口服务</summary>
  public class XMLStreamServer
  {
    private static XMLStreamServer instance = new XMLStreamServer();

    public static XMLStreamServer GetInstance()
    {
      return instance;
    }

    public void Start() { throw new NotImplementedException(); }
    public void Quit() { throw new NotImplementedException(); }
    public void KickOutAllUser() { throw new NotImplementedException(); }
  }
}
