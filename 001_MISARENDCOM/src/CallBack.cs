/*
 * Declares delegate types for callbacks: file events keyed by an integer file id, log messages
 * with a level, service, system, link and init status, and client file task fetches and list
 * changes.
 */
using System;
using MISAREN.DCOM.Entity;
using MISAREN.Log;


namespace MISAREN.DCOM {
    public delegate void handleOnFileDataDelegate(int FileId);
    public delegate void handleFileOkDelegate(int FileId);
    public delegate void handleNewMessageDelegate(LogLevel level, String message);


    public delegate void handleOnServiceTimeUpdateDelegate();
    public delegate void handleOnSystemUpdateDelegate(string main, string update);
    public delegate void handleOnLinkOKDelegate();
    public delegate void handleOnInitErrorDelegate(string errorReason);

    public delegate void handleOnFileTaskChangedDelegate();
    /// <summary>
    /// Delivers fetched tasks as one array together with a date.
    /// </summary>
    public delegate void handleFetchFileTaskOkDelegate(DateTime date, FileTranTask.ClientFileTask[] files);

    /// <summary>
    /// Each add or remove passes a single task.
    /// </summary>
    public delegate void AddOneFileTaskToTreeListDelegate(FileTranTask.ClientFileTask ClientFileTaskAdded);
    public delegate void RomovedOneFileTaskFromTreeListDelegate(FileTranTask.ClientFileTask ClientFileTaskRemoved);

}
