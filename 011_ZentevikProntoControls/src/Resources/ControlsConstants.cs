/*
 * Loads the ControlsResources assembly by name when the class is first used, and exposes it
 * together with a ResourceManager for its ControlsResource resources.
 */
using System.Drawing;

namespace Zentevik.Pronto.Controls.Resources
{
    /// <!-- #Region Description --> 
    /// <summary>
    ///   class to hold all the assembly constants
    /// </summary>
    /// <!-- #EndRegion --> 
    public class ControlsConstants
    {
        #region Declarations

        /// <summary>
        /// Static initializers run on first access to the class, so if the assembly cannot be
        /// loaded, that first access fails with a TypeInitializationException; the manager below
        /// loads the assembly by name a second time instead of reusing this field.
        /// </summary>
        private static System.Reflection.Assembly resources = System.Reflection.Assembly.Load("ControlsResources");
        private static System.Resources.ResourceManager rm = new System.Resources.ResourceManager("ControlsResources.ControlsResource", System.Reflection.Assembly.Load("ControlsResources"));

        #endregion

        #region Properties

        public static System.Reflection.Assembly Resources
        {
            get
            {
                return resources;
            }
        }

        public static System.Resources.ResourceManager RM
        {
            get
            {
                return rm;
            }
        }

        #endregion
    }
}
