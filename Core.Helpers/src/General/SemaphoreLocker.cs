/*
 * Runs async work one caller at a time. SemaphoreLocker lets one worker run at a time.
 * ThreadLockerAsync keeps a fixed pool of such lockers and maps an id to one of them, so the same
 * id always uses the same locker. Different ids may share a locker and then wait on each other.
 * Callers get a locker first, then pass their work to LockAsync.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Helpers.General;

public class SemaphoreLocker
{
    private readonly SemaphoreSlim _semaphore = new(1,1);
    public async Task LockAsync(Func<Task> worker)
    {
        await _semaphore.WaitAsync();
        try
        {
            await worker();
        }
        finally
        {
            // Releasing in finally frees the slot even when the worker throws.
            _semaphore.Release();
        }
    }
}

public class ThreadLockerAsync
{
    private const int DEFAULT_LOCKERS_COUNTER = 20;
    private readonly int lockersCount;
    private readonly SemaphoreLocker[] lockers;

    public ThreadLockerAsync(int MaxLockersCount)
    {
        // A count below 1 would leave no locker and make the modulo divide by zero.
        if (MaxLockersCount < 1) throw new ArgumentOutOfRangeException("MaxLockersCount", MaxLockersCount, @"Counter cannot be less, that 1");
        lockersCount = MaxLockersCount;
        lockers = Enumerable.Range(0, lockersCount)
            .Select(_ => new SemaphoreLocker()).ToArray();
    }

    public ThreadLockerAsync() : this(DEFAULT_LOCKERS_COUNTER)
    {
    }

    public SemaphoreLocker GetLocker(long ObjectID)
    {
        // Adding lockersCount keeps negative ids in range: -3 with 20 lockers gives (-3 + 20) % 20
        // = 17.
        var ind = (ObjectID % lockersCount + lockersCount) % lockersCount;
        return lockers[ind];
    }

    public SemaphoreLocker GetLocker(int ObjectID)
    {
        var ind = (ObjectID % lockersCount + lockersCount) % lockersCount;
        return lockers[ind];
    }

    public SemaphoreLocker GetLocker(string ObjectID)
    {
        // String hash codes in .NET differ between processes, so this mapping holds only within
        // one process.
        var hashCode = ObjectID.GetHashCode();
        return GetLocker(hashCode);
    }

    public SemaphoreLocker GetLocker(Guid ObjectID)
    {
        var hashCode = ObjectID.GetHashCode();
        return GetLocker(hashCode);
    }
}
