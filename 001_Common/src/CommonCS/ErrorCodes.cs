namespace Briririx.ParkMaster.Common.Auxiliary {
    /// <summary>Коды ошибок</summary>
    public sealed class ErrorCodes {

        /// <summary>Временная недоступность БД GS</summary>
        public const int DatabaseNotAvailableTemporarily = 1001;
        /// <summary>Полная недоступность БД GS</summary>
        public const int DatabaseNotAvailable = 1002;

        private ErrorCodes() { }
    }
}
