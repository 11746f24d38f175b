namespace BrivaRel.Services.Tracking
{
    /// <summary>
    /// V1.0.0. Implements the <see cref="IUsageTracking"/>. This is empty class effectively cancel usage tracking
    /// </summary>
    public class NoUsageTracking : IUsageTracking
    {
        /// <summary>
        /// Every member ignores its arguments, so no event leaves the add-in and no call can fail.
        /// </summary>
        public void TrackAction(string ActionName)
        {
            //Do nothing
        }

        public void TrackAction(string ActionName, string ActionDetails)
        {
            //Do nothing
        }
        public void TrackError(string ErrorMsg)
        {
            //Do nothing
        }
    }
}
