/*
 * Keeps named long counters in one dictionary and uses that dictionary as the lock for every read,
 * update and dump. An unknown name reads as 0, and Increment creates it with the operand, which
 * may be negative. Display prints all counters sorted by name with digit grouping.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnebex.Lib;

public class ThreadSafeCounters
{
    private Dictionary<string, long> _counters = new();

    public long Get(string name)
    {
        lock (_counters)
        {
            if (_counters.TryGetValue(name, out var current))
            {
                return current;
            }

            return 0;
        }
    }

    public void Increment(string name, long operand = 1)
    {
        lock (_counters)
        {
            if (_counters.TryGetValue(name, out var current))
            {
                _counters[name] = current + operand;
                return;
            }

            _counters[name] = operand;
        }
    }

    public void Display()
    {
        lock (_counters)
        {
            foreach (var (key, value) in _counters.OrderBy(i => i.Key))
            {
                Console.WriteLine($"{key}: {value:N0}");
            }
        }
    }
}
