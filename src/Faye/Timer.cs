using System;
using System.Collections.Generic;
using UnityEngine;

namespace Faye
{
	/// <summary>
	/// One-shot timers. They may be started from any thread (socket callbacks start some), but the
	/// callbacks run on the main thread, from Update, like the replies that HandleMessage hands
	/// out. Disposing a timer before it fires cancels it.
	/// </summary>
	public static class Timer
	{
		private static List<Entry> _entries = new List<Entry>();
		private static Runner _runner;

		public static IDisposable FromSeconds(float seconds, Action callback)
		{
			return FromMilliseconds(seconds * 1000.0f, callback);
		}

		public static IDisposable FromMilliseconds(float milliseconds, Action callback)
		{
			Entry entry = new Entry(DateTime.UtcNow.AddMilliseconds(milliseconds), callback);
			lock (_entries) {
				if (_runner == null) {
					GameObject go = new GameObject("FayeTimer");
					UnityEngine.Object.DontDestroyOnLoad(go);
					_runner = go.AddComponent<Runner>();
				}
				_entries.Add(entry);
			}
			return entry;
		}

		private class Entry : IDisposable
		{
			public DateTime due;
			public Action callback;

			public Entry(DateTime due, Action callback)
			{
				this.due      = due;
				this.callback = callback;
			}

			public void Dispose()
			{
				lock (_entries) _entries.Remove(this);
			}
		}

		private class Runner : MonoBehaviour
		{
			void Update()
			{
				List<Entry> due;
				lock (_entries) {
					DateTime now = DateTime.UtcNow;
					due = _entries.FindAll(delegate(Entry e) { return e.due <= now; });
					_entries.RemoveAll(delegate(Entry e) { return e.due <= now; });
				}
				foreach (Entry entry in due) entry.callback();
			}
		}
	}
}
