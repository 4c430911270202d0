/*
 * Timer contract with an interval, Start and Stop, a read-only enabled flag, a Tick event and a
 * caller-owned Tag.
 */
using System;

namespace APIHelperInterface
{
	public interface ITimer
	{
		TimeSpan Interval { get; set; }

		bool IsEnabled { get; }

		object Tag { get; set; }

		event EventHandler<object> Tick;

		void Start();

		void Stop();
	}
}
