namespace ViewMateProfessional64 {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// Dispatch-only event interface; the COM server calls it through IDispatch, so the Guid must
    /// match the server's type library.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [Guid("4B1B603A-3BA1-4AEE-A094-FDE3B5D41644")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IEvents {
        /// <summary>
        /// DispId 1 is how the server's IDispatch::Invoke picks OnDone; changing it breaks
        /// delivery.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void OnDone(int ProcessID);
    }
    
    /// <summary>
    /// Handler for IEvents.OnDone.
    /// </summary>
    public delegate void IEvents_OnDoneEventHandler(int ProcessID);
    
    /// <summary>
    /// Event interface of the server; the runtime hands its events to IEvents_EventProvider.
    /// </summary>
    [ComEventInterface(typeof(IEvents), typeof(IEvents_EventProvider))]
    public interface IEvents_Event {
        event IEvents_OnDoneEventHandler OnDone;
    }
    
    public sealed partial class IEvents_SinkHelper {
        
        /// <summary>
        /// The cookie from Advise, handed to Unadvise.
        /// </summary>
        public int m_dwCookie;
        
        /// <summary>
        /// The caller's handler for OnDone.
        /// </summary>
        public IEvents_OnDoneEventHandler m_OnDoneDelegate;
    }
    
    internal sealed partial class IEvents_EventProvider {
        
        private System.WeakReference m_wkConnectionPointContainer;
        
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Unadvises every sink and releases the connection point; nulling both keeps this to once.
        /// </summary>
        ~IEvents_EventProvider() {
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_ConnectionPoint != null)) {
                    int len = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; (i < len); i = (i + 1)) {
                        ViewMateProfessional64.IEvents_SinkHelper helper = ((ViewMateProfessional64.IEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                    this.m_ConnectionPoint = null;
                    this.m_aEventSinkHelpers = null;
                }
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
    }
}
