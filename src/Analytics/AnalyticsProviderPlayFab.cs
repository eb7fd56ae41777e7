/*
 * Sends analytics events to PlayFab's event-writing API. CacheEvent appends to the base EventCache
 * and trace-logs the event. Commit sends a snapshot of the whole cache as one request, and on
 * success removes only the events in that snapshot. IsFlushingEventsCache allows one such request
 * at a time and is cleared by either callback. WritePlayStreamEvent and WritePlayStreamEvents send
 * immediately, bypass the cache and ignore the outcome.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PlayFab;
using PlayFab.EventsModels;
using UnityEngine;

namespace LoG.Analytics
{
    public class AnalyticsProviderPlayFab : AnalyticsProvider
    {
        private readonly JsonSerializerSettings _serializerSettings;

        public AnalyticsProviderPlayFab() : base()
        {
            // These settings are used only for the trace logs; StringEnumConverter writes enum
            // values by name.
            _serializerSettings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                Converters = new List<JsonConverter>
                {
                   new StringEnumConverter()
                }
            };
        }

        public override void CacheEvent(AnalyticsEvent @event)
        {
            EventCache.Add(@event);
            Print(@event);
        }

        public override void Commit()
        {
            WriteEvents();
        }

        public void WritePlayStreamEvent(AnalyticsEvent @event)
        {
            var analyticsEvents = new List<AnalyticsEvent>();
            analyticsEvents.Add(@event);

            WritePlayStreamEvents(analyticsEvents);
        }

        public void WritePlayStreamEvents(List<AnalyticsEvent> events)
        {
            PlayFabEventsAPI.WriteEvents(
                GetApiRequestFromAnalyticsEvents(events),
                response => {},
                error => {},
                null);
        }

        protected override void WriteEvents()
        {
            void OnResponse(IEnumerable<AnalyticsEvent> batch, WriteEventsResponse response)
            {
                // Events cached while the request was in flight are not in the batch, so they
                // survive for the next commit.
                EventCache.RemoveAll(batch.Contains);
                IsFlushingEventsCache = false;
            }

            // The batch stays queued for the next commit.
            void OnError(PlayFabError error)
            {
                Log.Error("WriteEvents: " + error.GenerateErrorReport());
                IsFlushingEventsCache = false;
            }

            // A commit while a request is in flight returns without sending; the events stay
            // cached for a later Commit.
            if (IsFlushingEventsCache)
            {
                return;
            }

            if (EventCache.Count == 0)
            {
                return;
            }

            // With no logged-in entity nothing is sent, and the cache keeps growing until login.
            if (!PlayFabSettings.staticPlayer.IsEntityLoggedIn())
            {
                return;
            }

            // The copy lets the callback remove exactly what was sent, even if CacheEvent runs
            // meanwhile.
            var eventList = EventCache.ToList();
            var request = GetApiRequestFromAnalyticsEvents(eventList);

            PrintRequestContents(request);

            // Set before the call so that any Commit made before a callback arrives returns early.
            IsFlushingEventsCache = true;
            PlayFabEventsAPI.WriteEvents(request, response => OnResponse(eventList, response), OnError);
        }

        private WriteEventsRequest GetApiRequestFromAnalyticsEvents(List<AnalyticsEvent> events)
        {
            var writeEventsRequest = new WriteEventsRequest
            {
                Events = new List<EventContents>(events.Count)
            };

            foreach (var analyticsEvent in events)
            {
                var eventContents = new EventContents
                {
                    EventNamespace = analyticsEvent.Namespace,
                    Name = analyticsEvent.Name,
                    OriginalId = analyticsEvent.EventId,
                    OriginalTimestamp = analyticsEvent.TimeUtc,
                    Payload = analyticsEvent.GetParameters()
                };
                
                writeEventsRequest.Events.Add(eventContents);
            }

            return writeEventsRequest;
        }

        private void Print(AnalyticsEvent @event)
        {
            Log.Trace(@event.Name + ": " + JsonConvert.SerializeObject(@event, _serializerSettings));
        }

        private void PrintRequestContents(WriteEventsRequest request)
        {
            Log.Trace("WriteEvents: " + JsonConvert.SerializeObject(request, _serializerSettings));
        }
    }
}
