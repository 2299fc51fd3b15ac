/*
 * Bounded first-in-first-out queue of value-type commands shared between threads: writers add
 * through the Command setter, and readers take through the Command getter, peek with NextCommand,
 * or poll IsCommandAvailable and CommandsCount. Each member locks the instance itself, so a single
 * call is atomic, but a check followed by a take uses two separate locks. On an empty queue the
 * getters return default(TCommand), which cannot be told apart from a queued default value.
 */
using System.Collections.Generic;

namespace Briririx.ParkMaster.Common.Auxiliary
{
    /// <summary>
    /// Потокобезопасная очередь команд ограниченного размера
    /// </summary>
    public class QueueTread<TCommand> where TCommand : struct
    {
        private const int _maxCount = 10000;

        /// <summary>
        /// Capacity 10001 is one more than _maxCount, leaving room for the extra item the setter
        /// adds before it trims.
        /// </summary>
        private Queue<TCommand> _q = new Queue<TCommand>(10001);

        public int CommandsCount()
        {
            lock (this)
            {
                return _q.Count;
            }
        }

        /// <summary>
        /// Извлекает команду из очереди или добавляет новую
        /// (при переполнении самая старая команда отбрасывается)
        /// </summary>
        public TCommand Command
        {
            get
            {
                TCommand result = default(TCommand);
                lock (this)
                {
                    if (_q.Count > 0)
                        result = _q.Dequeue();
                    else
                        result = default(TCommand);
                }
                return result;
            }
            set
            {
                lock (this)
                {
                    _q.Enqueue(value);
                    // The setter enqueues first and trims afterwards: with 10000 items queued,
                    // adding one gives 10001, and the oldest item is dropped to bring the count
                    // back to 10000.
                    if (_q.Count > _maxCount)
                        _q.Dequeue();
                }
            }
        }

        /// <summary>
        /// Возвращает следующую команду, не извлекая её из очереди
        /// </summary>
        public TCommand NextCommand
        {
            get
            {
                TCommand result = default(TCommand);
                lock (this)
                {
                    if (_q.Count > 0)
                        result = _q.Peek();
                    else
                        result = default(TCommand);
                }
                return result;
            }
        }

        public bool IsCommandAvailable
        {
            get
            {
                lock (this)
                {
                    return _q.Count > 0;
                }
            }
        }
    }
}
