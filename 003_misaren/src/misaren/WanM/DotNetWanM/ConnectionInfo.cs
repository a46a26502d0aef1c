/*
 * Read-only managed snapshot of a native connection's details. Both constructors allocate a
 * private native struct with CreateConnInfo. The internal constructor fills it from a source
 * pointer through ConnectionInfoTransform, so the source is never retained. Numeric properties
 * read fields directly, strings are copied out into new managed strings, and the two timestamps
 * are converted to local DateTime values. The peer certificate is exposed as a wrapper pointing
 * into this object's own struct.
 */
using System;
using misaren.ssl.DotNetSsl;
using static NativeModule;

namespace misaren.WanM.DotNetWanM
{
    /// <summary>
    /// 连接信息类
    /// </summary>
    public sealed partial class ConnectionInfo : IDisposable
    {
        /// <summary>
        /// Both branches release the contents with delete_ConnectionInfo, free the struct with
        /// delete, and clear the pointer, so a repeated call does nothing.
        /// </summary>
        unsafe protected void Dispose(Boolean realDispose)
        {
            if (realDispose)
            {
                // 释放连接信息
                if (m_connInfo != null)
                {
                    delete_ConnectionInfo(m_connInfo);
                    delete(m_connInfo);
                }

                m_connInfo = null;
            }
            else
            {
                // 释放连接信息
                if (m_connInfo != null)
                {
                    delete_ConnectionInfo(m_connInfo);
                    delete(m_connInfo);
                }

                m_connInfo = null;
            }
        }

        unsafe public string PeerIp
        {
            get
            {
                try
                {
                    // c_str gives a pointer to the native text, and new string copies the
                    // characters, so the returned string outlives Dispose.
                    return new string(c_str(&m_connInfo->mPeerIp));
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public UInt16 Port
        {
            get
            {
                try
                {
                    // Port is UInt16, so it always lies between 0 and 65535.
                    return (*m_connInfo).mPort;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public misaren.ssl.DotNetSsl.X509Certificate PeerCertification
        {
            get
            {
                try
                {
                    // The certificate wrapper points into m_connInfo and holds no reference back
                    // to this object, so it is usable only while this ConnectionInfo is alive and
                    // undisposed.
                    return new misaren.ssl.DotNetSsl.X509Certificate(&(m_connInfo->mPeerCertification));
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public Int64 SendMessageCount
        {
            get
            {
                try
                {
                    return (*m_connInfo).mSendMessageCount;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public Int64 RecvMessageCount
        {
            get
            {
                try
                {
                    return (*m_connInfo).mRecvMessageCount;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public Int64 SendBytes
        {
            get
            {
                try
                {
                    return (*m_connInfo).mSendBytes;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public Int64 RecvBytes
        {
            get
            {
                try
                {
                    return (*m_connInfo).mRecvBytes;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public DateTime LastSendTime
        {
            get
            {
                // The default DateTime (DateTime.MinValue) is returned when _localtime64 cannot
                // convert the stored time.
                DateTime dt = new DateTime();

                tm *ptm = _localtime64(&m_connInfo->mLastSendTime);
                if (ptm != null)
                {
                    // struct tm stores years since 1900 and months counted from 0, so both are
                    // shifted; for example, tm_mon 0 becomes month 1 of the DateTime.
                    dt = new DateTime(ptm->tm_year + 1900, ptm->tm_mon + 1,
                        ptm->tm_mday, ptm->tm_hour, ptm->tm_min, ptm->tm_sec);
                }
                
                System.GC.KeepAlive(this);
                return dt;
            }
        }

        unsafe public DateTime LastRecvTime
        {
            get
            {
                DateTime dt = new DateTime();

                // Same conversion as LastSendTime, applied to mLastRecvTime.
                tm *ptm = _localtime64(&m_connInfo->mLastRecvTime);
                if (ptm != null)
                {
                    dt = new DateTime(ptm->tm_year + 1900, ptm->tm_mon + 1,
                        ptm->tm_mday, ptm->tm_hour, ptm->tm_min, ptm->tm_sec);
                }

                System.GC.KeepAlive(this);
                return dt;
            }
        }

        /// <summary>
        /// Private, so code outside the class gets instances only through the internal copying
        /// constructor.
        /// </summary>
        unsafe private ConnectionInfo()
        {
            m_connInfo = CreateConnInfo();
        }

        unsafe internal ConnectionInfo(misaren.WanM.ConnectionInfo *connInfo)
        {
            // The copy target must exist before ConnectionInfoTransform writes into it.
            m_connInfo = CreateConnInfo();
            ConnectionInfoTransform(m_connInfo, connInfo);
        }

        unsafe internal misaren.WanM.ConnectionInfo* WrappedRef()
        {
            return m_connInfo;
        }

        #region IDisposable 成员

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Set by both constructors; there is no field initializer.
        /// </summary>
        unsafe private misaren.WanM.ConnectionInfo* m_connInfo;
    }
}
