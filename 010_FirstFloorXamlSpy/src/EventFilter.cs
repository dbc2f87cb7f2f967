/*
 * Keeps a table of event switches keyed by full event name and answers whether a given event is
 * on. IsEnabled builds the key as "Type.Event" when a type name is given, or uses the bare event
 * name otherwise.
 */
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;

namespace FirstFloor.XamlSpy
{
	public class EventFilter
	{
		Dictionary<string, EventInfo> events;

		internal EventFilter(IEnumerable<EventInfo> events)
		{
			// ToDictionary throws if two entries share a FullEventName.
			this.events = events.ToDictionary(e => e.FullEventName);
		}
		
		internal void AddEvent(string fullEventName, bool enabled)
		{
			// Add throws if this full name is already in the table.
			events.Add(fullEventName, new EventInfo
			{
				FullEventName = fullEventName,
				Enabled = enabled
			});
		}

		public IEnumerable<EventInfo> GetEvents()
		{
			return events.Values;
		}

		public bool IsEnabled(string typeName, string eventName)
		{
			string fullName = eventName;
			if (typeName != null)
			{
				fullName = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", typeName, eventName);
			}
			var eventInfo = default(EventInfo);
			// Names not in the table report false rather than throwing.
			return events.TryGetValue(fullName, out eventInfo) && eventInfo.Enabled;
		}
		
		public void EnableEvents(string[] eventNames)
		{
			// Clearing every entry first leaves only the listed names enabled; listed names
			// missing from the table are skipped.
			foreach (var item in this.events.Values)
			{
				item.Enabled = false;
			}
			var eventInfo = default(EventInfo);
			if (this.events != null)
			{
				foreach (var eventName in eventNames)
				{
					if (events.TryGetValue(eventName, out eventInfo))
					{
						eventInfo.Enabled = true;
					}
				}
			}
		}
	}
}
