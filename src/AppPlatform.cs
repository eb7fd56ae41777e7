/*
 * Base class for per-platform behaviour: subclasses override the virtual hooks, and the defaults
 * describe a docked, non-handheld, English-language system with no-op initialization, shutdown and
 * per-frame work.
 */
using Cysharp.Threading.Tasks;
using LoG.Core.Injection;
using System;
using UnityEngine;

namespace LoG
{
    public abstract class AppPlatform
    {
        [InjectField]
        protected Log _log;

        /// <summary>
        /// These are public delegate fields, so any code may assign or invoke them, and each is
        /// null until assigned.
        /// </summary>
        public Action OnSystemUIOpened;
        public Action OnSystemUIClosed;
        public Action OnSuspend;
        public Action OnResume;

        public virtual async UniTask InitializeAsync()
        {
            await UniTask.CompletedTask;
        }

        public virtual bool IsSystemHandHeld() => false;
        public virtual bool IsSystemDocked() => true;
        public virtual StringTableLanguage GetStringTableLanguage() => StringTableLanguage.English;

        public virtual void Shutdown() {}

        public virtual void Frame() {}

        public virtual void OpenURL(string url)
        {
            Application.OpenURL(url);
        }
    }  
}
