/*
 * Keeps one Context per thread in a named thread data slot, holding the current user id and an
 * optional auditor. Constructing a Context stores it in the slot, so every CreateInThread factory
 * makes the new context current for the calling thread, and Close clears the slot again. Current
 * returns the stored context; when none exists, it builds one for the default user and writes an
 * audit record about it. The task-level CreateInThread also starts an audit task and throws a
 * SecurityException when no user could be resolved. All slot access goes through the shared static
 * lock.
 */
using System;
using System.Threading;
using Briririx.ParkMaster.Common.Audit;
using Briririx.ParkMaster.Common.Auxiliary;
using Briririx.ParkMaster.Common.Entity;

namespace Briririx.ParkMaster.Common.Audit {

    /// <summary>
    /// Контекст для проверки прав.
    /// </summary>
    [Serializable]
    [System.Diagnostics.DebuggerDisplay("Is Auditor = {HasAudit}, UserId = {UserId}")]
    public class Context {
        /// <summary>
        /// Name of the thread data slot; GetNamedDataSlot returns the same slot for this name on
        /// every call and allocates it on first use.
        /// </summary>
        const string DATA_SLOT = "PARKMASTER_CONTEXT";
        const int SleepTimeMiliSeconds = 1000;

        /// <summary>
        /// Never returns null: a missing context is built by the parameterless CreateInThread,
        /// whose constructor stores it in the slot, so later calls on this thread find it and write
        /// no second audit record.
        /// </summary>
        public static Context Current {
            get {
                Logger.VerboseTrace("Context.Current.Begin.");
                Context oContext = CurrentNoCheck;
                if (oContext == null) {
                    lock (_Lock) {
                        if (oContext == null) {
                            // всегда создаём контекст 
                            oContext = CreateInThread();
                            string sUser = Util.GetCurrentAccountName();
                            Auditor.WriteSingleRecord("Контекст был создан аварийно для " + sUser);
                        }
                    }
                }
                return oContext;
            }
        }

        /// <summary>
        /// Returns null when no context has been stored for this thread, or after Close has run on
        /// it.
        /// </summary>
        public static Context CurrentNoCheck {
            get {
                Logger.VerboseTrace("Context.CurrentNoCheck.Begin.");
                LocalDataStoreSlot oDataSlot;
                lock (_Lock) {
                    oDataSlot = Thread.GetNamedDataSlot(DATA_SLOT);
                    return (Context)Thread.GetData(oDataSlot);
                }
            }
        }

        static object _Lock = new object();

        #region _Audit

        /// <summary>
        /// Reading goes through Current, so it may create the thread's context; when that context
        /// has no auditor, an emergency auditor is returned on each read and is not stored.
        /// </summary>
        public static Auditor Auditor {
            get {
                Logger.VerboseTrace("Context.Auditor.Begin.");
                Auditor oAuditor = Current._Audit;
                if( oAuditor == null )
                    oAuditor = Auditor.CreateEmergency();
                return oAuditor;
            }
            set { Current._Audit = value; }
        }

        private Auditor _Audit = null;
        /// <summary>Запрос, является ли Context-объект Auditor-объектом. Используется для проверки валидности инициализации.</summary>
        private bool HasAudit {
            get {
                bool bHas = (_Audit != null);
                Logger.VerboseTrace("Context.HasAudit=" + bHas);
                return bHas;
            }
        }

        #endregion

        #region static CTORs
        static Context() {
            Logger.VerboseTrace("Context.static ctor(void).Begin, thread ID = " + Thread.CurrentThread.ManagedThreadId);
            InitDomain();
        }
        /// <summary>
        /// The context becomes current for its thread as soon as it is built, before the factory
        /// sets its user id.
        /// </summary>
        protected Context() {
            Logger.VerboseTrace("Context.Ctor(void).Begin, thread ID = " + Thread.CurrentThread.ManagedThreadId);
            StoreToSlot();
            InitDomain();
        }

        internal static void InitDomain() {
            Logger.VerboseTrace("Context.InitDomain.Begin.");
        }

        /// <summary>
        /// Создание пустого доступа.
        /// </summary>
        /// <param name="userId">Код пользователя.</param>
        public static Context CreateInThread(int userId) {
            Logger.VerboseTrace("Context.CreateInThread().Begin.");

            Context oContext = new Context();
            oContext._userId = userId;
            return oContext;
        }
        private static Context CreateInThread() {
            Logger.VerboseTrace("Context.CreateInThread().Begin.");

            Context oContext = new Context();
            oContext._userId = GetDefaultUserId();
            return oContext;
        }

