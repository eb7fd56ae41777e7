/*
 * Collects analytics events and hands them to a PlayFab-backed provider. Initialize must run
 * before anything else: it builds and injects the provider, calls the RegisterEvents hook for
 * subclasses, and then creates the SessionApp that StartSession and EndSession depend on. AddEvent
 * injects each event and caches it on the provider. Commit forwards to the provider only while
 * Enabled, so events keep queuing while the manager is disabled. FlushRoutine is an endless
 * coroutine that commits once per CommitIntervalSeconds of real time.
 */
using System.Collections;
using System.Collections.Generic;
using LoG.Core.Injection;
using UnityEngine;
using Zenject;

namespace LoG.Analytics
{
    public abstract class AnalyticsManager : LoG.Core.Injection.IInitialize, Zenject.IInitialize
    {
        public AnalyticsProvider Provider => _provider;

        public bool Enabled { get; protected set; }

        [Inject]
        protected Log Log;
        
        [Inject]
        protected DiContainer Container;

        private AnalyticsProvider _provider;

        private SessionApp _sessionApp;

        public virtual void Initialize()
        {
            _provider = DiContainerExtensions.InjectInstance(Container, new AnalyticsProviderPlayFab());

            // Here _provider is already set but _sessionApp is still null, so overrides must not
            // start or end a session.
            RegisterEvents();
            _sessionApp = DiContainerExtensions.InjectInstance(Container, new SessionApp());
        }
        
        public void Enable()
        {
            Enabled = true;
        }
        
        public void Disable()
        {
            Enabled = false;
        }

        protected virtual void RegisterEvents()
        {}

        protected IEnumerator FlushRoutine()
        {
            while (true)
            {
                // Real-time wait, so the interval ignores Time.timeScale.
                yield return new WaitForSecondsRealtime(AnalyticsEventSettings.CommitIntervalSeconds);
                Commit();
            }
        }

        /// <summary>
        /// Queues an event to be written with any other queued events.
        /// </summary>
        public virtual void AddEvent(AnalyticsEvent @event)
        {
            Container.Inject(@event);

            _provider.CacheEvent(@event);
        }

        /// <summary>
        /// Writes all queued events.
        /// </summary>
        public void Commit()
        {
            if (!Enabled)
            {
                return;
            }

            _provider.Commit();
        }

        public void StartSession()
        {
            if (_sessionApp.StartDuration())
            {
                AddEvent(new SessionAppStart());
            }
        }

        public void EndSession()
        {
            if (!_sessionApp.EndDuration())
            {
                return;
            }

            // The SessionApp itself is queued as an event, ahead of the end marker.
            AddEvent(_sessionApp);
            AddEvent(new SessionAppEnd());
        }
    }
}
