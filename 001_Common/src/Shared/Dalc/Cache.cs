namespace Briririx.ParkMaster.Common.DataAccess
{
    /// <summary>
    /// Базовый класс кэша, заполняемого из БД один раз
    /// </summary>
    public abstract class Cache
    {
        private readonly object _InitLock = new object();
        private volatile bool _IsInitialized;

        public bool IsInitialized
        {
            get { return _IsInitialized; }
        }

        /// <summary>
        /// Заполняет кэш (однократно)
        /// </summary>
        public void Init()
        {
            lock (_InitLock)
            {
                if (_IsInitialized)
                    return;
                OnCacheInit();
                _IsInitialized = true;
            }
        }

        /// <summary>
        /// Заполняет кэш, если он ещё не заполнен
        /// </summary>
        public void CheckInit()
        {
            if (!_IsInitialized)
                Init();
        }

        /// <summary>
        /// Заполнение кэша данными
        /// </summary>
        protected abstract void OnCacheInit();
    }
}
