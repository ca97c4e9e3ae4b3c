using System;

namespace Evvovik.Registration
{
    /// <summary>
    /// The display name under which this service registers: from the settings, until it is changed.
    /// </summary>
    public class ServiceRegistrationClientMediator
    {
        /// <summary>
        /// Volatile, so a name changed on one thread is read by GetDisplayName on others.
        /// </summary>
        private volatile string _displayName;

        public ServiceRegistrationClientMediator(string displayName)
        {
            if (displayName == null) throw new ArgumentNullException(nameof(displayName));

            _displayName = displayName;
        }

        public void ChangeDisplayName(string displayName)
        {
            _displayName = displayName;
        }

        public string GetDisplayName()
        {
            return _displayName;
        }
    }
}
