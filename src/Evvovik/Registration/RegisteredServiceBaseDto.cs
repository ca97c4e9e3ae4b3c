/*
 * One service as the SRS lists it: running and registered flags, plus addresses that start as an
 * empty list.
 */
using System.Collections.Generic;

namespace Evvovik.Registration
{
    public class RegisteredServiceBaseDto
    {
        public bool Running { get; set; }

        public bool Registered { get; set; }

        public List<ServiceAddressDto> Addresses { get; set; } = new List<ServiceAddressDto>();
    }
}
