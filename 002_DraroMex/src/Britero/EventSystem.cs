/*
 * Routes named events to registered callbacks through one lazily created instance: listeners
 * register under an event name, TriggerEvent calls them with one untyped argument, and listeners
 * can be removed singly or by name.
 */
using System;
using System.Collections.Generic;

namespace Britero
{
	public class EventSystem
	{
	    public delegate void EventHandler(object param);
		
	    private static EventSystem s_instance = null;
	    /// <summary>
	    /// Maps each event name to its handlers in the order they were first registered.
	    /// </summary>
	    private Dictionary<string, List<EventHandler>> m_eventHandlerMap = null;
	    private EventSystem ()
		{
	        m_eventHandlerMap = new Dictionary<string, List<EventHandler>> ();
	    }
	    
		public static EventSystem Instance 
		{
			get
			{
				if ( s_instance == null ) {
					s_instance = new EventSystem ();
				}
				return s_instance;
			} 
		}    
	 
	    /// <summary>
	    /// Creates the list on a name's first registration and skips a handler already present.
	    /// Delegates compare equal by target and method, so a new lambda built on each call counts
	    /// as a different handler.
	    /// </summary>
	    public void AddEventListener(String eventName, EventHandler eventHandler)
		{
	        List<EventHandler> eventHandlerList = null;
	        if (m_eventHandlerMap.ContainsKey(eventName)) {
	            eventHandlerList = m_eventHandlerMap[eventName];
	        } else {
	            eventHandlerList = new List<EventHandler>();
	            m_eventHandlerMap.Add(eventName, eventHandlerList);
	        }
	        if (!eventHandlerList.Contains(eventHandler)) {
	            eventHandlerList.Add(eventHandler);
	        }
	    }
	    
		/// <summary>
		/// An unknown name or an unregistered handler does nothing; an emptied list stays in the
		/// map.
		/// </summary>
		public void RemoveEventListener(String eventName, EventHandler eventHandler)
		{
	        List<EventHandler> eventHandlerList = null;
	        if (m_eventHandlerMap.ContainsKey(eventName)) {
	            eventHandlerList = m_eventHandlerMap[eventName];
	        } else {
	            return;
	        }
	        if (eventHandlerList.Contains(eventHandler)) {
	            eventHandlerList.Remove(eventHandler);
	        }
	    }
	    
		public void RemoveAllEventListener(String eventName)
		{
	        if (m_eventHandlerMap.ContainsKey(eventName)) {
	            m_eventHandlerMap.Remove(eventName);
	        }
	    }
	    
		/// <summary>
		/// Runs handlers in registration order and does nothing for an unknown name. The loop reads
		/// Count on every pass, so a handler added during the call also runs in that same pass.
		/// </summary>
		public void TriggerEvent(String eventName, System.Object param = null)
		{
	        List<EventHandler> eventHandlerList = null;
	        if (m_eventHandlerMap.ContainsKey(eventName)) {
	            eventHandlerList = m_eventHandlerMap[eventName];
	        } else {
	            return;
	        }
	        for (int i = 0; i < eventHandlerList.Count; i++) {
	            eventHandlerList[i](param);
	        }
	    }
	}
}
