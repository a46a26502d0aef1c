/*
 * Polls a remote primary gateway machine over .NET Remoting and copies its configuration and
 * cached instruction data to the local machine. StartupThread builds four TCP remoting proxies
 * from the configured primary address and starts a loop in which doSyncThread calls
 * syncProc_Elapsed once per second until StopSyncData becomes true. Each pass checks the remote
 * program version, aligns the local clock with the remote clock, asks for the last-change time of
 * each data category, and fetches and saves only the categories whose times differ from the
 * timestamps kept in static fields here. A static status value keeps most failure states from
 * being logged again on every pass. StopThread only waits for the loop to end, so StopSyncData has
 * to be set to true before it is called.
 */
using System;
using System.Collections.Generic;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Remoting;
using MISAREN.Log;
using MISAREN.DCOM.FileTranTask;
using System.Threading;
using MISAREN.DCOM.DBFile;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.ISTVoucher;
using MISAREN.DCOM.ISTBIZ;
using MISAREN.DCOM.ISTUserManagement;
using MISAREN.DCOM.ISTConfig;

namespace MISAREN.DCOM.SyncDCOMMainPC
{
    /// <summary>
    /// 同步DCOM网关主用机器数据线程
    /// </summary>
    public class SyncDCOMMainPCDataThread
    {
        /// <summary>
        /// 获取同步DCOM网关主用机器数据线程状态(如果运行线程对象未创建,返回"线程未生成")
        /// </summary>
        /// <returns>线程状态</returns>
        public static string GetThreadState()
        {
            string strState = "";

            // The thread reference is null before StartupThread creates it, when StartupThread
            // returns early because no address is set or proxy creation failed, and after
            // StopThread clears it; in those cases a fixed text is returned instead of a thread
            // state.
            if (null == SyncDataThread)
            {
                strState = "线程未生成";
            }
            else
            {
                // While the loop sleeps between passes this usually reads WaitSleepJoin rather
                // than Running, and after the loop exits it reads Stopped until StopThread clears
                // the reference.
                strState = SyncDataThread.ThreadState.ToString();
            }

            return strState;
        }
        #region 线程过程描述
        //线程过程描述
        private static void doSyncThread()
        {
            // The stop flag is read only between passes, so a stop request takes effect after the
            // current pass finishes and its one-second sleep ends.
            while (false == StopSyncData)
            {
                syncProc_Elapsed();

                // Passes run one after another on this single thread, so a slow pass is never
                // overlapped by the next one; the sleep only adds a one-second gap after each
                // pass.
                Thread.Sleep(1000);
            }
        }

