/*
 * Rents an array from the shared ArrayPool, which may be longer than the requested length, and
 * returns it on Dispose, cleared by default. Result yields only the requested number of elements,
 * while Values yields every non-null element in the rented buffer.
 */
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Sydevan.CAM.Common
{
    public class PooledSharedArray<T> : IDisposable
    {
        public T[] Array;
        private int originalLength;
        private readonly bool _clearArray;

        public IEnumerable<T> Values
        {
            get
            {
                return Array?.Where(item => item != null);
            }
        }

        public IEnumerable<T> Result
        {
            get
            {
                return Array?.Take(originalLength);
            }
        }

        public T this[int index]
        {
            get
            {
                // Negative indexes count back from the requested length: with length 5, index -1
                // reads element 4.
                if (index < 0)
                {
                    index = originalLength + index;
                }
                return Array[index];
            }
            set
            {
                Array[index] = value;
            }
        }

        public PooledSharedArray(int length, bool clearArray = true)
        {
            Array = ArrayPool<T>.Shared.Rent(length);
            _clearArray = clearArray;
            originalLength = length;
        }

        public void Dispose()
        {
            ArrayPool<T>.Shared.Return(Array, _clearArray);
        }
    }
}
