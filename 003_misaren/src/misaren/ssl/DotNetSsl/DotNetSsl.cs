/*
 * Managed collection and handle types for SSL material. The two collection classes are plain
 * generic lists whose DefaultMember attribute names the indexer Item. X509Certificate and EVP_PKEY
 * keep a native handle and expose it through WrappedRef. EKey owns its handle and, when disposed,
 * frees the key inside it with EVP_PKEY_free before deleting the handle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using misaren.util;
using static NativeModule;

namespace misaren.ssl.DotNetSsl
{
    [System.Reflection.DefaultMemberAttribute("Item")]
    public class X509Collection : System.Collections.Generic.List<X509Certificate>
    {

    }

    [System.Reflection.DefaultMemberAttribute("Item")]
    public class EKeyCollection : System.Collections.Generic.List<EKey>
    {

    }

    public partial class X509Certificate : IDisposable
    {
        unsafe private misaren.util.CertHandle* m_cert;

        unsafe private X509Certificate()
        {

        }

        /// <summary>
        /// Returns the stored handle without giving up ownership.
        /// </summary>
        unsafe internal misaren.util.CertHandle* WrappedRef()
        {
            return m_cert;
        }

        #region IDisposable 成员

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }

    public partial class EVP_PKEY : IDisposable
    {
        unsafe private misaren.util.PKeyHandle* m_pKey;

        unsafe private EVP_PKEY()
        {

        }

        unsafe internal misaren.util.PKeyHandle* WrappedRef()
        {
            return m_pKey;
        }
       
        #region IDisposable 成员

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }

    public class EKey : IDisposable
    {
        unsafe private misaren.util.EKeyHandle* m_ekey;

        /// <summary>
        /// Both branches do the same work, the false branch reaching it through FreeUnmanaged;
        /// clearing m_ekey afterwards makes a second Dispose a no-op.
        /// </summary>
        unsafe virtual protected void Dispose([MarshalAs(UnmanagedType.U1)] 
                                                 bool realDispose)
        {
            if (realDispose)
            {
                if(m_ekey != null)
                {
                    // The inner key is freed before the handle that holds it is deleted; a null
                    // inner key is skipped.
                    void *p = m_ekey->m_ek;
                    if(p != null )
                        EVP_PKEY_free(p);
                    m_ekey->m_ek = null;
                    delete(m_ekey);
                }

                m_ekey = null;
            }
            else
            {
                FreeUnmanaged();
            }
        }

        unsafe private void FreeUnmanaged()
        {
            if (m_ekey != null)
            {
                void *p = m_ekey->m_ek;
                if(p != null )
                    EVP_PKEY_free(p);
                m_ekey->m_ek = null;
                delete(m_ekey);
            }

            m_ekey = null;
        }

        /// <summary>
        /// Private, so instances come only from code inside this class.
        /// </summary>
        unsafe private EKey()
        {

        }

        unsafe internal misaren.util.EKeyHandle* WrappedRef()
        {
            return m_ekey;
        }

        #region IDisposable 成员

        /// <summary>
        /// Dispose(true) releases the handle, then SuppressFinalize stops any finalizer from
        /// running afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }
}
