namespace Briririx.ParkMaster.Common.Audit
{
    // Тип события расширенного аудита
    public enum AuditExtType
    {                               // Тип события
        Message = 0,                // Простое сообщение
        Log = 1,                    // Запись в журнал
        Error = 2,                  // Ошибка
        TaskStart = 3,              // Начало задачи
        TaskParam = 4,              // Параметр задачи
        TaskEnd = 5,                // Окончание задачи
        ErrorStack = 6              // Ошибка стека
    }
}
