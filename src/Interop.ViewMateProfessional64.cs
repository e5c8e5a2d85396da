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
}
