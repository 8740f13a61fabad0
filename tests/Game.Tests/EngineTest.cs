using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the engine stand-in afresh and fails on an exception the engine logged.</summary>
public abstract class EngineTest : IDisposable
{
	protected EngineTest() { Host.Reset(); }

	public virtual void Dispose()
	{
		Exception[] logged = Host.Exceptions.ToArray();
		Host.Reset();
		if (logged.Length > 0) throw new AggregateException("the game logged exceptions", logged);
	}

	protected static T Make<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	protected static int Seconds(float seconds) { return (int)Math.Ceiling(seconds / Time.Step); }
}
