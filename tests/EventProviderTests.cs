using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ViewMateProfessional64;
using Xunit;

// Each test removes its handlers or disposes the provider: one left to the finalizer may touch a
// connection point that Mono finalized first.
public class EventProviderTests {
    readonly Stubs.ComServer server = new Stubs.ComServer();
    readonly object provider;
    readonly List<int> first = new List<int>(), second = new List<int>();

    public EventProviderTests() {
        // Mono has no ComEventInterface routing: create the provider that IEvents_Event names.
        Type type = ((ComEventInterfaceAttribute)typeof(IEvents_Event).GetCustomAttributes(typeof(ComEventInterfaceAttribute), false)[0]).EventProvider;
        this.provider = Activator.CreateInstance(type, this.server.Application);
    }

    /// <summary>
    /// Calls add_OnDone or remove_OnDone by name, since the provider's type is only found at run
    /// time through the attribute.
    /// </summary>
    void Call(string method, IEvents_OnDoneEventHandler handler) {
        this.provider.GetType().GetMethod(method).Invoke(this.provider, new object[] { handler });
    }

    [Fact]
    public void EachHandlerReceivesEveryProcessIdInOrder() {
        // Each this.first.Add makes a new delegate, but delegates with the same target and method
        // compare equal, so the later remove finds it.
        this.Call("add_OnDone", this.first.Add);
        this.Call("add_OnDone", this.second.Add);
        this.server.Done(1);
        this.server.Done(2);
        this.Call("remove_OnDone", this.first.Add);
        this.Call("remove_OnDone", this.second.Add);
        Assert.Equal(new[] { 1, 2 }, this.first);
        Assert.Equal(new[] { 1, 2 }, this.second);
    }

    [Fact]
    public void RemovingAHandlerUnadvisesOnlyItsSinkAndTheLastReleasesTheConnection() {
        // Removing before any add, and at 158 removing a handler that was never added, must not
        // throw or drop another sink, so only second is still advised after 159.
        this.Call("remove_OnDone", this.first.Add);
        this.Call("add_OnDone", this.first.Add);
        this.Call("add_OnDone", this.second.Add);
        this.Call("remove_OnDone", new List<int>().Add);
        this.Call("remove_OnDone", this.first.Add);
        this.server.Done(3);
        Assert.Equal(1, this.server.Connections);
        this.Call("remove_OnDone", this.second.Add);
        Assert.Equal(0, this.server.Connections);
        this.Call("add_OnDone", this.first.Add);
        this.server.Done(4);
        this.Call("remove_OnDone", this.first.Add);
        Assert.Equal(new[] { 4 }, this.first);
        Assert.Equal(new[] { 3 }, this.second);
    }

    [Fact]
    public void DisposeUnadvisesEverySinkOnce() {
        this.Call("add_OnDone", this.first.Add);
        this.Call("add_OnDone", this.second.Add);
        // A null handler is added too, yet Dispose must leave zero connections, and the repeated
        // Dispose must not throw.
        this.Call("add_OnDone", null);
        this.server.Done(5);
        ((IDisposable)this.provider).Dispose();
        ((IDisposable)this.provider).Dispose();
        // No sink is advised after Dispose, so 6 reaches neither list.
        this.server.Done(6);
        Assert.Equal(new[] { 5 }, this.first);
        Assert.Equal(new[] { 5 }, this.second);
        Assert.Equal(0, this.server.Connections);
    }
}
