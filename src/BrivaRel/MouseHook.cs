/*
 * Wraps a GlobalMouseListener that is created lazily the first time a handler is added to or
 * removed from GlobalMouseClick, so no listener exists until the event is touched.
 */
using System;
using System.Windows.Forms;
using BrivaRel.Services.GlobalEvents;

namespace BrivaRel
{
    public class MouseHook : IGlobalMouseEvents, IDisposable
    {
        private GlobalMouseListener globalMouseListener;

        
        public MouseHook()
        {
            
        }

        public event MouseEventHandler GlobalMouseClick
        {
            add => GetGlobalMouseListener().GlobalMouseClick += value;
            remove => GetGlobalMouseListener().GlobalMouseClick -= value;
        }
        

        #region IDisposable Members
        /// <summary>
        /// Releases the mouse hook.
        /// </summary>
        public void Dispose()
        {
            // Releases the listener only if one was created.
            globalMouseListener?.Dispose();
        }



        /// <summary>
        /// Returns the same instance for every later subscription.
        /// </summary>
        private GlobalMouseListener GetGlobalMouseListener()
        {
            if (globalMouseListener != null) return globalMouseListener;

            globalMouseListener = new GlobalMouseListener();
            return globalMouseListener;
        }

        #endregion
    }
}
