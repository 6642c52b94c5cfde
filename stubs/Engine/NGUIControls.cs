// Stand-in for NGUI's controls and events (NGUI is not here): buttons, toggles, inputs, click listeners, event delegates, property bindings.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>A call set up in the inspector (a behaviour and a method name) or in code (a delegate).</summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	[NonSerialized] Callback callback;

	public EventDelegate(Callback call)
	{
		callback = call;
		target = call.Target as MonoBehaviour;
		methodName = call.Method.Name;
	}

	/// <summary>The method by name on the target (the copy's, once instantiated), else the delegate.</summary>
	public void Execute()
	{
		if (target) EngineHost.Call(target, methodName);
		else if (ReferenceEquals(target, null) && callback != null) callback();
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		var d = new EventDelegate(callback);
		list.Add(d);
		return d;
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (var d in list.ToList()) d.Execute();
	}
}

/// <summary>Runs onClick when clicked (sent OnClick) while enabled.</summary>
public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick() { if (isEnabled) EventDelegate.Execute(onClick); }
}

/// <summary>On or off; turning one on turns off the others of its group; onChange runs on each change.</summary>
public class UIToggle : MonoBehaviour
{
	public int group;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] bool state;

	public bool value
	{
		get { return state; }
		set
		{
			if (state == value) return;
			state = value;
			if (value && group != 0)
				foreach (var other in EngineHost.SceneObjects().SelectMany(go => go.GetComponents<UIToggle>()))
					if (other != this && other.group == group) other.value = false;
			EventDelegate.Execute(onChange);
		}
	}
}

/// <summary>A text field: its value shows in its label; onChange runs on each change.</summary>
public class UIInput : MonoBehaviour
{
	public UILabel label;
	public bool isSelected;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] string text = "";

	public string value
	{
		get { return text; }
		set
		{
			if (text == value) return;
			text = value;
			if (label) label.text = value;
			EventDelegate.Execute(onChange);
		}
	}
}

/// <summary>Hands the clicks sent to its object to onClick.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	public static UIEventListener Get(GameObject go) { return go.AddMissingComponent<UIEventListener>(); }

	void OnClick() { if (onClick != null) onClick(gameObject); }
}

public class UICamera : MonoBehaviour
{
	/// <summary>Gets the events (OnClick) that hit no widget.</summary>
	public static GameObject fallThrough;
}

/// <summary>A click activates the target.</summary>
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	void OnClick() { if (target) target.SetActive(state); }
}

/// <summary>A field or property of a component, by name.</summary>
[Serializable]
public class PropertyReference
{
	public Component target;
	public string name;

	public object Get()
	{
		var type = target.GetType();
		var p = type.GetProperty(name);
		return p != null ? p.GetValue(target) : type.GetField(name).GetValue(target);
	}

	/// <summary>Sets the value, as text when the member is a string.</summary>
	public void Set(object value)
	{
		var type = target.GetType();
		var p = type.GetProperty(name);
		var memberType = p != null ? p.PropertyType : type.GetField(name).FieldType;
		if (memberType == typeof(string) && value != null) value = value.ToString();
		if (p != null) p.SetValue(target, value); else type.GetField(name).SetValue(target, value);
	}
}

/// <summary>Copies the source member into the target member.</summary>
public class PropertyBinding : MonoBehaviour
{
	public PropertyReference source, target;

	public void UpdateTarget() { target.Set(source.Get()); }
}
