using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.FileTranTask;
using MISAREN.Log;

/// <summary>A main window for the tests: what the controller shows it is recorded.</summary>
class FakeWindow : UIInterface, IWorkerEvt
{
  public readonly List<string> Messages = new List<string>();
  public volatile bool LinkOK, TimeUpdated, ConnectEnabled;
  public volatile int ListCount = -1;
  // The level by number: ERROR and Error are one value under two names.
  public void NewMessage(LogLevel _level, string _message) { lock (Messages) Messages.Add((int)_level + ":" + _message); }
  public void ChangeCommunicationStateIcon(bool _linkOK) { LinkOK = _linkOK; }
  public void ChangeCommunicationButtonStatus(bool _connectEnabled, bool _disconnectEnabled) { ConnectEnabled = _connectEnabled; }
  public void OnServiceTimeUpdate() { TimeUpdated = true; }
  public void OnLinkOK() { }
  public void OnFetchFileTaskOk(DateTime _date, ClientFileTask[] _files) { ListCount = _files.Length; }
  public void OnFileData(int _fileId) { }
  public void OnFileOk(int _fileId) { }
  public bool Said(string _part) { lock (Messages) return Messages.Any(m => m.Contains(_part)); }
}

static class TestPorts
{
  /// <summary>A loopback port nothing listens on now.</summary>
  public static int Free()
  {
    TcpListener l = new TcpListener(IPAddress.Loopback, 0);
    l.Start();
    int port = ((IPEndPoint)l.LocalEndpoint).Port;
    l.Stop();
    return port;
  }
}
