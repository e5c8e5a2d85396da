// A caller's use: subscribe to OnDone, have the stand-in server report each id given, unsubscribe.
using System;
using System.Runtime.InteropServices;
using ViewMateProfessional64;

static class Program {
    static void Main(string[] args) {
        Stubs.ComServer server = new Stubs.ComServer();
        IEvents_OnDoneEventHandler handler = processId => Console.WriteLine("done: " + processId);
        // On .NET Framework: ((IEvents_Event)server.Application).OnDone += handler. Mono has no
        // ComEventInterface routing, so this creates the provider that IEvents_Event names.
        Type provider = ((ComEventInterfaceAttribute)typeof(IEvents_Event).GetCustomAttributes(typeof(ComEventInterfaceAttribute), false)[0]).EventProvider;
        object events = Activator.CreateInstance(provider, server.Application);
        provider.GetMethod("add_OnDone").Invoke(events, new object[] { handler });
        foreach (string processId in args) {
            server.Done(int.Parse(processId));
        }
        provider.GetMethod("remove_OnDone").Invoke(events, new object[] { handler });
    }
}