        //定时器执行过程
        private static void syncProc_Elapsed()
        {
            // Only exceptions thrown outside the inner per-step try blocks reach the handlers at
            // the end; those inner blocks catch, log and return on their own, so their failures
            // never change the status to Abort, Deny or Other.
            try
            {
                #region 连接D-COM网关主用机器

                DateTime tmpDateTime = DateTime.MinValue;
                // Connectivity probe: the returned time is discarded here. If the remote machine
                // cannot be reached, the exception from this call goes to the handlers at the end
                // of the method.
                r_service.TestService(out tmpDateTime);

                //获取D-COM网关主用机器上的iSynergyCentralPoliceWindows.exe程序的版本号
                string ISCPLoginMainExeVer = r_service.GetISCPLoginMainExeVer();

                //D-COM网关主用机器iSynergyCentralPoliceWindows.exe程序的最小版本号，
                //在该版本号之前的版本，缺少必要的配置查询和配置修改接口
                string VERSION_LIMIT = "20180315";

                //判断D-COM网关主用机器上的iSynergyCentralPoliceWindows.exe程序是否已经更新到配置管理系统可进行配置同步的版本
                if (long.Parse(ISCPLoginMainExeVer) < long.Parse(VERSION_LIMIT))
                {
                    // The error is logged only on the change into VersionError; later passes still
                    // return here every second but stay silent until another status has been set
                    // in between.
                    if (SyncDCOMMainPC_SyncStatus.VersionError != syncStatus)
                    {
                        syncStatus = SyncDCOMMainPC_SyncStatus.VersionError;
                        logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器数据失败(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + "),原因:D-COM网关主用机器程序版本(版本号:" + ISCPLoginMainExeVer + ")为" + VERSION_LIMIT + "之前的旧版本，请更新D-COM网关主用机器程序,");
                    }
                    return;
                }

                // Runs on the first successful pass and again after any failure status, so the
                // success message is logged once per recovery rather than once per second.
                if (SyncDCOMMainPC_SyncStatus.Connected != syncStatus)
                {
                    syncStatus = SyncDCOMMainPC_SyncStatus.Connected;
                    //以下几句，只是为了能在运行器登录到备用机器后，能马上检查到主用机器是否连接成功
                    List<EtyBizRecord> bizrecordlist = new List<EtyBizRecord>();
                    // The result list is discarded; only the fact that the remote business service
                    // answered matters here.
                    r_biz.GetBizRecordList("", out bizrecordlist);
                    bool IsBackForceDisplay;//是否上行指令界面后台强制取回显示的明细数量
                    // One variable receives all six out values because none of them is used; the
                    // call only exercises the remote configuration service.
                    r_istCfg.GetStep(ISTStepCfgType.Other, out IsBackForceDisplay, out IsBackForceDisplay, out IsBackForceDisplay, out IsBackForceDisplay, out IsBackForceDisplay, out IsBackForceDisplay);
                    List<VoucherInfo> voucherinfolist = new List<VoucherInfo>();
                    // The returned voucher list is discarded as well; a failure in any of these
                    // three calls escapes to the handlers at the end of the method.
                    r_voucher.GetVoucherList(-1, DateTime.MinValue, DateTime.MinValue, out voucherinfolist);
                    logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:连接D-COM网关主用机器数据成功(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")");
                }
                #endregion

                #region 同步D-COM网关主用机器系统时间

                //获取D-COM网关主用机器时间
                DateTime DCOMMainPCSystemTime = DateTime.MinValue;
                // A second call is made to read the remote time just before the local time is
                // taken, so the gap between the two readings stays small.
                r_service.TestService(out DCOMMainPCSystemTime);
                DateTime DCOMBackPCSystemTime = DateTime.Now;

                //检查D-COM网关主用机器时间与D-COM网关备用机器时间是否一致
                if (Math.Abs((DCOMMainPCSystemTime - DCOMBackPCSystemTime).Ticks) > 30000000)
                {
                    logger.PublishMsg(LogLevel.Info, "SyncDCOMMainPCLog:" + "当前D-COM网关主用机器的时间为:" + DCOMMainPCSystemTime.ToString() + "，本地时间为:" + DCOMBackPCSystemTime.ToString() + "，程序将会把系统时间调整为D-COM网关主用机器时间");

                    // The format keeps whole seconds only, so the local clock is set to the remote
                    // time with its fraction of a second dropped.
                    ConvFunc.SetLocalTime(DCOMMainPCSystemTime.ToString("yyyyMMddHHmmss"));
                }
                #endregion

                #region 查询DCOM网关主用机器最近一次变化时间|更新配置
                
                List<EtySyncDCOMMainPC_QueryInfo> syncDCOMMainPC_QueryInfolist = new List<EtySyncDCOMMainPC_QueryInfo>();
                try
                {
                    SYNC_DCOMMainPC_RETURNTYPE syncDCOMMainPC_Query_ret = r_service.SyncDCOMMainPC_Query(out syncDCOMMainPC_QueryInfolist);
                    // RetNoLogin and RetError end the pass silently, without changing the status
                    // or logging; the query is simply repeated on the next pass.
                    if (SYNC_DCOMMainPC_RETURNTYPE.RetNoLogin == syncDCOMMainPC_Query_ret)
                    {
                        return;
                    }
                    if (SYNC_DCOMMainPC_RETURNTYPE.RetError == syncDCOMMainPC_Query_ret)
                    {
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Because this inner handler catches every exception, a socket failure during
                    // the query is recorded as QueryFailure, not Abort. Unlike the other failure
                    // states, it is set and logged on every failing pass.
                    syncStatus = SyncDCOMMainPC_SyncStatus.QueryFailure;
                    logger.PublishMsg(LogLevel.Error, "SyncDCOMMainPCLog:查询D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")数据更新时间失败，原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                    return;
                }

                // Each entry names one category with its last remote change time. Any failure
                // while syncing an entry returns from the whole pass, so entries later in the list
                // wait for the next pass; the failed entry is retried because its timestamp was
                // not advanced.
                foreach (EtySyncDCOMMainPC_QueryInfo tmpinfo in syncDCOMMainPC_QueryInfolist)
                {
                    //资金账户配置
                    if (SYNC_DCOMMainPC_TYPE.AccountCfg == tmpinfo.QueryType)
                    {
                        // A difference in either direction triggers a sync, not only a newer
                        // remote time. Because the stored time starts at DateTime.MinValue, the
                        // first successful pass fetches this category unless the remote machine
                        // also reports MinValue.
                        if (0 != DateTime.Compare(tmpinfo.LastTime, accountUpdateTime))
                        {
                            logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:发现D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金账户配置数据有更新！");
                            try
                            {
                                logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:开始同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金账户配置数据！");

                                
                                Object accountDcData = null;
                                // This category is not split by name, so an empty name is passed;
                                // the per-business categories further down pass BizName instead.
                                SYNC_DCOMMainPC_RETURNTYPE accounGetDcDataRet = r_service.SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE.AccountCfg, "", out accountDcData);
                                if (SYNC_DCOMMainPC_RETURNTYPE.RetOK != accounGetDcDataRet)
                                {
                                    logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金账户配置数据失败！");
                                    return;
                                }
                                // A null payload ends the pass without a log entry and without
                                // advancing the timestamp, so the fetch is attempted again on the
                                // next pass.
                                if (null == accountDcData)
                                {
                                    return;
                                }

                                EtySyncDCOMMainPC_AccountData accountdata = accountDcData as EtySyncDCOMMainPC_AccountData;
                                ISTCfg istcfg = new ISTCfg();
                                istcfg.Save(accountdata);
                                // The timestamp advances only after Save returns. If Save throws,
                                // the handler below leaves the old time in place and the category
                                // is fetched again on the next pass.
                                accountUpdateTime = tmpinfo.LastTime;

                                logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:完成同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金账户配置数据！");
                            }
                            catch (Exception ex)
                            {
                                logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金账户配置数据失败！原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                                return;
                            }
                        }
                     }

                    //用户配置
                    if (SYNC_DCOMMainPC_TYPE.UserCfg == tmpinfo.QueryType)
                    {
                        // The arguments are in the opposite order from the account check, but only
                        // "not equal to zero" is tested, so the result is the same.
                        if (0 != DateTime.Compare(userUpdateTime, tmpinfo.LastTime))
                        {
                            logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:发现D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")用户配置数据有更新！");
                            try
                            {
                                logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:开始同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")用户配置数据！");


                                Object userDcData = null;
                                SYNC_DCOMMainPC_RETURNTYPE userGetDcDataRet = r_service.SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE.UserCfg, "", out userDcData);
                                if (SYNC_DCOMMainPC_RETURNTYPE.RetOK != userGetDcDataRet)
                                {
                                    logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")用户配置数据失败！");
                                    return;
                                }
                                if (null == userDcData)
                                {
                                    return;
                                }

                                // The payload is cast with "as" and handed directly to the static
                                // user configuration store; as with the other categories, the
                                // timestamp is set only after this save.
                                UserDataSet userdata = userDcData as UserDataSet;
                                ISTUserCfg.Save(userdata);
                                userUpdateTime = tmpinfo.LastTime;

                                logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:完成同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")用户配置数据！");

                            }
                            catch (Exception ex)
                            {
                                logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")用户配置数据失败！原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                                return;
                            }
                        }
                    }

                    //RTGS配置
                    if (SYNC_DCOMMainPC_TYPE.RTGSCfg == tmpinfo.QueryType)
                    {
                        // Same rule as the other categories: any difference from the stored RTGS
                        // time, starting from DateTime.MinValue, triggers a full fetch and save.
                        if (0 != DateTime.Compare(rtgsUpdateTime, tmpinfo.LastTime))
                        {
                            logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:发现D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")RTGS配置数据有更新！");
                            try
                            {
                                logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:开始同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")RTGS配置数据！");

                                
                                Object rtgsDcData = null;
                                SYNC_DCOMMainPC_RETURNTYPE rtgsGetDcDataRet = r_service.SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE.RTGSCfg, "", out rtgsDcData);
                                if (SYNC_DCOMMainPC_RETURNTYPE.RetOK != rtgsGetDcDataRet)
                                {
                                    logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")RTGS配置数据失败！");
                                    return;
                                }
                                if (null == rtgsDcData)
                                {
                                    return;
                                }

                                RTGSConfigDS rtgsdata = rtgsDcData as RTGSConfigDS;
                                // The RTGS payload is written through the voucher manager's file
                                // save, not a dedicated RTGS store.
                                ISTManageVoucher.SaveRTGSCfgFile(rtgsdata);
                                rtgsUpdateTime = tmpinfo.LastTime;

                                logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:完成同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")RTGS配置数据！");

                            }
                            catch (Exception ex)
                            {
                                logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")RTGS配置数据失败！原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                                return;
                            }
                        }
                    }

                    //资金上行指令缓存
                    if (SYNC_DCOMMainPC_TYPE.ZJSXVoucherCache == tmpinfo.QueryType)
                    {
                        // The voucher cache has a single timestamp, unlike the business caches
                        // below, which are tracked per business name.
                        if (0 != DateTime.Compare(voucherUpdateTime, tmpinfo.LastTime))
                        {
                            logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:发现D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金上行指令缓存数据有更新！");
                            try
                            {
                                logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:开始同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金上行指令缓存数据！");


                                Object voucherDcData = null;
                                SYNC_DCOMMainPC_RETURNTYPE voucherGetDcDataRet = r_service.SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE.ZJSXVoucherCache, "", out voucherDcData);
                                if (SYNC_DCOMMainPC_RETURNTYPE.RetOK != voucherGetDcDataRet)
                                {
                                    logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金上行指令缓存数据失败！");
                                    return;
                                }
                                if (null == voucherDcData)
                                {
                                    return;
                                }

                                VoucherDataSet voucherdata = voucherDcData as VoucherDataSet;
                                // After this save returns, voucherUpdateTime takes the remote
                                // time, which stops the same data from being fetched again until
                                // that time changes.
                                ISTManageVoucher.Save(voucherdata);
                                voucherUpdateTime = tmpinfo.LastTime;

                                logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:完成同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金上行指令缓存数据！");

                            }
                            catch (Exception ex)
                            {
                                logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")资金上行指令缓存数据失败！原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                                return;
                            }
                        }
                    }

                    //业务(XML指令)上行指令缓存
                    if (SYNC_DCOMMainPC_TYPE.BizVoucherCache == tmpinfo.QueryType)
                    {
                        bool hasUpdate = false;
                        // Timestamps are kept per business name. A name not seen before counts as
                        // updated, so each new business is fetched the first time it appears in
                        // the query result.
                        if (!xmlUpdateTime.ContainsKey(tmpinfo.BizName))
                            hasUpdate = true;
                        else
                        {
                            if (0 != DateTime.Compare(xmlUpdateTime[tmpinfo.BizName], tmpinfo.LastTime))
                                hasUpdate = true;
                        }
                            
                        if (hasUpdate == true)
                        {
                            logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:发现D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")" + tmpinfo.BizName +  "业务(XML指令)上行指令缓存数据有更新！");
                            try
                            {
                                logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:开始同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")" + tmpinfo.BizName + "业务(XML指令)上行指令缓存数据！");


                                Object voucherDcData = null;
                                // The business name selects which business's cache is returned;
                                // the same name then keys the stored timestamp.
                                SYNC_DCOMMainPC_RETURNTYPE voucherGetDcDataRet = r_service.SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE.BizVoucherCache, tmpinfo.BizName, out voucherDcData);
                                if (SYNC_DCOMMainPC_RETURNTYPE.RetOK != voucherGetDcDataRet)
                                {
                                    logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")" + tmpinfo.BizName + "业务(XML指令)上行指令缓存数据失败！");
                                    return;
                                }
                                if (null == voucherDcData)
                                {
                                    return;
                                }

                                BizInfo bizVoucherData = voucherDcData as BizInfo;
                                ISTManageBIZ.Save(bizVoucherData);
                                // The indexer adds the entry for a new business name or overwrites
                                // the time of an existing one.
                                xmlUpdateTime[tmpinfo.BizName] = tmpinfo.LastTime;

                                logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:完成同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")" + tmpinfo.BizName + "业务(XML指令)上行指令缓存数据！");

                            }
                            catch (Exception ex)
                            {
                                logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")" + tmpinfo.BizName + "业务(XML指令)上行指令缓存数据失败！原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                                return;
                            }
                        }
                    }

                    //DCOM配置数据(LSNum)
                    if (SYNC_DCOMMainPC_TYPE.DCOMCfgData == tmpinfo.QueryType)
                    {
                        bool hasUpdate = false;
                        // Same per-name rule as the business caches, keyed by configuration type
                        // name; an unseen type is always fetched.
                        if (!dcomCfgUpdateTime.ContainsKey(tmpinfo.BizName))
                            hasUpdate = true;
                        else
                        {
                            if (0 != DateTime.Compare(dcomCfgUpdateTime[tmpinfo.BizName], tmpinfo.LastTime))
                                hasUpdate = true;
                        }

                        if (hasUpdate == true)
                        {
                            logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:发现D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")DCOM配置数据(" + tmpinfo.BizName + ")有更新！");
                            try
                            {
                                logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:开始同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")DCOM配置数据(" + tmpinfo.BizName + ")数据！");


                                Object dcomCfgDcData = null;
                                SYNC_DCOMMainPC_RETURNTYPE dcomCfgGetDcDataRet = r_service.SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE.DCOMCfgData, tmpinfo.BizName, out dcomCfgDcData);
                                if (SYNC_DCOMMainPC_RETURNTYPE.RetOK != dcomCfgGetDcDataRet)
                                {
                                    logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")DCOM配置数据(" + tmpinfo.BizName + ")失败！");
                                    return;
                                }
                                if (null == dcomCfgDcData)
                                {
                                    return;
                                }

                                EtySyncDCOMMainPC_DCOMCfgData dcomCfgData = dcomCfgDcData as EtySyncDCOMMainPC_DCOMCfgData;
                                // Type names are matched by exact, case-sensitive string
                                // comparison. Each matched block changes the shared configuration
                                // instance and then calls Save, so every group is written out
                                // separately.
                                if (tmpinfo.BizName == "DcomCfg_LSNum_Type")
                                {
                                    // Int32.Parse throws FormatException for non-numeric text and
                                    // OverflowException for values outside the int range; the
                                    // handler below logs the error, Save and the timestamp update
                                    // are skipped, and the group is fetched again on the next
                                    // pass.
                                    ConfigInfoXML.GetInstance().ZJSXLSNum = Int32.Parse(dcomCfgData.ZJSXLSNum);
                                    ConfigInfoXML.GetInstance().XMLSXLSNum = Int32.Parse(dcomCfgData.XMLSXLSNum);
                                    ConfigInfoXML.GetInstance().XMLStreamLSNum = Int32.Parse(dcomCfgData.XMLStreamLSNum);

                                    ConfigInfoXML.GetInstance().Save();
                                }
                                if (tmpinfo.BizName == "DcomCfg_NetCfg_Type")
                                {
                                    // The remote server address list replaces the local one
                                    // through the configuration setter before the file is saved.
                                    ConfigInfoXML.GetInstance().Set_ServerIPAddressConfigValue(dcomCfgData.ServerIpAddressList);

                                    ConfigInfoXML.GetInstance().Save();
                                }
                                if (tmpinfo.BizName == "DcomCfg_XMLCfg_Type")
                                {
                                    ConfigInfoXML.GetInstance().Set_XMLSTRMUserInfo(dcomCfgData.XMLSTRMUIUserList);

                                    ConfigInfoXML.GetInstance().Save();
                                }
                                if (tmpinfo.BizName == "DcomCfg_Other_Type")
                                {
                                    // bool.Parse accepts only "True" or "False", ignoring case and
                                    // surrounding white space; any other text throws, which leads
                                    // to the same retry path as a failed number parse.
                                    ConfigInfoXML.GetInstance().SendRate = Int32.Parse(dcomCfgData.SendRate);
                                    ConfigInfoXML.GetInstance().RecvRate = Int32.Parse(dcomCfgData.RecvRate);
                                    ConfigInfoXML.GetInstance().UseEKey = bool.Parse(dcomCfgData.UseEkey);
                                    ConfigInfoXML.GetInstance().IsLogXMLData = bool.Parse(dcomCfgData.IsLogXMLData);
                                    ConfigInfoXML.GetInstance().StoreFileDateCount = Int32.Parse(dcomCfgData.StoreFileDateCount);
                                    ConfigInfoXML.GetInstance().AutoBackup = bool.Parse(dcomCfgData.AutoBackup);
                                    ConfigInfoXML.GetInstance().AutoDnldMDTypeFile = bool.Parse(dcomCfgData.AutoDnldMDTypeFile);

                                    ConfigInfoXML.GetInstance().Save();
                                }
                                // The timestamp is recorded even for a type name that matches none
                                // of the four blocks above, so such a name is not fetched again
                                // until its remote time changes.
                                dcomCfgUpdateTime[tmpinfo.BizName] = tmpinfo.LastTime;

                                logger.PublishMsg(LogLevel.Info, true, "SyncDCOMMainPCLog:完成同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")DCOM配置数据(" + tmpinfo.BizName + ")！");

                            }
                            catch (Exception ex)
                            {
                                logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")DCOM配置数据(" + tmpinfo.BizName + ")失败！原因:" + ex.Message + ",位置:" + ex.StackTrace + ",类型:" + ex.GetType().ToString());
                                return;
                            }
                        }
                    }
                }

                #endregion
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                // Logged only on the change into Abort, so a primary machine that stays
                // unreachable produces one log entry instead of one per second.
                if (SyncDCOMMainPC_SyncStatus.Abort != syncStatus)
                {
                    syncStatus = SyncDCOMMainPC_SyncStatus.Abort;
                    logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:D-COM网关主用机器连接失败(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + "),原因:" + ex.Message);
                }
            }
            catch (Exception ex)
            {
                // A denied login is recognised only by this exact message text; any other message
                // falls through to the Other status.
                if (ex.Message == "不可以登录到D-COM网关备用机器")
                {
                    if (SyncDCOMMainPC_SyncStatus.Deny != syncStatus)
                    {
                        syncStatus = SyncDCOMMainPC_SyncStatus.Deny;
                        logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器数据失败(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + "),原因:" + ex.Message);
                    }
                }
                else
                {
                    // Unexpected errors are also logged only on the change into Other, so repeated
                    // failures of different kinds that all map to Other are logged once.
                    if (SyncDCOMMainPC_SyncStatus.Other != syncStatus)
                    {
                        syncStatus = SyncDCOMMainPC_SyncStatus.Other;
                        logger.PublishMsg(LogLevel.Error, true, "SyncDCOMMainPCLog:同步D-COM网关主用机器数据失败(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + "),原因:" + ex.Message);
                    }
                }
                return;
            }
        }
        #endregion

        #region 启动线程
        //日志组件
        static ILog logger = FileTaskManager.GetInstance().Logger;
        //同步DCOM网关主用机器数据执行线程
        static Thread SyncDataThread = null;//线程对象
        /// <summary>
        /// Public so that shutdown code can end the loop; StartupThread also reads it and starts
        /// nothing while it is true.
        /// </summary>
        public static bool StopSyncData = false;//停止同步DCOM网关主用机器数据
        /// <summary>
        /// Starting at Init means the first outcome of any kind differs from the stored status and
        /// is therefore logged.
        /// </summary>
        static SyncDCOMMainPC_SyncStatus syncStatus = SyncDCOMMainPC_SyncStatus.Init;//同步状态
        /// <summary>
        /// These four start at DateTime.MinValue, so each category is fetched on the first
        /// successful pass and afterwards only when the remote time changes.
        /// </summary>
        static DateTime accountUpdateTime = DateTime.MinValue;//资金账户配置更新时间
        static DateTime userUpdateTime = DateTime.MinValue;//用户配置更新时间
        static DateTime rtgsUpdateTime = DateTime.MinValue;//RTGS配置更新时间
        static DateTime voucherUpdateTime = DateTime.MinValue;//资金上行指令缓存更新时间
        /// <summary>
        /// Both dictionaries are read and written only inside syncProc_Elapsed, so all access comes
        /// from the sync thread.
        /// </summary>
        static Dictionary<string, DateTime> xmlUpdateTime = new Dictionary<string, DateTime>();//业务(XML指令)一级版本配置上次更新时间Key:业务名称 ,Value:时间
        static Dictionary<string, DateTime> dcomCfgUpdateTime = new Dictionary<string, DateTime>();//DCOM配置数据上次更新时间Key:配置类型(DcomCfg_LSNum_Type/DcomCfg_NetCfg_Type/DcomCfg_XMLCfg_Type/DcomCfg_Other_Type),Value:时间

        /// <summary>
        /// The proxies are assigned by StartupThread; calls through them fail until then. All sync
        /// traffic goes through r_service, while the other three are used only for the connection
        /// check.
        /// </summary>
        public static IRemotingService r_service = null;
        public static IBIZ r_biz = null;
        public static IISTCfg r_istCfg = null;
        public static IVoucher r_voucher = null;        

        //线程入口调用方法
        public static int StartupThread()
        {
            // If the stop flag is already set, nothing is created and 0 is returned.
            if (StopSyncData == false)
            {
                #region 连接DCOM网关主用机器
                // An empty address, or one equal to "...", is treated as not set; the thread is
                // then never created and GetThreadState keeps reporting that it does not exist.
                if (String.IsNullOrEmpty(ConfigInfoXML.GetInstance().DCOMMainPCAddress) || String.Compare(ConfigInfoXML.GetInstance().DCOMMainPCAddress, "...") == 0)
                {
                    logger.PublishMsg(LogLevel.Info, "SyncDCOMMainPCLog:未设置D-COM网关主用机器IP地址,停止启动D-COM网关主用机器数据线程");
                    return 0;
                }

                try
                {
                    r_service = (IRemotingService)Activator.GetObject(typeof(IRemotingService), "tcp://" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ":" + RemotingConfig.RemotingPort + "/" + "IRemotingService");
                    r_istCfg = (IISTCfg)Activator.GetObject(typeof(IISTCfg), "tcp://" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ":" + MISAREN.DCOM.Entity.RemotingConfig.RemotingPort + "/" + "IISTCfg");
                    r_voucher = (IVoucher)Activator.GetObject(typeof(IVoucher), "tcp://" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ":" + MISAREN.DCOM.Entity.RemotingConfig.RemotingPort + "/" + "IVoucher");
                    r_biz = (IBIZ)Activator.GetObject(typeof(IBIZ), "tcp://" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ":" + MISAREN.DCOM.Entity.RemotingConfig.RemotingPort + "/" + "IBIZ");
                }
                catch (Exception ex)
                {
                    logger.PublishMsg(LogLevel.Info, "SyncDCOMMainPCLog:创建远程对象(IP地址:" + ConfigInfoXML.GetInstance().DCOMMainPCAddress + ")失败！原因:" + ex.Message + ",停止启动D-COM网关主用机器数据线程");
                    return 0;
                }
                #endregion

                //创建并启动线程
                SyncDataThread = new Thread(new ThreadStart(doSyncThread));
                SyncDataThread.Start();

                logger.PublishMsg(LogLevel.Info, "Startup SyncDataThread");
            }
            // 0 is returned on every path, whether or not the thread was started, so callers
            // cannot tell from the result whether startup succeeded.
            return 0;
        }

        //进程退出调用方法
        public static int StopThread()
        {
            // The thread reference is null when nothing was started, and StopThread then does
            // nothing.
            if (null != SyncDataThread)
            {
                logger.PublishMsg(LogLevel.Info, "Stop SyncDataThread,ThreadState:" + SyncDataThread.ThreadState);
                // Polls every 100 ms until the loop ends. This method does not set StopSyncData
                // itself, so it returns only after the flag has been set and the current pass and
                // its sleep have finished.
                while (SyncDataThread.IsAlive)
                {
                    Thread.Sleep(100);
                }

                // Clearing the reference makes GetThreadState report again that the thread has not
                // been created.
                SyncDataThread = null;
                logger.PublishMsg(LogLevel.Info, "停止同步DCOM网关主用机器数据线程成功");
            }

            return 0;
        }
        #endregion

        /// <summary>
        /// 同步状态
        /// </summary>
        private enum SyncDCOMMainPC_SyncStatus : int
        {
            /// <summary>
            /// Init is only the starting value. Abort, Connected, Deny, VersionError and Other are
            /// logged only when the status changes into them, while QueryFailure is set and logged
            /// on every failed query.
            /// </summary>
            Init = 0,
            Abort = 1,
            Connected = 2,
            Deny = 3,
            QueryFailure = 4,
            GetFailure = 5,
            VersionError = 6,
            Other = 7,
        }
    }
}
