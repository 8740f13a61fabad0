using System;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the engine stand-in afresh and fails on an exception the engine logged.</summary>
public abstract class EngineTest : IDisposable
{
	protected EngineTest()
	{
		Restart();
		PlayerPrefs.DeleteAll();
		ZenmeNia.StoreLib.StoreTestControl.Reset();
	}

	public virtual void Dispose()
	{
		Exception[] logged = Host.Exceptions.ToArray();
		Host.Reset();
		if (logged.Length > 0) throw new AggregateException("the game logged exceptions", logged);
	}

	/// <summary>A new start of the player: objects and the game's singletons go, PlayerPrefs stay.</summary>
	protected static void Restart()
	{
		Host.Reset();
		foreach (Type type in typeof(GameData).Assembly.GetTypes())
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
				if (field.FieldType == type && !field.IsInitOnly && !field.IsLiteral) field.SetValue(null, null);
	}

	protected static T Make<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	protected static int Seconds(float seconds) { return (int)Math.Ceiling(seconds / Time.Step); }
}
