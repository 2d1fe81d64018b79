using System;
using System.Collections.Concurrent;
using Xunit;

namespace RFID.Service.Tests
{
	/// <summary>
	/// Collects a link's events (raised on its own thread) for a test to take in order.
	/// </summary>
	public abstract class LinkTestBase<TArgument>
	{
		protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);
		protected readonly BlockingCollection<TArgument> Events = new BlockingCollection<TArgument>();

		protected TArgument Next()
		{
			Assert.True(Events.TryTake(out var e, Wait), "no event");
			return e;
		}
	}
}