        /// <summary>
        /// Succeeds only when a context was created and its UserId is non-zero. UserId replaces a
        /// stored 0 with the default user id, so userId = 0 still passes if that lookup returns,
        /// say, 7. Otherwise both auditors started here are disposed, and a SecurityException is
        /// thrown.
        /// </summary>
        public static Auditor CreateInThread(string moduleCode, string taskName, int userId, out Context context) {
            Logger.VerboseTrace("Context.CreateInThread.Begin. moduleCode = " + moduleCode + ", taskName = "
                                + taskName + ", ManagedThreadId = " + Thread.CurrentThread.ManagedThreadId);

            context = null;
            bool isAccessDenied = true;
            // Set only for a SecurityException during creation, whose text is kept out of the
            // final message; any other exception appends its message text.
            bool bAccessDenied = false;
            string errorMessage = null;
            try {
                context = CreateInThread(userId);
                if (context != null && context.UserId != 0) {
                    isAccessDenied = false;
                }
            } catch (System.Security.SecurityException sx) {
                bAccessDenied = true;
                Logger.ErrorTrace("bAccessDenied = true, error: " + sx.ToString());
            }
            catch (Exception x) {
                errorMessage = Util.GetMessageFromExceptions(x);
                Logger.ErrorTrace("bAccessDenied = true, error: " + x.ToString());
            }
            // Started whether or not access is denied: on denial it is disposed in the finally
            // below, and on success it is returned, so the caller must dispose it.
            Auditor auditor = Auditor.StartTask(moduleCode, taskName);
            if (isAccessDenied) {
                Auditor auditor2 = Auditor.StartTask(moduleCode, taskName);
                try {
                    string sMessage = "В доступе отказано.";
                    if (!bAccessDenied && !string.IsNullOrEmpty(errorMessage)) {
                        sMessage += " " + errorMessage;
                    }
                    Auditor.WriteSingleRecord(sMessage); //всегда логируем

                    throw new System.Security.SecurityException(sMessage);
                } finally {
                    if (auditor2 != null)
                        auditor2.Dispose();
                    if (auditor != null)
                        auditor.Dispose();
                }
            }

            Logger.VerboseTrace("CreateInThread.End. OK. ManagedThreadId = " + Thread.CurrentThread.ManagedThreadId);
            return auditor;
        }

        /// <summary>
        /// Same as the overload above but drops the created context, which stays reachable through
        /// Current because the constructor stored it.
        /// </summary>
        public static Auditor CreateInThread(string moduleCode, string taskName, int userId) {
            Logger.VerboseTrace("Context.CreateInThread().Begin. moduleCode=" +moduleCode +", taskName=" +taskName); 
            Context oContext;
            Auditor oAuditor = CreateInThread(moduleCode, taskName, userId, out oContext);
            return oAuditor;
        }
        #endregion

        #region User

        /// <summary>
        /// Opens its own SA_Dalc session and resolves the id for a fixed account name; the lookup
        /// throws when the procedure returns no value.
        /// </summary>
        public static int GetDefaultUserId() {
            using (SA_Dalc oDalc = new SA_Dalc()) {
                int oUserId = oDalc.UserIdSelectByName("Супервизор");
                return oUserId;
            }
        }

        int _userId;
        /// <summary>
        /// Lazy: a stored 0 is replaced on first read by the default user id, so this getter can
        /// query the database.
        /// </summary>
        public int UserId {
            get {
                if( _userId == 0 )
                    _userId = GetDefaultUserId();
                return _userId;
            }
            set { _userId = value; }
        }

        #endregion

        /// <summary>
        /// Закрывает контекст: забывает информацию о контексте.
        /// <para>Делает: Context.Current = null;</para>
        /// </summary>
        public static void Close() {
            // Clears only the calling thread's value; contexts stored on other threads are
            // untouched.
            Logger.VerboseTrace("Context.static Close().Begin.");
            lock (_Lock) {
                LocalDataStoreSlot oDataSlot = Thread.GetNamedDataSlot(DATA_SLOT);
                if( oDataSlot != null )
                    Thread.SetData(oDataSlot, null);
            }
        }
        protected void StoreToSlot() {
            Logger.VerboseTrace("Context.StoreToSlot.Begin.");
            lock (_Lock) {
                LocalDataStoreSlot oDataSlot = Thread.GetNamedDataSlot(DATA_SLOT);
                if( oDataSlot == null )
                    oDataSlot = Thread.AllocateNamedDataSlot(DATA_SLOT);
                Thread.SetData(oDataSlot, this);
            }
            Logger.VerboseTrace("Context.StoreToSlot.End.");
        }
    }
}
