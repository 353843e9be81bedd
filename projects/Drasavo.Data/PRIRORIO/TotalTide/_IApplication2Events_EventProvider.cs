/*
 * Connects managed event handlers to the COM connection point of the _IApplication2Events
 * interface. The connection point is looked up on the first subscription and then kept. Each added
 * handler gets a new sink helper, which is advised and stored in a list together with its cookie.
 * Removing a handler unadvises the first sink that holds an equal delegate, and Dispose unadvises
 * every sink still listed. Every path that changes the list locks on the instance.
 */
namespace PRIRORIO.TotalTide
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// Wires the _IApplication2Events_Event events to the application's connection point: each
    /// handler gets its own advised sink, and removing the handler unadvises that sink.
    /// </summary>
    internal sealed class _IApplication2Events_EventProvider : _IApplication2Events_Event, IDisposable
    {
        private readonly IConnectionPointContainer m_ConnectionPointContainer;
        private IConnectionPoint m_ConnectionPoint;
        private readonly List<_IApplication2Events_SinkHelper> m_aEventSinkHelpers = new List<_IApplication2Events_SinkHelper>();

        public _IApplication2Events_EventProvider(object pointContainer)
        {
            // The explicit cast throws InvalidCastException when the object passed in does not
            // implement IConnectionPointContainer.
            m_ConnectionPointContainer = (IConnectionPointContainer)pointContainer;
        }

        // ---------------------------------------------------------------------------------------
        private _IApplication2Events_SinkHelper Advise()
        {
            // The point is found once and reused, so Unadvise and Dispose only reach it after an
            // earlier Advise has set it.
            if (m_ConnectionPoint == null)
            {
                Guid iid = typeof(_IApplication2Events).GUID;
                m_ConnectionPointContainer.FindConnectionPoint(ref iid, out m_ConnectionPoint);
            }

            var sink = new _IApplication2Events_SinkHelper();
            // Advise writes the cookie straight into the sink's field, and the same cookie is
            // passed back on unadvise.
            m_ConnectionPoint.Advise(sink, out sink.m_dwCookie);
            m_aEventSinkHelpers.Add(sink);
            return sink;
        }

        private void Unadvise(Predicate<_IApplication2Events_SinkHelper> match)
        {
            // Find returns the first match only, so a handler added twice needs two removes, and
            // removing an unknown handler changes nothing.
            var sink = m_aEventSinkHelpers.Find(match);
            if (sink != null)
            {
                m_aEventSinkHelpers.Remove(sink);
                m_ConnectionPoint.Unadvise(sink.m_dwCookie);
            }
        }

        // ---------------------------------------------------------------------------------------
        public event _IApplication2Events_ScrollToPositionEventHandler ScrollToPosition
        {
            add
            {
                lock (this)
                {
                    Advise().m_ScrollToPositionDelegate = value;
                }
            }
            remove
            {
                lock (this)
                {
                    // The null test skips sinks that carry no scroll delegate, so Equals is never
                    // called on null.
                    Unadvise(s => s.m_ScrollToPositionDelegate != null && s.m_ScrollToPositionDelegate.Equals(value));
                }
            }
        }

        public event _IApplication2Events_OnDataChangedEventHandler OnDataChanged
        {
            add
            {
                lock (this)
                {
                    Advise().m_OnDataChangedDelegate = value;
                }
            }
            remove
            {
                lock (this)
                {
                    Unadvise(s => s.m_OnDataChangedDelegate != null && s.m_OnDataChangedDelegate.Equals(value));
                }
            }
        }

        // ---------------------------------------------------------------------------------------
        public void Dispose()
        {
            lock (this)
            {
                foreach (var sink in m_aEventSinkHelpers)
                {
                    m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                }
                // Clearing after the loop means a second Dispose has no cookie left to unadvise
                // again.
                m_aEventSinkHelpers.Clear();
            }
        }
    }
}
