namespace Zentevik.Pronto.Controls
{
    /// <!-- #Region Description --> 
    /// <summary>
    /// Implemented by components that support background loading/processing.
    /// </summary>
    /// <!-- #EndRegion --> 
    public interface ILoadDuringSplash
    {
        /// <!-- #Region Description --> 
        /// <summary>
        /// This allows a component to register its background operation with the Splash Manager, 
        /// so that it can respond to messages from the system (for instance shutdown)
        /// </summary>
        /// <param name="register">callback used to register the operation</param>
        /// <!-- #EndRegion --> 
        void Register(SplashForm.RegisterOperation register);

        /// <!-- #Region Description --> 
        /// <summary>
        /// This is called by the Splash Manager to tell the component to begin its 
        /// background operation, the component calls the Notify method when done.
        /// </summary>
        /// <param name="notify">callback to call when the operation is complete</param>
        /// <!-- #EndRegion --> 
        void TriggerOperation(SplashForm.NotifyComplete notify);
    }
}
