/*
 * Hands out priority queues from a fixed pool in round-robin order, so that callers share a
 * limited number of queues. The pool size is set once from the processor count. Each slot gets its
 * queue lazily, under a lock, the first time the rotation reaches it. Create bypasses the pool and
 * returns a new queue on every call.
 */
using System;

namespace DrameNix.Common.Concurrency
{
    public class ConcurrentActionQueueFactory: IConcurrentActionQueueFactory
    {
        public const string NUMBER_OF_CORES = "NumberOfCores";
        public const string SELECT_WIN32_PROCESSOR = "Select * from Win32_Processor";
        private readonly int _maxSize;
        private readonly IConcurrentActionPriorityQueue[] _concurrentPriorityQueues;
        private int _currentCounter;

        private readonly object _locker = new object();

        public ConcurrentActionQueueFactory()
        {
            _maxSize = 0;
            // Starting at -1 makes the first GetOrCreate call land on slot 0.
            _currentCounter = -1;
            var coreCounter = CoreCount();
            // Integer arithmetic gives one and a half slots per core, rounded down: 4 cores give 6
            // slots and 1 core gives 1 slot.
            _maxSize = coreCounter * 3 / 2;
            _concurrentPriorityQueues = new IConcurrentActionPriorityQueue[_maxSize];
        }

        private static int CoreCount()
        {
            // Falls back to 2 if the runtime reports a count that is not positive.
            return Environment.ProcessorCount > 0 ? Environment.ProcessorCount : 2;
        }
        
        public IConcurrentActionPriorityQueue GetOrCreate()
        {
            lock (_locker)
            {
                if (_currentCounter < _maxSize)
                {
                    _currentCounter++;
                }

                // Wraps the rotation: with 6 slots, successive calls return slots 0 to 5 and then
                // slot 0 again.
                if (_currentCounter == _maxSize)
                {
                    _currentCounter = 0;
                }

                // Creation happens inside the lock, so each slot receives exactly one queue
                // instance, which later calls reuse.
                return _concurrentPriorityQueues[_currentCounter] ?? (_concurrentPriorityQueues[_currentCounter] = new MultiproducerSingleConsumerPriorityQueue());
            }
        }

        public IConcurrentActionPriorityQueue Create()
        {
            return new MultiproducerSingleConsumerPriorityQueue();
        }
    }
}
