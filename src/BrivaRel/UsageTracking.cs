/*
 * Routes usage and error tracking through one shared handler that can be replaced, so each static
 * Track method forwards to whatever IUsageTracking instance Handler holds when it is called.
 */
using BrivaRel.Services.Tracking;

namespace BrivaRel {
    public static class UsageTracking {
        
        private static IUsageTracking usageTracker = new KeenUsageTracking();
        /// <summary>
        /// Setting this swaps the handler for all later calls; nothing checks for null, so
        /// assigning null makes the Track methods throw.
        /// </summary>
        public static IUsageTracking Handler {
            get {
                return usageTracker;
            }
            set {
                usageTracker = value;
            }
        }

        public static void TrackAction(string ActionName) { Handler.TrackAction(ActionName); }
        public static void TrackAction(string ActionName, string ActionDetails) { Handler.TrackAction(ActionName, ActionDetails); }
        public static void TrackError(string ErrorMsg) { Handler.TrackError(ErrorMsg); }

        public enum TrackedActionsEnum {
            DataStoredIntoTargetDBSuccessfully
        }
    }
}
