/*
 * Creates one DBSession at construction and exposes it through the property for the caller's work.
 * A Commit call marks it committed, and Dispose rolls back any uncommitted work before disposing
 * the session.
 */
using System;
using System.Diagnostics;

namespace Briririx.ParkMaster.Common.DataAccess
{
    ///<summary>
    /// RAII обертка для DBSession
    /// В библиотеке Boost называется scoped_connection
    /// При вызове Dispose/~AutoDBSession с уже коммитнутой транзакцией Rollback не выполняется
    ///</summary>
    public sealed class AutoDBSession : IDisposable
    {
        private DBSession _DbSession;
        private bool _TransactionCommitted;
	
        public DBSession DBSession 
        {
            [DebuggerStepThrough]
            get { return _DbSession; }
        }
        public AutoDBSession()
        {
            _DbSession = new DBSession();
        }
        public void Dispose()
        {
            try
            {
                if(_DbSession != null && !_TransactionCommitted)
                    _DbSession.Rollback();
            }
            finally
            {
                // The finally block disposes the session even when Rollback throws.
                if(_DbSession != null)
                    _DbSession.Dispose();
                // Clearing the field makes repeated Dispose calls and later Commit calls do
                // nothing.
                _DbSession = null;
            }
        }
        public void Commit()
        {
            // The flag is set before the session commits, so if that commit throws, Dispose still
            // skips Rollback.
            _TransactionCommitted = true;
            if(_DbSession != null)
                _DbSession.Commit();
        }
    }
} 
