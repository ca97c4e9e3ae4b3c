/*
 * Returns a fixed, read-only view of the service descriptions passed to the constructor. Empty is
 * an instance with no entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Evvovik.Configuration.Web.Models;

namespace Evvovik.Configuration.Web
{
    public class MicroServiceInformationProvider : IMicroServiceInformationProvider
    {
        private readonly ReadOnlyCollection<MicroServiceInformation> _serviceInformations;

        public MicroServiceInformationProvider(List<MicroServiceInformation> serviceInformations)
        {
            if (serviceInformations == null) throw new ArgumentNullException(nameof(serviceInformations));

            // AsReadOnly wraps the caller's list instead of copying it, so later changes to that
            // list show through.
            _serviceInformations = serviceInformations.AsReadOnly();
        }

        public IReadOnlyCollection<MicroServiceInformation> GetMicroServiceInformations()
        {
            return _serviceInformations;
        }
        
        public static IMicroServiceInformationProvider Empty = new MicroServiceInformationProvider(new List<MicroServiceInformation>());
    }
}
