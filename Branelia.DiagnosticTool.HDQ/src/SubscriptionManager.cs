/*
 * Keeps interval subscriptions by data type and token and reports which are due, grouped by data
 * type. After delivery, Update restamps the due ones and drops those whose iteration count has run
 * out. Callers must hand the groups from GetDue back to Update.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Branelia.DiagnosticTool.HDQ.Extensions;

namespace Branelia.DiagnosticTool.HDQ
{
	public class SubscriptionManager
	{
		internal class Subscription
		{
			public Type DataType { get; set; }
			public uint Interval { get; set; }
			public int? Iterations { get; set; }
			public Guid Target { get; set; }
			public DateTimeOffset LastActivation { get; set; }

			/// <summary>
			/// LastActivation starts at MinValue, so a new subscription is due at once; an interval
			/// of 0 makes it due on every poll.
			/// </summary>
			internal bool IsDue => (DateTimeOffset.Now - LastActivation).TotalMilliseconds >= Interval;

			internal void Update()
			{
				LastActivation = DateTimeOffset.Now;
				if (Iterations != null)
				{
					// A null count means the subscription never runs out.
					Iterations--;
				}
			}
		}

		public class DueSubscription
		{
			internal DueSubscription(Type dataType, IEnumerable<Subscription> subs )
			{
				DataType = dataType;
				Targets = subs.Select(s => s.Target);
				Subscriptions = subs;
			}

			public Type DataType{ get; private set; }
			public IEnumerable<Guid> Targets { get; private set; }
			internal IEnumerable<Subscription> Subscriptions { get; private set; }
		}

		private List<Subscription> subscriptions;

		public SubscriptionManager()
		{
			subscriptions = new List<Subscription>();

		}

		/// <summary>
		/// Duplicates are kept, so subscribing the same type and token twice gives two entries and
		/// double delivery.
		/// </summary>
		public void Subscribe<T>(uint interval, Guid token, int? iterations = null)
		{
			Subscription s = new Subscription
			{
				DataType = typeof(T),
				Interval = interval,
				Iterations = iterations,
				Target = token,
				LastActivation = DateTimeOffset.MinValue
			};

			subscriptions.Add(s);
		}

		/// <summary>
		/// A null token removes every subscription of T, whatever its target.
		/// </summary>
		public void Unsubscribe<T>(Guid? token = null)
		{
			subscriptions.RemoveAll(s =>
			{
				if (s.DataType == typeof(T))
				{
					if (token != null)
					{
						return s.Target == token;
						
					}
					return true;
				}
				return false;
			});
		}

		internal List<DueSubscription> GetDue()
		{
			var dueSubs = subscriptions.ToList().Where(s => s.IsDue);

			// Each group keeps its own list of subscriptions, which Update later restamps.
			return dueSubs.GroupBy(s => s.DataType, (t, s) => new DueSubscription(t, s.ToList())).ToList();
		}

		internal void Update(IEnumerable<DueSubscription> subs)
		{
			foreach (var s in subs)
			{
				// Only the subscriptions that were due and delivered; another of the same token
				// keeps its own interval.
				var subbed_subs = s.Subscriptions.ToList();
				subbed_subs.ForEach(m => m.Update());
			}

			// A null count compares as false and stays. Iterations of 1 drop to 0 after one
			// delivery and are removed, and a count of 0 or less is still delivered once.
			subscriptions.RemoveAll(s => s.Iterations < 1);
		}

		internal void Dump()
		{
			foreach(var s in subscriptions)
			{

			}
		}
	}
}
