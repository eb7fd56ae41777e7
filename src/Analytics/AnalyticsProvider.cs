using System;
using System.Collections.Generic;
using LoG.Core.Injection;

namespace LoG.Analytics
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false)]
    public class AnalyticsPropertyAttribute : Attribute
    {
        /// <summary>
        /// Overrides the property name if set.
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// Indicates whether to attempt to add sub properties.
        /// </summary>
        public bool IncludeSubProperties { get; set; }

        public AnalyticsPropertyAttribute() { }

        /// <param name="propertyName">Overrides the property name if not empty.</param>
        public AnalyticsPropertyAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }
    }

    public abstract class AnalyticsProvider
    {
        public virtual void CacheEvent(AnalyticsEvent @event)
        {}

        protected virtual void WriteEvents()
        {}

        public virtual void Commit()
        {}

        /// <summary>
        /// Events wait here between CacheEvent and a successful write.
        /// </summary>
        protected readonly List<AnalyticsEvent> EventCache = new List<AnalyticsEvent>();

        [InjectField]
        protected BuildInfo BuildInfo;
        
        [InjectField]
        protected Log Log;

        /// <summary>
        /// Set while a batch is in flight so a second commit does not send the same events again.
        /// </summary>
        protected bool IsFlushingEventsCache;
    }
}
