/*
 * Declares the two callback contracts the controller relies on: one for the main window's
 * messages, link icon, button states and time updates, and one for file tasks, giving a date's
 * fetched task list and then data and completion per file id.
 */
using System;
using MISAREN.DCOM.FileTranTask;
using MISAREN.Log;

namespace MISAREN.DCOM.ControlerInterface
{
  /// <summary>主窗口为控制器提供的接口</summary>
  public interface UIInterface
  {
    void NewMessage(LogLevel _level, string _message);
    void ChangeCommunicationStateIcon(bool _linkOK);
    void ChangeCommunicationButtonStatus(bool _connectEnabled, bool _disconnectEnabled);
    void OnServiceTimeUpdate();
    void OnLinkOK();
  }

  /// <summary>文件任务的回调 (see the delegates of CallBack.cs)</summary>
  public interface IWorkerEvt
  {
    void OnFetchFileTaskOk(DateTime _date, ClientFileTask[] _files);
    void OnFileData(int _fileId);
    void OnFileOk(int _fileId);
  }
}
