/*
 * Forwards a COM source's OnDone event to .NET delegates. The provider holds the source only
 * through a weak reference, and on the first add it looks up the connection point for a fixed
 * interface GUID. Each add creates a sink helper, advises it on that connection point, and keeps
 * the helper with its cookie and handler in a list. The COM source then calls OnDone on the
 * helper, which passes the call to the stored delegate. Remove unadvises the first helper whose
 * delegate equals the given handler, and after the last one it releases the connection point so
 * the next add looks it up again.
 */
namespace ViewMateProfessional64 {
    using System.Runtime.InteropServices;
    using System;


    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed partial class IEvents_SinkHelper : ViewMateProfessional64.IEvents {
        
        /// <summary>
        /// Runs on the COM source's callback, and a helper whose delegate is not yet set ignores
        /// the call.
        /// </summary>
        public void OnDone(int ProcessID) {
            if ((this.m_OnDoneDelegate != null)) {
                this.m_OnDoneDelegate(ProcessID);
            }
        }
        
        internal IEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_OnDoneDelegate = null;
        }
    }
    internal sealed partial class IEvents_EventProvider : System.IDisposable {
        
        /// <summary>
        /// The source must still be reachable through the weak reference, because Target is cast
        /// and used directly.
        /// </summary>
        private void Init() {
            System.Guid g = new System.Guid(new byte[] {
                        58,
                        96,
                        27,
                        75,
                        161,
                        59,
                        238,
                        74,
                        160,
                        148,
                        253,
                        227,
                        181,
                        212,
                        22,
                        68});
            ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(this.m_wkConnectionPointContainer.Target)).FindConnectionPoint(ref g, out this.m_ConnectionPoint);
            // Remove sets this list back to null after the last handler, so it is rebuilt on each
            // fresh Init.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        public void add_OnDone(IEvents_OnDoneEventHandler handler) {
            bool lockTaken = false;
            try {
                // The ref lockTaken form lets the finally block exit the monitor only if it was
                // actually entered.
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                ViewMateProfessional64.IEvents_SinkHelper helper = new ViewMateProfessional64.IEvents_SinkHelper();
                int cookie = 0;
                // The cookie identifies this one subscription, and remove_OnDone passes it to
                // Unadvise.
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnDoneDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        public void remove_OnDone(IEvents_OnDoneEventHandler handler) {
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_aEventSinkHelpers != null)) {
                    int len = this.m_aEventSinkHelpers.Count;
                    // Only the first matching helper goes, so a handler added twice needs two
                    // removes.
                    for (int i = 0; (i < len); i = (i + 1)) {
                        ViewMateProfessional64.IEvents_SinkHelper helper = ((ViewMateProfessional64.IEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        if ((helper.m_OnDoneDelegate != null)) {
                            if (helper.m_OnDoneDelegate.Equals(handler)) {
                                // Unadvise runs before RemoveAt, so if it throws, the helper stays
                                // in the list, where a later remove or Dispose can still reach it.
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                // len is the count before RemoveAt, so with 3 helpers two remain
                                // and the connection point stays, while with 1 the list is now
                                // empty.
                                if ((len > 1)) {
                                    break;
                                }
                                // Clearing both fields makes the next add run Init again and makes
                                // a remove with no handlers a no-op.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        public IEvents_EventProvider(object source) {
            // A short weak reference keeps the provider from holding the COM source alive.
            this.m_wkConnectionPointContainer = new System.WeakReference(((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(source)), false);
        }
        
        public void Dispose() {
            // Invoke dispatches virtually, so any Finalize override runs, and SuppressFinalize
            // stops the GC from running it again.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }
}
