using System;
using System.IO;
using Boo.Lang;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// each test is a new start of the app, with its own data folder and its printed lines in output
public abstract class Harness : IDisposable {
	/// <summary>
	/// Everything the app prints in this test collects here.
	/// </summary>
	protected readonly StringWriter output = new StringWriter();
	/// <summary>
	/// A GUID folder per test keeps saved data from leaking between tests.
	/// </summary>
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "coffeekids-" + Guid.NewGuid());

	protected Harness() {
		Host.Reset(dataPath);
		// The console is process-wide, which is why tests in this assembly run one at a time.
		Console.SetOut(output);
	}

	public virtual void Dispose() {
		// This restores a real stdout, with AutoFlush so later lines are not held back.
		Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
	}

	protected string Output => output.ToString();

	/// <summary>
	/// It reuses an object of that name, so several components can share one, as "Helper" does.
	/// </summary>
	protected static T Add<T>(string name) where T : Component, new() => (GameObject.Find(name) ?? new GameObject(name)).AddComponent<T>();
}

// a script callback that keeps what it was called with
public class Callback : ICallable {
	public object[] args;
	/// <summary>
	/// Only the last call is kept. args stays null until a call, which is what tests check to see
	/// that a callback ran.
	/// </summary>
	public object Call(object[] args) => this.args = args;
}
