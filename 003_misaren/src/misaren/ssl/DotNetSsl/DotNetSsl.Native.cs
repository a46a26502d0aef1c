using System;
using System.Runtime.InteropServices;

namespace misaren.ssl.DotNetSsl
{
    public partial class X509Certificate
    {
        /// <summary>A view over the certificate held in a native config or connection info.</summary>
        unsafe internal X509Certificate(misaren.util.CertHandle* cert)
        {
            m_cert = cert;
        }

        /// <summary>The memory belongs to the owner of the view, so only the view is dropped.</summary>
        unsafe virtual protected void Dispose([MarshalAs(UnmanagedType.U1)] bool realDispose)
        {
            m_cert = null;
        }
    }

    public partial class EVP_PKEY
    {
        unsafe internal EVP_PKEY(misaren.util.PKeyHandle* pKey)
        {
            m_pKey = pKey;
        }

        unsafe virtual protected void Dispose([MarshalAs(UnmanagedType.U1)] bool realDispose)
        {
            m_pKey = null;
        }
    }
}
