/*
 * Keeps one multicast delegate per event in a static dictionary that every Messenger class shares.
 * The generic classes differ only in the Callback type they accept. Add combines a handler into
 * the stored delegate, and Remove takes one out. Broadcast casts the stored delegate to its own
 * Callback type with as and calls it. A broadcast whose signature differs from the listeners'
 * therefore finds null and calls nothing. Adding a handler of another Callback type to an event
 * that already has listeners makes Delegate.Combine throw ArgumentException.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The game's event bus. Each Broadcast of an event calls its listeners in the order they were added;
/// an event nobody listens to is dropped. An event has one signature: the type arguments of the
/// Messenger class that adds, removes and broadcasts it.
/// </summary>
public static class Messenger {

	/// <summary>
	/// Nothing in this class clears the dictionary, so a listener stays registered until it is
	/// removed, across any number of broadcasts.
	/// </summary>
	static readonly Dictionary<MessengerEventsEnum, Delegate> listeners = new Dictionary<MessengerEventsEnum, Delegate>();

	internal static void Add(MessengerEventsEnum eventType, Delegate handler) {
		Delegate current;
		listeners.TryGetValue(eventType, out current);
		// On the first listener, TryGetValue leaves current null, and combining null with the
		// handler gives the handler itself. A handler added twice is called twice.
		listeners[eventType] = Delegate.Combine(current, handler);
	}

	internal static void Remove(MessengerEventsEnum eventType, Delegate handler) {
		Delegate current;
		if (listeners.TryGetValue(eventType, out current)) {
			// Delegate.Remove drops the last matching occurrence and leaves the chain as it is
			// when the handler is absent. Removing the only listener stores null, which Broadcast
			// treats as having no listeners.
			listeners[eventType] = Delegate.Remove(current, handler);
		}
	}

	internal static T Listeners<T>(MessengerEventsEnum eventType) where T : class {
		Delegate current;
		listeners.TryGetValue(eventType, out current);
		// Gives null when the event has no entry or when the stored delegate is not of type T.
		return current as T;
	}

	public static void AddListener(MessengerEventsEnum eventType, Callback handler) {
		Add(eventType, handler);
	}

	public static void RemoveListener(MessengerEventsEnum eventType, Callback handler) {
		Remove(eventType, handler);
	}

	public static void Broadcast(MessengerEventsEnum eventType) {
		var callback = Listeners<Callback>(eventType);
		// Listeners run synchronously in the order added. One that throws stops the rest. A
		// listener added or removed during the call counts from the next Broadcast, because the
		// delegate was read before invoking it.
		if (callback != null) callback();
	}
}

public static class Messenger<T> {

	public static void AddListener(MessengerEventsEnum eventType, Callback<T> handler) {
		Messenger.Add(eventType, handler);
	}

	public static void RemoveListener(MessengerEventsEnum eventType, Callback<T> handler) {
		Messenger.Remove(eventType, handler);
	}

	public static void Broadcast(MessengerEventsEnum eventType, T arg1) {
		var callback = Messenger.Listeners<Callback<T>>(eventType);
		if (callback != null) callback(arg1);
	}
}

public static class Messenger<T, U> {

	public static void AddListener(MessengerEventsEnum eventType, Callback<T, U> handler) {
		Messenger.Add(eventType, handler);
	}

	public static void RemoveListener(MessengerEventsEnum eventType, Callback<T, U> handler) {
		Messenger.Remove(eventType, handler);
	}

	public static void Broadcast(MessengerEventsEnum eventType, T arg1, U arg2) {
		var callback = Messenger.Listeners<Callback<T, U>>(eventType);
		if (callback != null) callback(arg1, arg2);
	}
}

public static class Messenger<T, U, V> {

	public static void AddListener(MessengerEventsEnum eventType, Callback<T, U, V> handler) {
		Messenger.Add(eventType, handler);
	}

	public static void RemoveListener(MessengerEventsEnum eventType, Callback<T, U, V> handler) {
		Messenger.Remove(eventType, handler);
	}

	public static void Broadcast(MessengerEventsEnum eventType, T arg1, U arg2, V arg3) {
		var callback = Messenger.Listeners<Callback<T, U, V>>(eventType);
		if (callback != null) callback(arg1, arg2, arg3);
	}
}
