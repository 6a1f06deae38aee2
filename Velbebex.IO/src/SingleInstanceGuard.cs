/*
 * Holds a named OS mutex on a dedicated thread, so that only one guard per name owns it at a time.
 * The constructor starts HoldMutex under syncRoot and waits until that thread has tried to create
 * the mutex; createdNew then tells the caller whether this guard owns it. If not, the constructor
 * wakes the thread at once so it closes its handle, and joins it. If it does own the mutex, the
 * thread stays parked until Release wakes it, and the mutex is then released on the same thread
 * that acquired it.
 */
#define TRACE
using System;
using System.Diagnostics;
using System.Threading;

/// <summary>
/// A class representing a Windows Mutex
/// </summary>
internal class SingleInstanceGuard : IDisposable
{
    /// <summary>
    /// On OS major version 4 or lower the name is used unchanged; otherwise the "Global\\" prefix
    /// places it in the machine-wide namespace.
    /// </summary>
    internal static string GetGlobalName(string name) => Environment.OSVersion.Version.Major <= 4 ? name : "Global\\" + name;
    private SingleInstanceGuard() => syncRoot = new object();
    private bool IsReleased
    {
        get
        {
            lock (syncRoot)
                return (mutex == null) && (thread == null);
        }
    }

    private readonly string mutexName;

    private bool createdNew;

    private readonly object syncRoot;

    private Thread thread;

    private Mutex mutex;

    internal SingleInstanceGuard(string name, out bool created)
      : this()
    {
        Trace.TraceInformation("Attempting to open mutex '{0}'", name);
        mutexName = name;
        // Taking the lock before starting the thread means its Pulse cannot arrive before this
        // Wait, which releases the lock so the thread can enter.
        Monitor.Enter(syncRoot);
        thread = new Thread(HoldMutex);
        thread.Start();
        Monitor.Wait(syncRoot);
        created = createdNew;
        if (!created)
        {
            // Exit must follow the Pulse so the woken thread can take the lock again and close its
            // handle.
            Monitor.Pulse(syncRoot);
            Monitor.Exit(syncRoot);
            thread.Join();
            lock (syncRoot)
            {
                mutex = null;
                thread = null;
            }
        }
        else
            Monitor.Exit(syncRoot);
    }

    ~SingleInstanceGuard() => Release();

    internal void Release()
    {
        // Once the fields are cleared, later calls do nothing, for example Dispose followed by the
        // finalizer.
        if (!IsReleased)
            ReleaseCore();
    }

    void IDisposable.Dispose() => Release();

    private void HoldMutex()
    {
        lock (syncRoot)
        {
            mutex = new Mutex(true, mutexName, out createdNew);
            Monitor.Pulse(syncRoot);
            // Wait releases the lock and parks this thread for as long as the mutex is held.
            Monitor.Wait(syncRoot);
            if (createdNew)
            {
                mutex.ReleaseMutex();
                createdNew = false;
            }
            // A refused guard closes its handle too, or the name would stay taken after the owner
            // releases it.
            mutex.Close();
        }
    }

    private void ReleaseCore()
    {
        // The Pulse wakes the parked HoldMutex thread, and the Join below waits until it has
        // released and closed the mutex before the fields are cleared.
        Monitor.Enter(syncRoot);
        Monitor.Pulse(syncRoot);
        Monitor.Exit(syncRoot);
        if (thread != null)
        {
            thread.Join();
            lock (syncRoot)
            {
                thread = null;
                mutex = null;
            }
        }
    }
}
