/*
 * SimpleMainThreadTimer is a one-shot timer that runs its handlers on the main thread. At
 * construction it picks a back-end from Configuration.EnableThreads: a System.Timers.Timer or a
 * coroutine. It then forwards start, stop, isRunning and onFire to that back-end. Both back-ends
 * deliver a fire by adding distribute to cuiWindowManager_Unity's OnNextFrameUpdate, so handlers
 * run on a later frame update, not on a timer thread or inside the coroutine. Assigning onFire
 * replaces the inner event, which drops the Fired forwarding hooked in the constructor.
 */
using UnityEngine;
using Castle;
using System.Collections;
using Castle.Generics;

namespace Castle.Utilities
{
    public class SimpleMainThreadTimer:MainThreadTimer
    {
        MainThreadTimer inst;
        public ObservableEvent<MainThreadTimer> Fired = new ObservableEvent<MainThreadTimer>();
        public SimpleMainThreadTimer(int intervalMilliSec = 0, Delegate del = null)
        {
            if(Configuration.EnableThreads)
            {
                inst = new MainThreadTimer_Threaded(intervalMilliSec,del);
            }
            else
            {
                inst = new MainThreadTimer_Coroutine(intervalMilliSec, del);
            }
            // Every inner fire also raises Fired, passing this wrapper rather than the back-end.
            inst.onFire += distribute_Fired;
        }

        public SimpleMainThreadTimer(float intervalSec = 0, Delegate del = null)
        {
            if(Configuration.EnableThreads)
            {
                inst = new MainThreadTimer_Threaded(intervalSec, del);
            }
            else
            {
                inst = new MainThreadTimer_Coroutine(intervalSec, del);
            }
            inst.onFire += distribute_Fired;
        }

        /// <summary>
        /// Both back-ends read this value as milliseconds: the coroutine divides it by 1000 and the
        /// threaded timer uses it as is, so 1500 means 1.5 s.
        /// </summary>
        public void start(float intervalMilliSec)
        {
            inst.start(intervalMilliSec);
        }
        public void start()
        {
            inst.start();
        }
        public void stop()
        {
            inst.stop();
        }
        public bool isRunning()
        {
            return inst.isRunning();
        }
        public ObservableEvent onFire
        {
            get
            {
                return inst.onFire;
            }
            set
            {
                inst.onFire = value;
            }
        }
        private void distribute_Fired()
        {
            Fired.fire(this);
        }
    }

    public class MainThreadTimer_Coroutine : MainThreadTimer
    {
        bool _isRunning = false;
        float intervalSec = 0;
        int _runId = 0;

        ObservableEvent _onFire = new ObservableEvent();

        public MainThreadTimer_Coroutine(int intervalMilliSec = 0, Delegate del = null)
        {
            // WaitForSeconds takes seconds, so 250 ms becomes 0.25f.
            this.intervalSec = intervalMilliSec/1000.0f;
            if (del != null)
                onFire += del;
        }
        public MainThreadTimer_Coroutine(float intervalSec = 0, Delegate del = null)
        {
            this.intervalSec = intervalSec;
            if (del != null)
                onFire += del;
        }
        public void start(float intervalMilliSec)
        {
            intervalSec = intervalMilliSec/1000.0f;
            start();
        }
        public void start()
        {
            // With a zero interval and a window manager present, no coroutine starts and the fire
            // is queued for the next frame update; _isRunning stays false on this path.
            if(intervalSec==0 && cuiWindowManager_Unity.get() != null)
            {
                cuiWindowManager_Unity.get().OnNextFrameUpdate += distribute;
                return;
            }
            
            CoroutineManager.get().startCoroutine(new CoroutineYieldingProcess(this.runTimer), null);
        }
        public void stop()
        {
            _isRunning = false;
        }
        public bool isRunning()
        {
            return _isRunning;
        }
        private IEnumerator runTimer(CoroutineAgentInterface sender, object param = null)
        {
            // Each run takes a new id, so a restart before expiry makes the older run skip firing.
            // For example, the first start gets id 1 and the second gets id 2; when run 1 wakes,
            // _runId is 2 and it returns.
            int runId = ++_runId;
            _isRunning = true;
            yield return new WaitForSeconds(this.intervalSec);
            // stop() clears _isRunning, so a stopped run wakes without firing.
            if (_isRunning && runId == _runId)
            {
                cuiWindowManager_Unity.get().OnNextFrameUpdate += distribute;
            }
        }
        protected void distribute()
        {
            // The flag is cleared before handlers run, so they see the timer as stopped.
            _isRunning = false;
            onFire.fire();
        }
        public ObservableEvent onFire
        {
            get
            {
                return _onFire;
            }
            set
            {
                _onFire = value;
            }
        }
    }

    public class MainThreadTimer_Threaded : MainThreadTimer
    {
        float interval = 0;
        System.Timers.Timer timer = new System.Timers.Timer();
        ObservableEvent _onFire = new ObservableEvent();

        public MainThreadTimer_Threaded(int intervalMilliSec = 0, Delegate del = null)
        {
            // With AutoReset off, Elapsed fires once per start, which makes the timer one-shot.
            timer.AutoReset = false;
            timer.Elapsed += fire;
            this.interval = intervalMilliSec;
            if (del != null)
                onFire += del;
        }
        public MainThreadTimer_Threaded(float intervalSec = 0, Delegate del = null)
        {
            timer.AutoReset = false;
            timer.Elapsed += fire;
            // Timer.Interval is in milliseconds, so 0.5f seconds becomes 500.
            this.interval = intervalSec*1000.0f;
            if (del != null)
                onFire += del;
        }
        public void start(float intervalMilliSec)
        {
            this.interval = intervalMilliSec;
            start();
        }
        public void start()
        {
            // System.Timers.Timer rejects an Interval of zero or less, so a zero interval skips
            // the timer and queues the fire directly.
            if(interval==0)
            {
                fire(null,null);
                return;
            }
            timer.Interval = this.interval;
            // Setting Interval on a timer that is already enabled restarts its countdown, so a
            // repeated start pushes the fire back.
            if (!timer.Enabled)
                timer.Enabled = true;
        }
        public void stop()
        {
            timer.Enabled = false;
        }
        public bool isRunning()
        {
            return timer.Enabled;
        }

        /// <summary>
        /// Elapsed runs on a thread-pool thread; this only queues distribute, so handlers run on
        /// the next frame update.
        /// </summary>
        protected void fire(object source, System.Timers.ElapsedEventArgs e)
        {
            cuiWindowManager_Unity.get().OnNextFrameUpdate += distribute;
        }
        protected void distribute()
        {
            onFire.fire();
        }
        public ObservableEvent onFire
        {
            get
            {
                return _onFire;
            }
            set
            {
                _onFire = value;
            }
        }
    }
}
