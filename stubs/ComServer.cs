// Stand-in for the COM server, which runs only on Windows: an unmanaged object built from
// delegates, with IConnectionPointContainer and one IConnectionPoint for IEvents, so that Mono
// wraps it as a real COM object.
namespace Stubs {
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    public class ComServer {
        delegate int Query(IntPtr self, ref Guid iid, out IntPtr result);
        delegate int Count(IntPtr self);
        delegate int Advise(IntPtr self, IntPtr sink, out int cookie);
        delegate int Unadvise(IntPtr self, int cookie);

        const int E_NOINTERFACE = unchecked((int)0x80004002);
        const int CONNECT_E_NOCONNECTION = unchecked((int)0x80040200);

        // Mono's wrappers still call Release through these after the server is gone, and a
        // collected delegate aborts the process.
        static readonly List<Delegate> Kept = new List<Delegate>();

        readonly Dictionary<int, IntPtr> sinks = new Dictionary<int, IntPtr>();
        readonly IntPtr point;
        int lastCookie;

        public ComServer() {
            this.point = Build(typeof(IConnectionPoint).GUID, null, null, (Advise)this.AdviseSink, (Unadvise)this.UnadviseSink, null);
            this.Application = Marshal.GetObjectForIUnknown(Build(typeof(IConnectionPointContainer).GUID, null, (Query)this.FindConnectionPoint));
        }

        /// <summary>
        /// The server object, as a caller gets it from COM.
        /// </summary>
        public object Application { get; }

        /// <summary>
        /// How many sinks are advised now.
        /// </summary>
        public int Connections => this.sinks.Count;

        /// <summary>
        /// Reports the process done to every advised sink.
        /// </summary>
        public void Done(int processId) {
            foreach (IntPtr sink in new List<IntPtr>(this.sinks.Values)) {
                ((ViewMateProfessional64.IEvents)Marshal.GetObjectForIUnknown(sink)).OnDone(processId);
            }
        }

        // Lays out a COM object: IUnknown's three methods, then the given ones (null where unused).
        // Both objects live as long as the process, so AddRef and Release count nothing.
        static IntPtr Build(Guid iid, params Delegate[] methods) {
            Guid unknown = new Guid("00000000-0000-0000-C000-000000000046");
            Query query = (IntPtr self, ref Guid asked, out IntPtr result) => {
                result = (asked == iid || asked == unknown) ? self : IntPtr.Zero;
                return (result == IntPtr.Zero) ? E_NOINTERFACE : 0;
            };
            Count count = self => 1;
            List<Delegate> all = new List<Delegate> { query, count, count };
            all.AddRange(methods);
            Kept.AddRange(all);
            IntPtr vtable = Marshal.AllocHGlobal(IntPtr.Size * all.Count);
            for (int i = 0; i < all.Count; i++) {
                Marshal.WriteIntPtr(vtable, i * IntPtr.Size, (all[i] == null) ? IntPtr.Zero : Marshal.GetFunctionPointerForDelegate(all[i]));
            }
            IntPtr instance = Marshal.AllocHGlobal(IntPtr.Size);
            Marshal.WriteIntPtr(instance, vtable);
            return instance;
        }

        int FindConnectionPoint(IntPtr self, ref Guid iid, out IntPtr result) {
            result = (iid == typeof(ViewMateProfessional64.IEvents).GUID) ? this.point : IntPtr.Zero;
            return (result == IntPtr.Zero) ? CONNECT_E_NOCONNECTION : 0;
        }

        int AdviseSink(IntPtr self, IntPtr sink, out int cookie) {
            Marshal.AddRef(sink);
            cookie = ++this.lastCookie;
            this.sinks.Add(cookie, sink);
            return 0;
        }

        int UnadviseSink(IntPtr self, int cookie) {
            IntPtr sink;
            if (!this.sinks.TryGetValue(cookie, out sink)) {
                return CONNECT_E_NOCONNECTION;
            }
            this.sinks.Remove(cookie);
            Marshal.Release(sink);
            return 0;
        }
    }
}
