/*
 * Non-owning managed view of a native SSL config that lives inside a connection or listener
 * config. The internal constructor supplies the pointer, and this class never allocates or frees
 * it; with no Dispose, its lifetime depends entirely on the struct that contains it. Boolean and
 * numeric settings are written in place, and the file path and password properties are read-only
 * string copies. The certificate and private key are assigned through native helpers and read back
 * as wrappers into the same memory.
 */
using System;
using misaren.util;
using static NativeModule;

namespace misaren.WanM.DotNetWanM
{
    /// <summary>
    /// 连接创建信息中的 SSL 相关信息类(托管版本)
    /// </summary>
    /// <remarks>非线程安全</remarks>
    public sealed class SslConfig
    {
        unsafe public Boolean UseSsl
        {
            set
            {
                try
                {
                    // Writes through to the owning config immediately, because m_sslCfg points
                    // into it.
                    m_sslCfg->mUseSsl = value;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
            get
            {
                try
                {
                    return (*m_sslCfg).mUseSsl;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public int CertificationMode
        {
            get
            {
                try
                {
                    // Any int is accepted; the wrapper does not restrict it to particular modes.
                    return m_sslCfg->mCertificationMode;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    m_sslCfg->mCertificationMode = value;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public string CaCertificationPath
        {
            get
            {
                try
                {
                    // Copies the native text into a new managed string; there is no setter in this
                    // class.
                    return new String(c_str(&m_sslCfg->mCaCert));
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public string LocalCertificationPath
        {
            get
            {
                try
                {
                    return new String(c_str(&m_sslCfg->mLocalCertRef));
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public string PrivateKeyFile
        {
            get
            {
                try
                {
                    return new String(c_str(&m_sslCfg->mPrivateKeyFile));
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public string PrivateKeyPassword
        {
            get
            {
                try
                {
                    // Returned as an ordinary managed string copy.
                    return new String(c_str(&m_sslCfg->mPrivateKeyPassword));
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public Boolean VerifyPeer
        {
            set
            {
                try
                {
                    m_sslCfg->mVerifyPeer = value;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
            get
            {
                try
                {
                    return (*m_sslCfg).mVerifyPeer;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public misaren.ssl.DotNetSsl.X509Certificate X509Cert
        {
            set
            {
                try
                {
                    // CertAssign receives the embedded certificate slot as target and the given
                    // wrapper's handle as source. KeepAlive(value) keeps that wrapper alive until
                    // the call is over, and a null value throws at WrappedRef.
                    CertAssign(&m_sslCfg->mX509cert, value.WrappedRef());
                }
                finally
                {
                    System.GC.KeepAlive(this);
                    System.GC.KeepAlive(value);
                }
            }
            get
            {
                try
                {
                    // The returned wrapper points at the certificate slot inside this struct, not
                    // at a separate allocation.
                    return new misaren.ssl.DotNetSsl.X509Certificate(&(m_sslCfg->mX509cert));
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public misaren.ssl.DotNetSsl.EVP_PKEY PrivateKey
        {
            set
            {
                try
                {
                    // PKeyAssign fills the embedded key slot from the given wrapper's handle,
                    // under the same KeepAlive and null rules as X509Cert.
                    PKeyAssign(&m_sslCfg->mPrivateKey, value.WrappedRef());
                }
                finally
                {
                    System.GC.KeepAlive(this);
                    System.GC.KeepAlive(value);
                }
            }
            get
            {
                try
                {
                    return new misaren.ssl.DotNetSsl.EVP_PKEY(&(m_sslCfg->mPrivateKey));
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public UInt32 HandShakeTimeout
        {
            get
            {
                try
                {
                    // The native field is signed, and the two casts round-trip: for example,
                    // 3000000000 is stored as -1294967296 and read back as 3000000000.
                    return (UInt32)(*m_sslCfg).mHandShakeTimeout;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    m_sslCfg->mHandShakeTimeout = (Int32)value;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public Boolean IsValid
        {
            get
            {
                try
                {
                    // Native check of the whole SSL struct; none of the setters above validate
                    // anything.
                    return SslCfgIsValid(m_sslCfg);
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Private and empty, so outside code cannot create a view without a native pointer.
        /// </summary>
        private SslConfig()
        {

        }

        unsafe internal SslConfig(misaren.WanM.SslConfig* sslCfg)
        {
            // Stores the pointer as given, without copying it or taking ownership.
            m_sslCfg = sslCfg;
        }

        unsafe internal misaren.WanM.SslConfig* WrappedRef()
        {
            return m_sslCfg;
        }

        /// <summary>
        /// Its lifetime belongs to the containing config; this class never frees it.
        /// </summary>
        unsafe private misaren.WanM.SslConfig* m_sslCfg;
    }
}
