/*
 * Gives derived data sources a shared DataProvider and a one-slot semaphore that serializes their
 * work, reporting each lock request, grant and release to App. LockLocker and ReleaseLocker are
 * meant to be called in pairs, and LockExt and ReleaseExt expose the same pair to outside callers.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using ZenreMex.Web;

namespace ZenreMex.DataSource
{
    public abstract class DataSourceCommon
    {
        protected readonly DataProvider _api;
        protected bool _isInited;
        protected bool _isBusy;
        protected readonly SemaphoreSlim _locker;

        protected DataSourceCommon(DataProvider api)
        {
            _api = api;
            // With one slot, only one holder runs at a time; SemaphoreSlim is not reentrant, so a
            // second lock on the same thread blocks.
            _locker = new SemaphoreSlim(1,1);
        }

        protected void ReleaseLocker(Type callerType, [CallerMemberName] string context = null, [CallerLineNumber] int line = 0)
        {
            // A count of zero means the slot is taken; releasing only then keeps the count within
            // its maximum of one, since going past it would throw.
            if(_locker.CurrentCount == 0)
            {
                _locker.Release();
                App.LockerReleased(callerType, context, line);
            }
            else
            {
                App.LockerReleaseSkipped(callerType, context, line);
            }
        }

        protected void LockLocker(Type callerType, [CallerMemberName] string context = null, [CallerLineNumber] int line = 0, int maxWait = 0)
        {
            // The elapsed wait time is handed to LockerApplied once the lock is granted.
            var sw = new Stopwatch();
            sw.Start();
            App.LockerRequest(callerType, context, line);

            // Zero or a negative maxWait waits with no time limit; a positive one that runs out
            // throws, so the caller neither runs unprotected nor releases another holder's lock.
            if (maxWait > 0)
            {
                if (!_locker.Wait(maxWait))
                    throw new TimeoutException(context + ": lock not taken in " + maxWait + " ms");
            }
            else
            {
                _locker.Wait();
            }
            App.LockerApplied(callerType, sw, context, line);
        }

        public void LockExt()
        {
            // GetType yields the runtime derived type, and the caller attributes fill with LockExt
            // and this line.
            LockLocker(this.GetType());
        }

        public void ReleaseExt()
        {
            ReleaseLocker(this.GetType());
        }

    }
}
