#region

using System.Collections.Generic;

#endregion

namespace Evvovik.Configuration.Web.Models
{
    /// <summary>
    /// One UI plugin entry, as returned by GetUiPlugins.
    /// </summary>
    public class MicroServiceInformation
    {
        private List<string> _roles;

        /// <summary>
        ///     SystemJS entry point (root route component).
        /// </summary>
        public string RootComponentUrl { get; set; }

        /// <summary>
        ///     SystemJS root component name
        /// </summary>
        public string RootComponentName { get; set; }

        /// <summary>
        ///     The path for the root route.
        /// </summary>
        public string RootRoutePath { get; set; }

        /// <summary>
        ///     The routes name (property "name" in a route object)
        /// </summary>
        public string RootRouteName { get; set; }

        /// <summary>
        ///     The default route (relative)
        /// </summary>
        public string DefaultRoute { get; set; }

        /// <summary>
        ///     Translation key for primary menu
        /// </summary>
        public string MenuTranslationKey { get; set; }

        /// <summary>
        ///     Required Roles to see this entry.
        /// </summary>
        public List<string> Roles
        {
            // Never returns null: an unset or null list reads as a new empty one, so callers can
            // add roles directly.
            get { return _roles ?? (_roles = new List<string>()); }
            set { _roles = value; }
        }
    }
}
